/*
 * Template control value holding one colour, packed as an ARGB integer in the inherited Ident
 * field. Color, HtmlColor and IsEmpty are all views of that one integer, so writing through either
 * setter changes what the others return.
 */
using System;
using Obrovio.CMS.Security;
using System.Drawing;

namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class ColorPicker : TemplateControlValueBase
    {
        internal ColorPicker(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }


        /// <summary>
        /// Stored as a packed ARGB integer in Ident. An unset Ident gives Color.Empty, and saving
        /// Color.Empty clears Ident.
        /// </summary>
        public Color Color
        {
            get
            {
                if (Ident.HasValue)
                    return Color.FromArgb(Ident.Value);
                
                return Color.Empty;
            }
            set
            {
                Ident = value.IsEmpty ? (int?)null : value.ToArgb();
            }
        }


        public Boolean IsEmpty { get { return Color.IsEmpty; } }

        public String HtmlColor
        {
            get
            {
                Color c = Color;
                // Color.Empty becomes an empty string; otherwise ColorTranslator gives HTML text
                // such as #FF0000 for opaque red.
                if (!c.IsEmpty)
                    return System.Drawing.ColorTranslator.ToHtml(c);
                else
                    return String.Empty;
            }
            set
            {
                // A null or empty string clears Ident; any other text is parsed by
                // ColorTranslator.FromHtml and stored through the Color setter.
                if (!String.IsNullOrEmpty(value))
                    Color = System.Drawing.ColorTranslator.FromHtml(value);
                else
                    Ident = null;
            }
        }

        



        public override object Clone()
        {
            return new ColorPicker(this.templateControl, this);
        }

        public override String ToString()
        {
            // Uses Color.ToString rather than the HTML form, so an unset value prints as Color
            // [Empty].
            return this.Color.ToString();
        }


    }
}
