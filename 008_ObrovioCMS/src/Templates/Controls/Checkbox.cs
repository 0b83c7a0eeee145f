/*
 * Template control value for a checkbox whose state lives in the inherited nullable State field;
 * Clone builds a copy tied to the same template control.
 */
using System;

using Obrovio.CMS.Security;





namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class Checkbox : TemplateControlValueBase
    {

        internal Checkbox(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }


        public override object Clone()
        {
            return new Checkbox(this.templateControl, this);
        }

        public override String ToString()
        {
            
            // An unset State prints as an empty string.
            return this.State.HasValue ? this.State.Value.ToString() : String.Empty;
        }

    }
}
