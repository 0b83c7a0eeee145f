/*
 * Template control value for an image; ImageUrl is another name for the inherited Value string,
 * which is also what the value prints as.
 */
using System;
using Obrovio.CMS.Security;
using Obrovio.CMS;




namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class Image : TemplateControlValueBase
    {

        internal Image(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }

        /// <summary>
        /// Leaves the stored template and control ids at zero, so a later templateControl lookup
        /// asks for template id 0.
        /// </summary>
        internal Image(ITemplateControlValue obj)
            : base(obj)
        {
        }

        public String ImageUrl { get { return this.Value; } set { this.Value = value; } }

 

        public override object Clone()
        {
            return new Image(this.templateControl, this);
        }

        public override String ToString()
        {
            return this.Value;
        }
    }
}
