/*
 * Describes a scheduled task for the API: its identity and description, timestamps, factory type,
 * serialized parameters with their property descriptions, enabled flag, trigger and schedule, and
 * target applications and servers.
 */
using System;
using System.Collections.Generic;

namespace Obrovio.CMS.WebApi.Model
{
	public class ScheduledTaskViewModel
	{
		public int? ScheduledTaskId { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public DateTime DateCreated { get; set; }

		public DateTime DateModified { get; set; }

		public string TaskFactoryType { get; set; }

		public string Parameters { get; set; }

		public List<PropertyDescription> PropertyDescriptions { get; set; }

		public bool IsEnabled { get; set; }

		public int StartTrigger { get; set; }

		public int? ScheduleId { get; set; }

		public string TriggerName { get; set; }

		public string Applications { get; set; }

		public string Servers { get; set; }

		public string SerializedScheduleName { get; set; }
	}
}
