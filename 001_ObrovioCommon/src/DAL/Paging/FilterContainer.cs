/*
 * Holds a tree of filter nodes in which each container combines its children under one logic
 * value, and each child is either another container or a field-level FilterDescription. The tree
 * can be rendered as nested Filters XML or deep-cloned. It can also be pruned of every filter on a
 * given field, and any nested container left empty by that pruning is dropped from its parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Linq;

namespace Obrovio.Common.DAL.Paging
{
    public class FilterContainer : IFilterNode, ICloneable
    {
        /// <summary>
        /// Each serializer reads only its own attribute: the first pair is for System.Text.Json and
        /// the Newtonsoft.Json pair is for Newtonsoft.
        /// </summary>
        [JsonConverter(typeof(FiltersListConverter))]
        [Newtonsoft.Json.JsonConverter(typeof(FiltersListConverterV1))]
        public List<IFilterNode> filters { get; set; }

        [JsonConverter(typeof(FilterLogicConverter))]
        [Newtonsoft.Json.JsonConverter(typeof(FilterLogicConverterV1))]
        public FilterLogic logic { get; set; }

        public override string ToString()
        {
            var filtersCount = filters?.Count ?? 0;
            return string.Format("Filters({0}) {1}", filtersCount, logic.ToString().ToUpper());
        }



        #region ICloneable
        object ICloneable.Clone()
        {
            return Clone();
        }
        public FilterContainer Clone()
        {
            // Every child must implement ICloneable, or the Cast throws InvalidCastException; a
            // null list clones to an empty one.
            return new FilterContainer() { logic = logic, filters = filters?.Cast<ICloneable>().Select(c => c.Clone() as IFilterNode).ToList() ?? new List<IFilterNode>() };
        }
        #endregion ICloneable


        #region IFilterNode

        XElement IFilterNode.GetFilterXml(XNamespace xNamespace, Type modelType)
        {
            return
                new XElement(xNamespace + "Filters",
                    new XAttribute("logic", logic.ToString()),
                    filters?.Select(f => f.GetFilterXml(xNamespace, modelType)) ?? XElement.EmptySequence
                    );
        }

        #endregion IFilterNode

        public void RemoveAllFilters(string fieldName)
        {
            if (filters == null || filters.Count == 0)
                return;
            // Walks backward so RemoveAt never shifts an index not yet visited. Nested containers
            // are pruned first and removed if empty afterwards, including ones that were already
            // empty before the call; this container itself is never removed, even if it ends up
            // empty.
            for (int i = filters.Count - 1; i >= 0; i--)
            {
                FilterContainer f = filters[i] as FilterContainer;
                if (f != null)
                {
                    f.RemoveAllFilters(fieldName);
                    if (f.filters == null || f.filters.Count == 0)
                        filters.RemoveAt(i);
                }
                else
                {
                    FilterDescription fd = filters[i] as FilterDescription;
                    if (fd != null)
                    {
                        if (fd.field == fieldName)
                            filters.RemoveAt(i);
                    }
                }
            }
        }

    }
}
