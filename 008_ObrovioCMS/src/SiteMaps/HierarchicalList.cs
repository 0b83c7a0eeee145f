/*
 * Holds a tree of values of type T for hierarchical data binding: the list itself is the top
 * level, and each DataItem wraps one value and may carry a nested HierarchicalList as its
 * SubHierarchy. The search walks down from this list through every nested SubHierarchy and returns
 * the first item the predicate accepts.
 */
using System;
using System.Collections.Generic;
using Obrovio.Common;

namespace Obrovio.CMS.SiteMaps
{
    public class HierarchicalList<T> : List<HierarchicalList<T>.DataItem>, IHierarchicalEnumerable
    {
        
        #region IHierarchicalEnumerable Members

        /// <summary>
        /// Uses as, so an object that does not implement IHierarchyData gives null rather than an
        /// exception.
        /// </summary>
        public IHierarchyData GetHierarchyData(Object enumeratedItem)
        {
            return enumeratedItem as IHierarchyData;
        }

        #endregion

        #region Searching the Hierarchy

        /// <summary>
        /// Pre-order, depth first: an item is tested before its children, and its whole subtree is
        /// searched before the next sibling. With root A holding child B and a sibling C, a
        /// predicate true for both B and C returns B. Null when nothing matches.
        /// </summary>
        private DataItem FindInHierarchy(HierarchicalList<T> items, Func<DataItem, Boolean> predicate)
        {
            foreach (DataItem dataItem in items)
            {
                if (predicate(dataItem))
                    return dataItem;


                // HasChildren is false for a null SubHierarchy, so the recursion never iterates a
                // null list.
                if (dataItem.HasChildren)
                {
                    DataItem j = this.FindInHierarchy(dataItem.SubHierarchy, predicate);
                    if (j != null)
                        return j;
                    
                }

            }

            return null;
        }

        public DataItem FindInHierarchy(Func<DataItem, Boolean> predicate)
        {
            return this.FindInHierarchy(this, predicate);
        }

        #endregion


        public class DataItem : IHierarchyData
        {
            public DataItem()
            {
            }

            public HierarchicalList<T> SubHierarchy { get; set; }

            #region IHierarchyData Members

            public IHierarchicalEnumerable GetChildren()
            {
                return this.SubHierarchy;
            }

            public IHierarchyData GetParent()
            {
                return this;
            }

            public Boolean HasChildren
            {
                get {return this.SubHierarchy!=null  &&  this.SubHierarchy.Count>0;}
            }

            public Object Item
            {
                get { return Value; }
            }

            public String Path
            {
                get { return String.Empty; }
            }

            public String Type
            {
                get { return typeof(T).FullName; }
            }

            #endregion

            public T Value
            {
                get;
                set;
            }

            public override string ToString()
            {
                return this.Value == null ? "NULL" : this.Value.ToString();
            }
        }
    }
}
