/*
 * Carries one page request: a filter tree, a sort list and a take/skip window. pageNumber and
 * pageSize are derived from the window and left out of XML and JSON serialization. GetAllFilters
 * flattens the tree into its leaf conditions, which Validate checks against allowed columns.
 * GetSortingXml and GetFilterXml render sort and filter as XML, AddAndFilterExpression and
 * AddOrFilterExpression grow the tree in place, and Clone copies the request.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text.Json.Serialization;
using Obrovio.Common.Enums;

namespace Obrovio.Common.DAL.Paging
{
    public class PageRequestParameters : ICloneable
    {
        public FilterContainer filter { get; set; }

        public List<SortDescription> sort { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public int pageNumber
        {
            get
            {
                // Pages are 1-based. Skip 40 with take 20 gives 40 / 20 + 1 = 3, and skip 45 also
                // gives 3 through integer division. A missing take divides by 1, and a null or
                // non-positive skip gives 1.
                if (skip > 0 && skip != null)
                    return (int)(skip / (take ?? 1) + 1);

                return 1;
            }
        }
        [XmlIgnore]
        [JsonIgnore]
        public int pageSize
        {
            get
            {
                // A missing take reads as 0.
                return take ?? 0;
            }
        }

        public int? take { get; set; }
        public int? skip { get; set; }

        /// <summary>
        /// One level of the walk in GetAllFilters. Index is the position in Children, starting at
        /// -1 and incremented before each read.
        /// </summary>
        private class FilterDescriptionContainer
        {
            public int Index;
            public IEnumerable<IFilterNode> Children;
        }

        /// <summary>
        /// Yields leaves depth-first in list order without recursion, so and[a, or[b, c], d] gives
        /// a, b, c, d. A container is entered by pushing the current level, and that level resumes
        /// when the container's children run out. The sequence is lazy, so each enumeration walks
        /// the tree again.
        /// </summary>
        public IEnumerable<FilterDescription> GetAllFilters()
        {
            if (this.filter == null || this.filter?.filters == null || this.filter.filters.Count == 0)
                yield break;
            Stack<FilterDescriptionContainer> stack = new Stack<FilterDescriptionContainer>();
            FilterDescriptionContainer cur = new FilterDescriptionContainer() { Index = -1, Children = this.filter.filters };
            while (true)
            {
                if (++cur.Index >= cur.Children.Count())
                {
                    if (stack.Count == 0)
                        yield break;
                    cur = stack.Pop();
                    continue;
                }
                if (cur.Children.ElementAt(cur.Index) is FilterContainer)
                {
                    stack.Push(cur);
                    int index = cur.Index;
                    cur = new FilterDescriptionContainer() { Index = -1, Children = (cur.Children.ElementAt(index) as FilterContainer).filters };
                }
                else if (cur.Children.ElementAt(cur.Index) is FilterDescription)
                {
                    yield return cur.Children.ElementAt(cur.Index) as FilterDescription;
                }
            }
        }

        public XElement GetSortingXml()
        {
            XNamespace cms = "http://www.vendor.example/CMS/Sorting";
            // A null sort list still yields an empty Sorting element. Directions are written
            // lowercased.
            if (this.sort == null)
                return new XElement(cms + "Sorting");
            return new XElement(cms + "Sorting",
                    this.sort.Select(s => new XElement(cms + "Column",
                        new XAttribute("Name", s.field),
                        new XAttribute("Dir", s.dir.ToString().ToLowerInvariant()))));
        }

        /// <summary>
        /// Same as the overload above, except that column names come from each SortDescription's
        /// GetSqlFieldName for the model type.
        /// </summary>
        public XElement GetSortingXml(Type modelType)
        {
            XNamespace cms = "http://www.vendor.example/CMS/Sorting";
            if (this.sort == null)
                return new XElement(cms + "Sorting");
            return new XElement(cms + "Sorting",
                    this.sort.Select(s => new XElement(cms + "Column",
                        new XAttribute("Name", s.GetSqlFieldName(modelType) ?? string.Empty),
                        new XAttribute("Dir", s.dir.ToString().ToLowerInvariant()))));
        }
        public XElement GetFilterXml(Type modelType)
        {
            XNamespace cms = "http://www.vendor.example/CMS/Filtering";
            // A null filter is rendered through a new empty FilterContainer.
            XElement filter = ((IFilterNode)(this.filter ?? new FilterContainer())).GetFilterXml(cms, modelType);
            return filter;
        }

        /// <summary>
        /// Filter columns are matched as prefix plus the SQL name. With prefix t. and a field Name
        /// mapped by ColumnAttribute to name_col, t.name_col must be in validColumns. Filters with
        /// an empty field are skipped, and the result is true only when errors stays empty.
        /// </summary>
        public bool Validate(IEnumerable<string> validColumns, Type modelType, out List<string> errors, string prefix = "")
        {
            errors = new List<string>();
            if (this.sort != null && this.sort.Any())
            {
                bool sortValid = this.sort.All(s => validColumns.Contains(prefix + s.field));
                if (!sortValid)
                    errors.AddRange(this.sort.Where(s => !validColumns.Contains(prefix + s.GetSqlFieldName(modelType)))
                        .Select(f => $"Sort Column {f.field} is invalid"));
            }
            if (this.filter != null)
            {
                var filters = GetAllFilters();
                bool filtersValid = filters.Where(f => !string.IsNullOrEmpty(f.field)).All(f => validColumns.Contains(prefix + f.GetSqlFieldName(modelType)));
                if (!filtersValid)
                    errors.AddRange(filters.Where(f => !string.IsNullOrEmpty(f.field) && !validColumns.Contains(prefix + f.GetSqlFieldName(modelType)))
                        .Select(f => $"Filter Column {f.field} is invalid"));

            }
            return errors.Count == 0;
        }

        public void AddAndFilterExpression(string field, FilterOperator filterOperator, object value)
        {
            AddFilterExpression(field, filterOperator, value, FilterLogic.and);
        }

        public void AddOrFilterExpression(string field, FilterOperator filterOperator, object value)
        {
            AddFilterExpression(field, filterOperator, value, FilterLogic.or);
        }

        /// <summary>
        /// A root with the same logic is appended to. Otherwise a new root with the requested logic
        /// takes the old root as its first child. Starting from and[a], adding or b gives
        /// or[and[a], b], and a further or c gives or[and[a], b, c].
        /// </summary>
        private void AddFilterExpression(string field, FilterOperator filterOperator, object value, FilterLogic filterLogic)
        {
            var prevfilter = filter;
            if (filter == null || filter.logic != filterLogic)
            {
                filter = new FilterContainer()
                {
                    filters = new List<IFilterNode>(),
                    logic = filterLogic
                };
            }
            // Only a new root takes the old root as its first child; a kept root is not added
            // into its own filters list.
            if (prevfilter != null && prevfilter != filter)
            {
                filter.filters.Add(prevfilter);
            }
            filter.filters.Add(new FilterDescription()
            {
                field = field,
                @operator = filterOperator,
                value = value
            });
        }

        public override string ToString()
        {
            return $"Take {this.take}, skip {this.skip}";
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        /// <summary>
        /// skip and take are copied, filter goes through FilterContainer.Clone, and each sort entry
        /// goes through its ICloneable.Clone.
        /// </summary>
        public PageRequestParameters Clone()
        {
            return new PageRequestParameters
            {
                skip = this.skip,
                take = this.take,
                filter = this.filter?.Clone(),
                sort = this.sort?.Cast<ICloneable>().Select(s => s.Clone() as SortDescription).ToList()
            };
        }
    }
}
