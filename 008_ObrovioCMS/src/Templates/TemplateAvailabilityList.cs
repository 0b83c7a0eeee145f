/*
 * Keeps a template's availability rules and stamps each added rule with the owning template and
 * its id. Ids of removed stored rules are recorded in TemplateAvailabilityItemsToDelete.
 */
using System.Collections.Generic;

namespace Obrovio.CMS.Templates
{
	public class TemplateAvailabilityList : List<TemplateAvailability>
	{
		internal TemplateAvailabilityList(Template tpl)
		{
			template = tpl;
			templateAvailabilityItemsToDelete = new List<int>();
		}


		Template template;
		List<int> templateAvailabilityItemsToDelete;
		internal List<int> TemplateAvailabilityItemsToDelete { get { return templateAvailabilityItemsToDelete; } }

		/// <summary>
		/// Null items are skipped, and an unsaved template gives TemplateId 0. These methods hide
		/// rather than override List members, so calls made through a
		/// List&lt;TemplateAvailability&gt; reference skip the stamping.
		/// </summary>
		public void Add(TemplateAvailability item)
		{
			if (item != null)
			{
				base.Add(item);
				item.Template = template;
				item.TemplateId = template.TemplateId.GetValueOrDefault(0);
			}
		}

		public void AddRange(IEnumerable<TemplateAvailability> collection)
		{
			foreach (TemplateAvailability ta in collection)
			{
				ta.Template = template;
				ta.TemplateId = template.TemplateId.GetValueOrDefault(0);
				base.Add(ta);
			}
		}

		public new bool Remove(TemplateAvailability item)
		{
			var b = base.Remove(item);
			// Only rules with a positive stored id are queued; a rule whose id is null or 0 leaves
			// no record.
			if (b && item.TemplateAvailabilityId.HasValue && item.TemplateAvailabilityId.Value > 0)
				templateAvailabilityItemsToDelete.Add(item.TemplateAvailabilityId.Value);
			return b;
		}
	}
}
