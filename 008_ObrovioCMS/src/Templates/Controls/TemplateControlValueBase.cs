/*
 * Shared base for template control values: it copies another value's stored fields and keeps the
 * owning template control both as a reference and as a pair of ids.
 */
using System;
using System.Linq;
using Obrovio.CMS.Security;

namespace Obrovio.CMS.Templates.Controls
{
    [Serializable]
    public abstract class TemplateControlValueBase : TemplateControlValue
    {
        /// <summary>
        /// Only the two ids below are serialized; this reference is rebuilt from them on demand.
        /// </summary>
        [NonSerialized]
        private TemplateControl tplControl;

        private Int32 templateId;
        private Int32 controlId;

        protected TemplateControl templateControl
        {
            get
            {
                // If the template or control cannot be found, the field stays null and the lookup
                // repeats on the next access.
                if (this.tplControl == null)
                {
                    Template tpl = TemplatesManager.Instance.GetTemplate(this.templateId);

                    if(tpl!=null)
                        this.tplControl = tpl.Controls.Values.FirstOrDefault(c => c.ControlId.Value == controlId);
                }

                return this.tplControl;
            }
        }


        /// <summary>
        /// Both ids are read from templateControl, so it and its ControlId must be set.
        /// </summary>
        protected TemplateControlValueBase(TemplateControl templateControl, ITemplateControlValue obj)
            : base(obj.ControlId, obj.LanguageId, obj.Value, obj.Date, obj.Ident, obj.State, obj.MetaData,obj.Text)
        {
            this.tplControl = templateControl;
            this.templateId = templateControl.TemplateId;
            this.controlId = templateControl.ControlId.Value;
        }

        

        protected TemplateControlValueBase(ITemplateControlValue obj)
            : base(obj)
        {
           
        }

      
    }
}
