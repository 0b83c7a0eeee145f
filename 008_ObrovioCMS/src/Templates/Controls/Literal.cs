/*
 * Template control value for literal text, kept in the inherited Value string and printed
 * unchanged; Clone makes a copy tied to the same template control.
 */
using System;
using Obrovio.CMS.Security;

namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class Literal : TemplateControlValueBase
    {
        internal Literal(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }


        public override object Clone()
        {
            return new Literal(this.templateControl, this);
        }

        public override String ToString()
        {
            return this.Value;
        }

    }
}
