/*
 * Collects template control values keyed by control name and merges one or more sources into them,
 * so a later source overwrites an earlier value with the same name. A source can be a template
 * data item's loaded control values or any dictionary, and a null source is skipped. Reading a
 * missing name through this class's indexer returns a new empty value instead of throwing. Code
 * that holds the object as its base dictionary type gets the base indexer instead.
 */
using System.Collections.Generic;

namespace Obrovio.CMS.Templates
{
    public class ControlValuesDictionary : Dictionary<string, TemplateControlValue>
    {
        #region Constructors

        internal ControlValuesDictionary(TemplateDataItem templateDataItem)
        {
            Add(templateDataItem);
        }

        internal ControlValuesDictionary(IDictionary<string, TemplateControlValue> values)
        {
            Add(values);
        }

        internal ControlValuesDictionary()
        {
        }
        #endregion

        #region Methods

        public void Add(TemplateDataItem templateDataItem)
        {
            if (templateDataItem != null)
            {
                var controlDictionary = templateDataItem.GetLoadedControlValues();
                Add(controlDictionary);
            }
        }

        public void Add(IDictionary<string, TemplateControlValue> values)
        {
            if (values != null)
            {
                foreach (var controlName in values.Keys)
                {
                    // Assigning to an existing key means a duplicate name replaces the stored
                    // value, where a plain Add would throw.
                    if (!ContainsKey(controlName))
                        base.Add(controlName, values[controlName]);
                    else
                        base[controlName] = values[controlName];
                }
            }
        }
        #endregion

        #region Indexers

        public new TemplateControlValue this[string controlName]
        {
            get
            {
                if (ContainsKey(controlName))
                    return base[controlName];

                return new TemplateControlValue();
            }
        }
        #endregion
    }
}
