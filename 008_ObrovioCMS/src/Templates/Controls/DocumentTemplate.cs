/*
 * Template control value that refers to a document template definition by the id in the inherited
 * Ident field.
 */
using System;
using Obrovio.CMS.PDF;
using Obrovio.Common;

namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public class DocumentTemplate : TemplateControlValueBase
    {
        internal DocumentTemplate(TemplateControl templateControl, ITemplateControlValue obj)
            : base(templateControl, obj)
        {
        }

        public TemplateDefinition GetTemplateDefinition()
        {
            // Without an Ident no lookup happens and null is returned; with one, the definition
            // comes from the shared DocumentsTemplateManager instance.
            if (this.Ident.HasValue)
            {
                return Singleton<DocumentsTemplateManager>.Instance.GetTemplateDefinition(this.Ident.Value);
            }

            return null;
        }


        public override object Clone()
        {
            return new DocumentTemplate(this.templateControl, this);
        }

        public override String ToString()
        {
            return this.Ident.HasValue ? this.Ident.Value.ToString() : String.Empty;
        }


    }
}
