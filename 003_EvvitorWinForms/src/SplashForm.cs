/*
 * Borderless, topmost 800 by 800 window centred on screen, showing the splash image with a wait
 * cursor and hidden from the taskbar.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Evvitor.WinForms
{
	public class SplashForm : Form
	{
		private IContainer components;

		public SplashForm()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// SplashForm
			// 
			this.AutoScaleDimensions = new SizeF(7F, 15F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackgroundImage = global::Evvitor.WinForms.Properties.Resources.EvvitorSplash;
			this.BackgroundImageLayout = ImageLayout.Center;
			this.ClientSize = new Size(800, 800);
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.None;
			this.Margin = new Padding(2, 2, 2, 2);
			this.Name = "SplashForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Evvitor";
			this.TopMost = true;
			this.UseWaitCursor = true;
			this.ResumeLayout(false);
		}
	}
}
