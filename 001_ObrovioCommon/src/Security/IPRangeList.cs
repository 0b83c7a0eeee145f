/*
 * Parses a semicolon-separated list of IP ranges and tests whether an address falls inside any of
 * them. Each entry is either "from-to", compared byte by byte as an inclusive range, or a single
 * address; a single IPv4 address treats zero octets as wildcards. Parsed addresses are cached
 * lazily, reset whenever the text changes, and marked non-serialized so they are rebuilt from the
 * strings after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Obrovio.Common.Security {
	[Serializable]
	public class IPRangeItem {
		private const char RangeSeparator = '-';
		private string rangeFrom;
		private string rangeTo;
		[NonSerialized]
		private IPAddress ipFrom;
		[NonSerialized]
		private IPAddress ipTo;

		public string RangeFrom {
			get {
				return rangeFrom;
			}
			set {
				rangeFrom = value;
				ipFrom = null;
			}
		}

		public string RangeTo {
			get {
				return rangeTo;
			}
			set {
				rangeTo = value;
				ipTo = null;
			}
		}
		/// <summary>
		/// If parsing fails the cache stays null, so this returns null and parsing is retried on
		/// every access.
		/// </summary>
		public IPAddress IPRangeFrom {
			get {
				if(ipFrom == null)
					IPAddress.TryParse(rangeFrom, out ipFrom);
				return ipFrom;
			}
		}
		public IPAddress IPRangeTo {
			get {
				if(ipTo == null)
					IPAddress.TryParse(rangeTo, out ipTo);
				return ipTo;
			}
		}
		public bool IsEmpty {
			get {
				return string.IsNullOrEmpty(rangeFrom) && string.IsNullOrEmpty(rangeTo);
			}
		}
		public bool IsInRange(string strIpToTest) {
			IPAddress ipAddress = null;
			if(!string.IsNullOrEmpty(strIpToTest) &&
				IPAddress.TryParse(strIpToTest, out ipAddress)) {
				return IsInRange(ipAddress);
			}
			return false;
		}
		/// <summary>
		/// Addresses of different families have different byte lengths and never match a from-to
		/// range.
		/// </summary>
		public bool IsInRange(IPAddress ipToTest) {
			if(IPRangeFrom != null && IPRangeTo != null) {
				byte[] bFrom = IPRangeFrom.GetAddressBytes();
				byte[] bTo = IPRangeTo.GetAddressBytes();
				byte[] bToTest = ipToTest.GetAddressBytes();
				if(bFrom.Length == bTo.Length && bTo.Length == bToTest.Length) {
					int index = 0;
					bool atFrom = true;
					bool atTo = true;
					for(index = 0; index < bFrom.Length; index++) {
						if((atFrom && bToTest[index] < bFrom[index]) || (atTo && bToTest[index] > bTo[index]))
							return false;
						atFrom = atFrom && bToTest[index] == bFrom[index];
						atTo = atTo && bToTest[index] == bTo[index];
					}
					return true;
				}
			} else if(IPRangeFrom != null && IPRangeTo == null) {
				if(IPRangeFrom.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
					byte[] bRange = IPRangeFrom.GetAddressBytes();
					byte[] bToTest = ipToTest.GetAddressBytes();
					// Es IPv4 comprobar si se está usando un patrón
					for(int i = 0; i < bRange.Length; i++) {
						if(bRange[i] == 0)
							continue;
						if(bRange[i] != bToTest[i])
							return false;
					}
					return bToTest.Length == bRange.Length;
				}
				// A single non-IPv4 entry matches only an equal address.
				return IPRangeFrom.Equals(ipToTest);
			}
			return false;
		}
		public override string ToString() {
			if(!string.IsNullOrEmpty(RangeFrom) && string.IsNullOrEmpty(RangeTo))
				return RangeFrom;
			else if(!string.IsNullOrEmpty(RangeFrom) && !string.IsNullOrEmpty(RangeTo))
				return RangeFrom + RangeSeparator + RangeTo;
			return string.Empty;
		}
		public static IPRangeItem FromString(string str) {
			if(!string.IsNullOrEmpty(str)) {
				int pos = str.IndexOf(RangeSeparator);
				if(pos > 0) {
					return new IPRangeItem {
						RangeFrom = str.Substring(0, pos),
						RangeTo = str.Substring(pos + 1)
					};
				} else
					return new IPRangeItem {
						RangeFrom = str,
						RangeTo = string.Empty
					};
			} else
				return new IPRangeItem();
		}
	}

	[Serializable]
	public class IPRangeList : List<IPRangeItem> {
		private const char ItemsSeparator = ';';
		public bool IsInRange(string strIpToTest) {
			IPAddress ipAddress = null;
			// Returns false for an empty or unparsable input or an empty list.
			if(!string.IsNullOrEmpty(strIpToTest) && Count > 0 && IPAddress.TryParse(strIpToTest, out ipAddress)) {
				foreach(IPRangeItem item in this) {
					if(item.IsEmpty)
						continue;
					if(item.IsInRange(ipAddress))
						return true;
				}
			}
			return false;
		}
		public override string ToString() {
			if(this.Count > 0) {
				StringBuilder sb = new StringBuilder();
				for(int i = 0; i < Count; i++) {
					if(i > 0)
						sb.Append(ItemsSeparator);
					sb.Append(this[i].ToString());
				}
				return sb.ToString();
			}
			return string.Empty;
		}
		public static IPRangeList FromString(string str) {
			IPRangeList lst = new IPRangeList();
			if(!string.IsNullOrEmpty(str)) {
				string[] items = str.Split(new char[] { ItemsSeparator }, StringSplitOptions.RemoveEmptyEntries);
				foreach(string item in items) {
					IPRangeItem range = IPRangeItem.FromString(item);
					if(!range.IsEmpty)
						lst.Add(range);
				}
			}
			return lst;
		}
	}
}
