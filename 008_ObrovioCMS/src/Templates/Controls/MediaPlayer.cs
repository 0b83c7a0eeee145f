/*
 * Template control value for a media player. Poster reads and writes the inherited Value string,
 * which is also what the value prints as, so setting Poster changes its text form.
 */
using System;
using Obrovio.CMS.Security;
using Obrovio.CMS;




namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class MediaPlayer : TemplateControlValueBase
    {

        internal MediaPlayer(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }


        public String Poster { get { return this.Value; } set { this.Value = value; } }




        public override object Clone()
        {
            return new MediaPlayer(this.templateControl, this);
        }

        public override String ToString()
        {
            return this.Value;
        }
    }
}
