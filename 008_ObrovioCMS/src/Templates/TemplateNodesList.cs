/*
 * Orders tree node ids so that, after Sort, each node whose parent is also in the list comes
 * before that parent, and then yields the ids in that order. Add collects (id, parent id) pairs.
 * Sort first applies SortComparison. It then keeps moving a parent to just behind the last of its
 * children found after it, until a full pass moves nothing. Enumeration reads the live list, so it
 * reflects the order at the time of iteration.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Obrovio.CMS.Templates {

    internal class TemplateNodesList : IEnumerable<int> {

        /// <summary>
        /// Pairs of node id (Key) and parent id (Value); a null parent marks a root.
        /// </summary>
        private List<KeyValuePair<int, int?>> nodes;

        internal void Add(int id, int? parentId) {
            this.nodes.Add(new KeyValuePair<int, int?>(id, parentId));
        }

        /// <summary>
        /// Puts nodes that have a parent first, ordered by parent id descending and then by id
        /// descending; parentless nodes go last, by id descending. Example: (3,p10), (20,null) and
        /// (10,p20) sort to (10,p20), (3,p10), (20,null), because parent 20 outranks parent 10 and
        /// the root goes last.
        /// </summary>
        private static int SortComparison(KeyValuePair<int, int?> x, KeyValuePair<int, int?> y) {
            if (!x.Value.HasValue) {
                return y.Value.HasValue ? 1 : -1 * x.Key.CompareTo(y.Key);
            } else if (!y.Value.HasValue) {
                return -1;
            } else {
                if (x.Value.Value.CompareTo(y.Value.Value) == 0)
                    return -1 * x.Key.CompareTo(y.Key);

                return -1 * x.Value.Value.CompareTo(y.Value.Value);
            }
        }

        /// <summary>
        /// Collects each distinct parent id once, in first-seen order; roots add nothing. The
        /// linear search over tmpRes makes this quadratic in the number of nodes.
        /// </summary>
        private List<int> GetListOfValues() {
            bool found;
            List<int> tmpRes = new List<int>();
            foreach (KeyValuePair<int, int?> item in nodes) {
                found = false;
                if (item.Value.HasValue) {
                    foreach (int itm in tmpRes)
                        if (itm == item.Value.Value) {
                            found = true;
                            break;
                        }

                    if (!found)
                        tmpRes.Add(item.Value.Value);
                }
            }

            return tmpRes;
        }

        internal void Sort() {
            bool reordering = true;
            this.nodes.Sort(new Comparison<KeyValuePair<int, int?>>(SortComparison));

            int index, index1, index2;
            KeyValuePair<int, int?> tmpItem;
            List<int> listValues = this.GetListOfValues();

            // Each pass handles every parent id. It finds the parent node's index (index1) and the
            // last node at or after it that names it as parent (index2); if that child lies
            // behind, the parent moves to just after it. Example: for [(10,p20),(3,p10),(20,null)]
            // and parent 10, index1=0 and index2=1, which gives [(3,p10),(10,p20),(20,null)]. A
            // parent id with no node of its own leaves index1 at -1 and moves nothing.
            while (reordering) {
                reordering = false;
                foreach (int item in listValues) {
                    index1 = -1;
                    index2 = -1;
                    for (index = 0; index < nodes.Count; index++) {
                        if (index1 == -1) {
                            if (nodes[index].Key == item)
                                index1 = index;
                        }

                        // Children placed before the parent are already in order, so scanning only
                        // starts at the parent's position.
                        if (index1 == -1) continue;

                        if (nodes[index].Value.HasValue)
                            if (nodes[index].Value.Value == item)
                                index2 = index;
                    }

                    if (index2 > index1) {
                        reordering = true;
                        tmpItem = this.nodes[index1];
                        // After RemoveAt the child shifts down by one, so inserting at index2 puts
                        // the parent directly behind it.
                        this.nodes.RemoveAt(index1);
                        this.nodes.Insert(index2, tmpItem);
                    }
                }
            }
        }

        #region structs
        /// <summary>
        /// Walks the parent's list by index, starting before the first item; it keeps no copy, so
        /// Current reads the list as it stands at that moment.
        /// </summary>
        internal class TemplateNodeEnumerator : IEnumerator<int> {
            private int index;
            private TemplateNodesList parent;

            public int Current => this.parent.nodes[index].Key;

            /// <summary>
            /// After Dispose, parent is null, so a later MoveNext or Current call throws.
            /// </summary>
            public void Dispose() {
                this.parent = null;
                this.index = -1;
            }

            object IEnumerator.Current => this.parent.nodes[index].Key;

            public bool MoveNext() {
                if (this.index + 1 < parent.nodes.Count) {
                    this.index++;
                    return true;
                }

                return false;
            }

            public void Reset() => this.index = -1;

            internal TemplateNodeEnumerator(TemplateNodesList parent) {
                this.parent = parent;
                Reset();
            }
        }
        #endregion

        #region constructors
        internal TemplateNodesList() : base() {
            this.nodes = new List<KeyValuePair<int, int?>>();
        }
        #endregion

        IEnumerator<int> IEnumerable<int>.GetEnumerator() => new TemplateNodeEnumerator(this);

        IEnumerator IEnumerable.GetEnumerator() => new TemplateNodeEnumerator(this);
    }
}
