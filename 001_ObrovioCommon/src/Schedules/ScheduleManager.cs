/*
 * Wraps SchedulesDAL with validation, type conversion and error logging for schedules. Reads pass
 * each stored schedule through ScheduleFactory, so callers get the matching subtype with trimmed
 * dates; the paged view returns the DAL results unchanged. Every public method catches any
 * exception, logs it through the CommonAuditManager singleton with this manager as the audit
 * source, and returns a fallback: an empty page or list, null, or false. Each DAL call passes null
 * as its last argument.
 */
using FluentValidation.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common;
using Obrovio.Common.DAL;
using Obrovio.Common.DAL.Paging;
using Obrovio.Common.Schedules.DAL;
using Obrovio.Common.Schedules.Model;
using Obrovio.Common.Schedules.Validation;
using Obrovio.Common.Security.Auditing;

namespace Obrovio.Common.Schedules
{ 
	public class ScheduleManager : IAuditable
	{
		private ScheduleFactory Factory { get; }
		private SchedulesDAL DAL { get; }

		public ScheduleManager()
		{
			Factory = new ScheduleFactory();
			DAL = new SchedulesDAL();
		}

		public ViewPage<Schedule> Schedules_GetView(PageRequestParameters parameters)
		{
			try
			{
				return DAL.SchedulePage_Get(parameters, null);
			}
			catch (Exception ex)
			{
				Singleton<CommonAuditManager>.Instance.LogException(ex, this);
				return new ViewPage<Schedule>();
			}
		}

		public List<Schedule> Schedules_Get()
		{
			try
			{
				Schedule[] schedules = DAL.Schedule_Get(null);
				return schedules.Select(s => Factory.GetSchedule(s)).ToList();
			}
			catch (Exception ex)
			{
				Singleton<CommonAuditManager>.Instance.LogException(ex, this);
				return new List<Schedule>();
			}
		}

		public List<Schedule> Schedules_GetByIds(IEnumerable<int> ids)
		{
			try
			{
				var schedules =  DAL.Schedules_GetByIds(ids, null);
				return schedules.Select(s => Factory.GetSchedule(s)).ToList();
			}
			catch (Exception ex)
			{
				Singleton<CommonAuditManager>.Instance.LogException(ex, this);
				return new List<Schedule>();
			}
		}

		public Schedule Schedule_Get(int id)
		{
			try
			{
				Schedule schedule = DAL.Schedule_GetByScheduleId(id, null);
				return Factory.GetSchedule(schedule);
			}
			catch (Exception ex)
			{
				Singleton<CommonAuditManager>.Instance.LogException(ex, this);
				// Also reached when the factory throws, for example on an unknown ScheduleType.
				return null;
			}
		}

		public Schedule Schedule_Save(Schedule schedule)
		{
			try
			{
				// Validation runs before the DAL. A failed result is written as an audit keyed by
				// ScheduleId, and the method returns null without saving.
				ValidationResult result = new ScheduleValidator().Validate(schedule);
				if (!result.IsValid)
				{
					ValidationEx.CreateFailedValidationAudit(result, this, schedule.ScheduleId, "ScheduleId");
					return null;
				}
				// On success the method returns the instance that was passed in, not a reloaded
				// copy.
				if (DAL.Schedule_Save(schedule, null))
					return schedule;
				else
					return null;
			}
			catch (Exception ex)
			{
				Singleton<CommonAuditManager>.Instance.LogException(ex, this);
				return null;
			}
		}

		public bool Schedule_Delete(int id)
		{
			try
			{
				// The cast gives the null a type, so the call binds to the overload that takes a
				// SqlTransactionContainer.
				return DAL.Schedule_Delete(id, (SqlTransactionContainer)null);
			}
			catch (Exception ex)
			{
				Singleton<CommonAuditManager>.Instance.LogException(ex, this);
				return false;
			}
		}

		public string AuditSourceName => GetType().ToString();
		public string ItemID_Name => string.Empty;
		public string ItemName_Description => string.Empty;
	}
}
