/*
 * Describes one control value, with its place in a tree (id, parent, order, container flag) and
 * its typed payload fields; the subclass nests child controls in a dictionary keyed by string.
 */
using System;
using System.Collections.Generic;
using Obrovio.CMS.Templates;

namespace Obrovio.CMS.WebApi.Model
{
	public class GlobalControlModel
	{
		public int Id { get; set; }

		public int? ParentId { get; set; }

		public int Order { get; set; }

		public bool IsContainer { get; set; }

		public byte ControlType { get; set; }

		public string Value { get; set; }

		public string Text { get; set; }

		public DateTime? Date { get; set; }

		public int? Ident { get; set; }

		public bool? State { get; set; }

		public XmlCustomOptions MetaData { get; set; }
	}

	public class GlobalControlWithChildrenModel : GlobalControlModel
	{
		public Dictionary<string, GlobalControlWithChildrenModel> Children { get; set; }

		public GlobalControlWithChildrenModel()
		{
			// The dictionary starts empty, so callers can add children without a null check.
			Children = new Dictionary<string, GlobalControlWithChildrenModel>();
		}
	}
}
