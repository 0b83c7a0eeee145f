/*
 * Keeps site map items as (id, parent id) pairs in insertion order, and enumeration yields the ids
 * in the current order. Sort rearranges the pairs so that each parent comes after all of its
 * children: it first orders them by comparison, then repeatedly moves parents past their last
 * child until a pass changes nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;



namespace Obrovio.CMS.SiteMaps {
	internal class SiteMapNodesList : IEnumerable<int> {

		private List<KeyValuePair<int, int?>> nodes;
		/// <summary>
		/// ToList builds a new list, so editing the result leaves nodes unchanged.
		/// </summary>
		public List<KeyValuePair<int, int?>> Items
		{
			get
			{
				return nodes.ToList();
			}
		}


		internal SiteMapNodesList()
		{
			nodes = new List<KeyValuePair<int, int?>>();
		}


		/// <summary>
		/// Add item node
		/// </summary>
		/// <param name="id"></param>
		/// <param name="parentId"></param>
        internal void Add(int id, int? parentId)
		{
			nodes.Add(new KeyValuePair<int,int?>(id, parentId));
		}


		/// <summary>
		/// Sorting algo
		/// </summary>
		private static int SortComparison(KeyValuePair<int, int?> x, KeyValuePair<int, int?> y)
		{
			// Pairs with a parent sort before roots; parented pairs go by parent id descending,
			// ties by id descending; roots go by id descending.
			if (!x.Value.HasValue && !y.Value.HasValue)
			{
				return -1 * x.Key.CompareTo(y.Key);
			}
			if (x.Value.HasValue && !y.Value.HasValue)
			{
				return -1;
			}
			if (!x.Value.HasValue && y.Value.HasValue)
			{
				return 1;
			}
			if (x.Value.Value.CompareTo(y.Value.Value) == 0)
			{
				return -1 * x.Key.CompareTo(y.Key);
			}
			return -1 * x.Value.Value.CompareTo(y.Value.Value);
		}


		/// <summary>
		/// Collects each distinct parent id once, in order of first appearance; roots add nothing.
		/// </summary>
		private List<int> GetListOfValues()
		{
			bool exist;
			List<int> ret = new List<int>();
			foreach (KeyValuePair<int, int?> item in nodes)
			{
				exist = false;
				//Add only unique values
				if (item.Value != null)
				{
					foreach (int number in ret)
					{
						if (number == item.Value.Value)
						{
							exist = true;
							break;
						}
					}
					if (!exist)
						ret.Add(item.Value.Value);
				}
			}
			return ret;
		}


        internal void Sort()
		{
			bool changed = true;
			//Sort by IDs and Values
			this.nodes.Sort(SortComparison);
			//Backsort
			int i, j, k;
            KeyValuePair<int, int?> temp;
			// Values are gathered once, after the comparison sort, and each pass walks them in
			// that order.
			List<int> values = GetListOfValues();
			while (changed)
			{
				changed = false;
				foreach (int value in values)
				{
					// j becomes the first node whose id equals value; k the last node at or after
					// j whose parent is value.
					j = -1;
					k = -1;
					for (i = 0; i < nodes.Count; i++)
					{
						if (j == -1)
						{
							if (nodes[i].Key == value)
								j = i;
						}
						if (j != -1)
						{
							if (nodes[i].Value != null)
							{
								if (nodes[i].Value.Value == value)
									k = i;
							}
						}
					}

					// Removing at j shifts the old k to k-1, so Insert(k) puts the parent right
					// after its last child. Example: (2,5),(7,2),(5,null) gives j=0, k=1 for value
					// 2, producing (7,2),(2,5),(5,null); the next pass moves nothing.
					if (k > j)
					{
						changed = true;
						temp = nodes[j];
						nodes.RemoveAt(j);
						nodes.Insert(k, temp);
					}
				}
			}
		}


		#region IEnumerable<int> Members

		IEnumerator<int> IEnumerable<int>.GetEnumerator()
		{
			SiteMapNodeEnumerator enumerator = new SiteMapNodeEnumerator(this);
			
			return enumerator;
		}
		internal class SiteMapNodeEnumerator : IEnumerator<int> {
			
			private int index;
			private SiteMapNodesList parent;

			internal SiteMapNodeEnumerator(SiteMapNodesList parent)
			{
				this.parent = parent;
				Reset();
			}
			public int Current
			{
				get
				{
                    // Reads nodes live by index, so adds or sorts during enumeration show through.
                    return parent.nodes[index].Key;
				}
			}
			public void Dispose()
			{
				this.parent = null;
				this.index = -1;
			}

			#region IEnumerator Members
            object IEnumerator.Current
			{
                get { return parent.nodes[index].Key; }
			}

			public bool MoveNext()
			{
				if (index + 1 < parent.nodes.Count)
				{
					index++;
					return true;
				}
				else
					return false;
			}
			public void Reset()
			{
				index = -1;
			}

			#endregion
		}
		#endregion




		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new SiteMapNodeEnumerator(this);
		}
		#endregion
	}
}
