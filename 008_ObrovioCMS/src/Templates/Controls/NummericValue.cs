/*
 * Template control value holding a whole number in the inherited Ident field; it prints that
 * number, or an empty string when Ident is unset.
 */
using System;
using Obrovio.CMS.Security;
using Obrovio.CMS.Pages;
using Obrovio.Common;

using Obrovio.CMS.Pages.TreeItems;


namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class NummericValue : TemplateControlValueBase
    {
        internal NummericValue(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }




        public override object Clone()
        {
            return new NummericValue(this.templateControl, this);
        }

        public override String ToString()
        {
            // Int32.ToString uses the current culture's number format.
            return this.Ident.HasValue ? this.Ident.Value.ToString() : String.Empty;
        }

       

    }
}
