/*
 * One language's value of a global control. It extends TemplateControlValue with a language id, a
 * back-reference to the owning GlobalControl and access to the base class's modified flag. New
 * values start unmodified and not empty. The static Empty instance, language 0 with empty text, is
 * flagged IsEmpty and is returned wherever a lookup finds nothing.
 */
using System;
using Obrovio.CMS.Templates;

namespace Obrovio.CMS.GlobalControls
{
    public class GlobalControlValue : TemplateControlValue
    {
        public static GlobalControlValue Empty;

        private Int32? languageId;
        private GlobalControl owner;

        internal GlobalControlValue(string controlId, Int32 languageId, string value, DateTime? date, Int32? ident, Boolean? state, string meta)
            : base(controlId, languageId, value, date, ident, state, meta, string.Empty)
        {
            this.languageId = languageId;
            this.owner = null;
            this.isModified = false;
            this.IsEmpty = false;
        }

        public Int32? LanguageId
        {
            get { return this.languageId; }
        }

        /// <summary>
        /// Set by GlobalControl's constructors and by the GlobalControls indexer when a value is
        /// assigned, so a value can reach its control.
        /// </summary>
        public GlobalControl Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }
        /// <summary>
        /// GlobalControls.Update saves a control when any of its values reports this flag, even if
        /// the control's own fields are unchanged.
        /// </summary>
        internal bool IsModified
        {
            get { return this.isModified; }
            set { this.isModified = value; }
        }

        static GlobalControlValue()
        {
            Empty = new GlobalControlValue(string.Empty, 0, string.Empty, null, null, null, string.Empty);
            Empty.IsEmpty = true;
        }
    }
}
