/*
 * Template control value that stores the id of a base tree item in the inherited Ident field.
 * BaseTreeItemId reads and writes that same field, so Ident and BaseTreeItemId always agree.
 */
using System;
using Obrovio.CMS.Security;
using Obrovio.CMS.Pages;
using Obrovio.Common;

namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class TreeItemsList : TemplateControlValueBase
    {
        internal TreeItemsList(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }


        public Int32? BaseTreeItemId
        {
            get
            {
                return this.Ident;
            }
            set
            {
                this.Ident = value;
            }
        }


        public override object Clone()
        {
            return new TreeItemsList(this.templateControl, this);
        }

    }
}
