/*
 * Template control value for plain text, kept in the inherited Value string and printed unchanged;
 * Clone makes a copy tied to the same template control.
 */
using System;
using Obrovio.CMS.Security;

namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class Text : TemplateControlValueBase
    {
        internal Text(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }

        public override object Clone()
        {
            return new Text(this.templateControl, this);
        }

        public override String ToString()
        {
            return this.Value;
        }

    }
}
