/*
 * Template control value for a link, kept in the inherited Value string and printed unchanged;
 * Clone makes a copy tied to the same template control.
 */
using System;
using Obrovio.CMS.Security;

namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class Link : TemplateControlValueBase
    {
        internal Link(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }


        public override object Clone()
        {
            return new Link(this.templateControl, this);
        }

        public override String ToString()
        {
            return this.Value;
        }

    }
}
