/*
 * Holds one global control: a named setting that can be nested under a parent, with one value per
 * language and one description per admin language. The setters of the editable properties raise
 * isModified only when the new value differs, and GlobalControls reads that flag, together with
 * each value's own flag, to decide what to save. Both constructors mark every supplied language
 * value as owned by the new control and start it unmodified; one takes a stored Id, the other
 * leaves Id null for a control not yet saved. The indexer and GetDescription fall back step by
 * step and end at shared Empty instances rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.CMS.DAL;
using Obrovio.CMS.Enums;
using Obrovio.CMS.Templates;
using Obrovio.Common;
using Obrovio.Common.DAL;

namespace Obrovio.CMS.GlobalControls
{
    public class GlobalControl
    {
        /// <summary>
        /// Temporary key that the children of a not-yet-saved control use as their ParentId; once
        /// the control is saved, GlobalControls points those children at the real Id and clears
        /// this.
        /// </summary>
        internal Int32? tempControlId;
        /// <summary>
        /// Dirty flag for the control's own fields, read and set by GlobalControls; each language
        /// value keeps a separate flag.
        /// </summary>
        internal bool isModified;

        private Int32? id;
        private Int32? parentId;
        private string name;
        private Int32 order;
        private bool isContainer;
        private ControlType controlType;
        private string className;
        private bool isLocalizable;
        private GlobalControlAvailability? apiAvailability;
        private DateTime created;
        private DateTime modified;
        /// <summary>
        /// Values keyed by language id; key 0 holds the value of a control that is not localizable,
        /// which is where both indexers read and write it.
        /// </summary>
        private Dictionary<Int32, GlobalControlValue> lngValues;
        private GlobalControlDescriptions descriptions;

        internal GlobalControl(int id, int? parentId, string name, int order, bool isContainer, ControlType controlType, string className, bool isLocalizable, GlobalControlAvailability? apiAvailability, DateTime created, DateTime modified,
            Dictionary<Int32, GlobalControlValue> lngValues, GlobalControlDescriptions descriptions)
        {
            this.Id = id;
            this.parentId = parentId;
            this.name = name;
            this.order = order;
            this.isContainer = isContainer;
            this.controlType = controlType;
            this.className = className;
            this.isLocalizable = isLocalizable;
            this.apiAvailability = apiAvailability;
            this.created = created;
            this.modified = modified;
            this.lngValues = lngValues;
            // Freshly built state counts as saved; the setters below flip this only on an actual
            // change.
            this.isModified = false;
            // Back-references let each value reach its control; ToList is needed because ForEach
            // exists on List, not on the dictionary's value collection.
            this.lngValues.Values.ToList().ForEach(lv => lv.Owner = this);
            this.descriptions = descriptions;
        }
        internal GlobalControl(int? parentId, string name, int order, bool isContainer, ControlType controlType, string className, bool isLocalizable, GlobalControlAvailability? apiAvailability, DateTime created, DateTime modified,
            Dictionary<Int32, GlobalControlValue> lngValues, GlobalControlDescriptions descriptions)
        {
            // A null Id marks a control that has not been saved to the database yet.
            this.Id = null;
            this.parentId = parentId;
            this.name = name;
            this.order = order;
            this.isContainer = isContainer;
            this.controlType = controlType;
            this.className = className;
            this.isLocalizable = isLocalizable;
            this.apiAvailability = apiAvailability;
            this.created = created;
            this.modified = modified;
            this.lngValues = lngValues;
            this.isModified = false;
            this.lngValues.Values.ToList().ForEach(lv => lv.Owner = this);
            this.descriptions = descriptions;
        }
        public Int32? Id
        {
            get { return this.id; }
            internal set { this.id = value; }
        }
        /// <summary>
        /// Null means a top-level control; GlobalControls.Update walks the tree starting from the
        /// controls with no parent.
        /// </summary>
        public Int32? ParentId
        {
            get { return this.parentId; }
            set
            {
                // Compares before assigning so that writing the same value does not make the
                // control dirty and cause a save.
                if (this.parentId != value)
                {
                    this.parentId = value;
                    this.isModified = true;
                }
            }
        }
        /// <summary>
        /// Has no setter, because GlobalControls keys its dictionary by this name and uses it in
        /// markup tokens.
        /// </summary>
        public string Name
        {
            get { return this.name; }
        }
        public Int32 Order
        {
            get { return this.order; }
            set
            {
                if (this.order != value)
                {
                    this.order = value;
                    this.isModified = true;
                }
            }
        }
        public bool IsContainer
        {
            get { return this.isContainer; }
            set
            {
                if (this.isContainer != value)
                {
                    this.isContainer = value;
                    this.isModified = true;
                }
            }
        }
        public ControlType ControlType
        {
            get { return this.controlType; }
            set
            {
                if (this.controlType != value)
                {
                    this.controlType = value;
                    this.isModified = true;
                }
            }
        }
        public string ClassName
        {
            get { return this.className; }
            set
            {
                if (this.className != value)
                {
                    this.className = value;
                    this.isModified = true;
                }
            }
        }
        public bool IsLocalizable
        {
            get { return this.isLocalizable; }
            set
            {
                if (this.isLocalizable != value)
                {
                    this.isLocalizable = value;
                    this.isModified = true;
                }
            }
        }

        /// <summary>
        /// Null or UseAcl leaves API visibility to the ACL check in
        /// GlobalControls.IsAvailableInApi; AlwaysAvailable and Unavailable decide it outright.
        /// </summary>
        public GlobalControlAvailability? ApiAvailability
        {
            get { return this.apiAvailability; }
            set
            {
                if (this.apiAvailability != value)
                {
                    this.apiAvailability = value;
                    this.isModified = true;
                }
            }
        }
        public DateTime Created
        {
            get { return this.created; }
        }
        public DateTime Modified
        {
            get { return this.modified; }
        }
        public Dictionary<Int32, GlobalControlValue> LanguageValues
        {
            get { return this.lngValues; }
        }
        /// <summary>
        /// A localizable control returns only the exact language. A non-localizable one prefers key
        /// 0, then the first stored value in dictionary order. Example: a localizable control
        /// holding only language 1, asked for 2, gives Empty; a non-localizable one holding only 1
        /// and 2 gives the first of those enumerated.
        /// </summary>
        public GlobalControlValue this[int languageId]
        {
            get
            {
                GlobalControlValue value;
                if (this.IsLocalizable)
                {
                    if (this.LanguageValues.TryGetValue(languageId, out value))
                        return value;
                }
                else
                {
                    if (this.LanguageValues.TryGetValue(0, out value))
                        return value;
                    else if (this.LanguageValues != null && this.LanguageValues.Count > 0)
                        return this.LanguageValues.Values.FirstOrDefault();
                }

                // The shared Empty value, flagged IsEmpty, stands in for a missing value, so
                // callers get no null.
                return GlobalControlValue.Empty;
            }
        }
        internal GlobalControlDescriptions Descriptions
        {
            get { return this.descriptions; }
        }
        /// <summary>
        /// Tries the exact admin language first, then the first description in list order, then the
        /// shared Empty description.
        /// </summary>
        public GlobalControlDescription GetDescription(int adminLanguageId)
        {
            GlobalControlDescription desc;
            desc = this.descriptions.FirstOrDefault(d => d.AdminLanguageId == adminLanguageId);
            if (desc != null) return desc;

            desc = this.descriptions.FirstOrDefault();
            if (desc != null) return desc;

            return GlobalControlDescription.Empty;
        }
        /// <summary>
        /// Strips spaces, hyphens and commas from Name, e.g. "Top-bar, main" becomes "Topbarmain";
        /// a null or empty name yields "ctrl".
        /// </summary>
        internal string ControlName
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Name))
                    return this.Name.Replace(" ", string.Empty).Replace("-", string.Empty).Replace(",", string.Empty);
                return "ctrl";
            }
        }
    }
}
