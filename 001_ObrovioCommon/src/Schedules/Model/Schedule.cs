using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;
using Obrovio.Common.DAL;
using Obrovio.Common.ScheduledTasks;

namespace Obrovio.Common.Schedules.Model
{
    /// <summary>
    /// <para>Returns true only if the current date is after the start date and before the expiry date (if provided) and the <see cref="ScheduleType"/> time matches the current time.</para>
    /// <para>Order of checks in this method:</para>
    /// <list type="bullet">
    /// <item>
    /// <term><see cref="IsEnabled"/>, <see cref="StartDate"/>, <see cref="ExpiryDate"/><description></description></term>
    /// </item>
    /// <item>
    /// <term><see cref="StartDate"/> coresponding fields (<see cref="CheckTime(DateTime)"/>)</term>
    /// </item>
    /// <item>
    /// <term><see cref="ExpiryDate"/> (<see cref="Obrovio.Common.ScheduledTasks.ScheduledTasksManager.deactivate"/>)</term>
    /// </item>
    /// </list>
    /// <para>It is assumed, that <see cref="Schedule"/> will be called repeatedly and at fixed intervals during tasks execution, see: <see cref="ServiceTaskBase"/>.<see cref="ServiceTaskBase.Interval"/> and <see cref="WebTaskBase"/>.<see cref="WebTaskBase.CheckInterval"/>.</para>
    /// </summary>
    [GeneratedCode("Obrovio.DALGenerator", "1.2.1.26121")]
    [System.Diagnostics.DebuggerStepThrough]
    [Table("Schedules")]
    public class Schedule : ICloneable, IItemChangeTracking
    {
        #region Private Fields
        private int? _scheduleId;
        private ScheduleTypeEnum _scheduleType;
        private DateTime _startDate;
        private DateTime? _expiryDate;
        private bool _isEnabled;
        private int? _repeatPeriod;
        private bool? _repeatOnMonday;
        private bool? _repeatOnTuesday;
        private bool? _repeatOnWednesday;
        private bool? _repeatOnThursday;
        private bool? _repeatOnFriday;
        private bool? _repeatOnSaturday;
        private bool? _repeatOnSunday;
        private int? _repeatDay;
        private int? _timeToDeactivate;
        private DateTime _dateCreated;
        private DateTime _dateModified;
        private RowVersion _rowVersion;
        
        private RowVersion? __rowVersionTmpValue;
        
        [NonSerialized]
        private bool __isNew;
        [NonSerialized]
        private bool __isModified;
        [NonSerialized]
        private bool __isDeletePending;
        [NonSerialized]
        private int __tmpScheduleId;
        #endregion Private Fields

        /// <summary>
        /// Creates a new instance of the <see cref="Schedule"/> class.
        /// </summary>
        public Schedule()
        {
            __isNew = true;
            __isModified = false;
            __isDeletePending = false;
            _dateCreated = DateTime.Now;
            __tmpScheduleId = (-1) * random.Next(Int32.MaxValue);
            _rowVersion = RowVersion.Empty;
            
            __rowVersionTmpValue = null;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Schedule"/> class.
        /// </summary>
        public Schedule(int? _scheduleId, ScheduleTypeEnum _scheduleType, DateTime _startDate, DateTime? _expiryDate, bool _isEnabled, int? _repeatPeriod, bool? _repeatOnMonday, bool? _repeatOnTuesday, bool? _repeatOnWednesday, bool? _repeatOnThursday, bool? _repeatOnFriday, bool? _repeatOnSaturday, bool? _repeatOnSunday, int? _repeatDay, int? _timeToDeactivate, DateTime _dateCreated, DateTime _dateModified, RowVersion _rowVersion)
        {
            this._scheduleId = _scheduleId;
            this._scheduleType = _scheduleType;
            this._startDate = _startDate;
            this._expiryDate = _expiryDate;
            this._isEnabled = _isEnabled;
            this._repeatPeriod = _repeatPeriod;
            this._repeatOnMonday = _repeatOnMonday;
            this._repeatOnTuesday = _repeatOnTuesday;
            this._repeatOnWednesday = _repeatOnWednesday;
            this._repeatOnThursday = _repeatOnThursday;
            this._repeatOnFriday = _repeatOnFriday;
            this._repeatOnSaturday = _repeatOnSaturday;
            this._repeatOnSunday = _repeatOnSunday;
            this._repeatDay = _repeatDay;
            this._timeToDeactivate = _timeToDeactivate;
            this._dateCreated = _dateCreated;
            this._dateModified = _dateModified;
            this._rowVersion = _rowVersion;

            __isNew = false;
            __isModified = false;
            __isDeletePending = false;
            __tmpScheduleId = (-1) * random.Next(Int32.MaxValue);
            __rowVersionTmpValue = null;
        }

        #region Public Members

        #region ScheduleId
        [Column("ScheduleId")]
        [Required]
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int? ScheduleId
        {
            get
            {
                return _scheduleId;
            }
            internal set
            {
                _scheduleId = value;

                if (__rowVersionTmpValue != null)
                    _rowVersion = __rowVersionTmpValue.Value;
                __rowVersionTmpValue = null;

                __isModified = false;
                __isNew = false;
            }
        }
        #endregion ScheduleId

        #region ScheduleType
        [Column("ScheduleType")]
        [Required]
        [EnumDataType(typeof(ScheduleTypeEnum))]
        public ScheduleTypeEnum ScheduleType
        {
            get
            {
                return _scheduleType;
            }
            set
            {
                if (_scheduleType != value)
                {
                    _scheduleType = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion ScheduleType

        #region StartDate
        [Column("StartDate")]
        [Required]
        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                if (_startDate != value)
                {
                    _startDate = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion StartDate

        #region ExpiryDate
        [Column("ExpiryDate")]
        public DateTime? ExpiryDate
        {
            get
            {
                return _expiryDate;
            }
            set
            {
                if (_expiryDate != value)
                {
                    _expiryDate = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion ExpiryDate

        #region IsEnabled
        /// <summary>
        /// Based on this value, <see cref="BasicCheck(DateTime)"/> will <see cref="ScheduleTypeEnum"/> specific result.
        /// </summary>
        [Column("IsEnabled")]
        [Required]
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion IsEnabled

        #region RepeatPeriod
        /// <summary>
        /// Interpretation depends on <see cref="ScheduleType"/>:
        /// <list type="bullet">
        /// <item>
        /// <term><see cref="ScheduleTypeEnum.oneTime"/></term>
        /// <description> - not used: must be null.</description>
        /// </item>
        /// <item>
        /// <term><see cref="ScheduleTypeEnum.secondly"/></term>
        /// <description> - in seconds: e.g. <c>1440</c> means 1440 seconds.</description>
        /// </item>
        /// <item>
        /// <term><see cref="ScheduleTypeEnum.minutely"/></term>
        /// <description> - in minutes: e.g. <c>1440</c> means 1440 minutes.</description>
        /// </item>
        /// <item>
        /// <term><see cref="ScheduleTypeEnum.hourly"/></term>
        /// <description> - in hours: e.g. <c>24</c> means 24 hours.</description>
        /// </item>
        /// <item>
        /// <term><see cref="ScheduleTypeEnum.daily"/></term>
        /// <description> - in days: e.g. <c>7</c> means 7 days.</description>
        /// </item>
        /// <item>
        /// <term><see cref="ScheduleTypeEnum.weekly"/></term>
        /// <description> - in weeks: e.g. <c>2</c> means 2 weeks.</description>
        /// </item>
        /// <item>
        /// <term><see cref="ScheduleTypeEnum.monthly"/></term>
        /// <description> - not used: must be null.</description>
        /// </item>
        /// </list>
        /// </summary>
        [Column("RepeatPeriod")]
        public int? RepeatPeriod
        {
            get
            {
                return _repeatPeriod;
            }
            set
            {
                if (_repeatPeriod != value)
                {
                    _repeatPeriod = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion RepeatPeriod

        #region RepeatOnMonday
        /// <summary>
        /// Used only by <see cref="ScheduleTypeEnum.weekly"/>.
        /// </summary>
        [Column("RepeatOnMonday")]
        public bool? RepeatOnMonday
        {
            get
            {
                return _repeatOnMonday;
            }
            set
            {
                if (_repeatOnMonday != value)
                {
                    _repeatOnMonday = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion RepeatOnMonday

        #region RepeatOnTuesday
        /// <summary>
        /// Used only by <see cref="ScheduleTypeEnum.weekly"/>.
        /// </summary>
        [Column("RepeatOnTuesday")]
        public bool? RepeatOnTuesday
        {
            get
            {
                return _repeatOnTuesday;
            }
            set
            {
                if (_repeatOnTuesday != value)
                {
                    _repeatOnTuesday = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion RepeatOnTuesday

        #region RepeatOnWednesday
        /// <summary>
        /// Used only by <see cref="ScheduleTypeEnum.weekly"/>.
        /// </summary>
        [Column("RepeatOnWednesday")]
        public bool? RepeatOnWednesday
        {
            get
            {
                return _repeatOnWednesday;
            }
            set
            {
                if (_repeatOnWednesday != value)
                {
                    _repeatOnWednesday = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion RepeatOnWednesday

        #region RepeatOnThursday
        /// <summary>
        /// Used only by <see cref="ScheduleTypeEnum.weekly"/>.
        /// </summary>
        [Column("RepeatOnThursday")]
        public bool? RepeatOnThursday
        {
            get
            {
                return _repeatOnThursday;
            }
            set
            {
                if (_repeatOnThursday != value)
                {
                    _repeatOnThursday = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion RepeatOnThursday

        #region RepeatOnFriday
        /// <summary>
        /// Used only by <see cref="ScheduleTypeEnum.weekly"/>.
        /// </summary>
        [Column("RepeatOnFriday")]
        public bool? RepeatOnFriday
        {
            get
            {
                return _repeatOnFriday;
            }
            set
            {
                if (_repeatOnFriday != value)
                {
                    _repeatOnFriday = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion RepeatOnFriday

        #region RepeatOnSaturday
        /// <summary>
        /// Used only by <see cref="ScheduleTypeEnum.weekly"/>.
        /// </summary>
        [Column("RepeatOnSaturday")]
        public bool? RepeatOnSaturday
        {
            get
            {
                return _repeatOnSaturday;
            }
            set
            {
                if (_repeatOnSaturday != value)
                {
                    _repeatOnSaturday = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion RepeatOnSaturday

        #region RepeatOnSunday
        /// <summary>
        /// Used only by <see cref="ScheduleTypeEnum.weekly"/>.
        /// </summary>
        [Column("RepeatOnSunday")]
        public bool? RepeatOnSunday
        {
            get
            {
                return _repeatOnSunday;
            }
            set
            {
                if (_repeatOnSunday != value)
                {
                    _repeatOnSunday = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion RepeatOnSunday

        #region RepeatDay
        /// <summary>
        /// Used only by <see cref="ScheduleTypeEnum.monthly"/>.
        /// </summary>
        [Column("RepeatDay")]
        public int? RepeatDay
        {
            get
            {
                return _repeatDay;
            }
            set
            {
                if (_repeatDay != value)
                {
                    _repeatDay = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion RepeatDay

        #region TimeToDeactivate
        /// <summary>
        /// (Optional) Defines the period after which the schedule should be deactivated. It has no universal unit of time measure by design. Its interpretation depends on the type of schedule, so: <c>TimeToDeactivate</c> unit = <see cref="RepeatPeriod"/> unit. For example: <c>RepeatPeriod = 10; TimeToDeactivate = 60;</c> means being executed 6 times at most. After that time it will be deactivated (<see cref="IsEnabled"/> = <c>false</c>).
        /// </summary>
        [Column("TimeToDeactivate")]
        public int? TimeToDeactivate
        {
            get
            {
                return _timeToDeactivate;
            }
            set
            {
                if (_timeToDeactivate != value)
                {
                    _timeToDeactivate = value;
                    __isModified = true;
                    _dateModified = DateTime.Now;
                }
            }
        }
        #endregion TimeToDeactivate

        #region DateCreated
        [Column("DateCreated")]
        [Required]
        public DateTime DateCreated
        {
            get
            {
                return _dateCreated;
            }
        }
        #endregion DateCreated

        #region DateModified
        [Column("DateModified")]
        [Required]
        public DateTime DateModified
        {
            get
            {
                return _dateModified;
            }
        }
        #endregion DateModified

        #region RowVersion
        /// <summary>
        /// (Optimistic concurrency).
        /// </summary>
        [Column("RowVersion")]
        [Required]
        [Timestamp]
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public RowVersion RowVersion
        {
            get
            {
                return _rowVersion;
            }
            internal set
            {
                if (IsModified && __rowVersionTmpValue == null)
                    __rowVersionTmpValue = value;
                else
                    throw new InvalidOperationException("Schedule.RowVersion is readonly in this context");
            }
        }
        #endregion RowVersion

        #endregion Public Members

        #region Non .Net Type

        #region TempLocalScheduleId
        /// <summary>
        /// <para>Used when <see cref="Schedule"/> object is <see cref="Schedule.IsNew"/> = <c>true</c> but is not in database yet.</para>
        /// <para>Saves <c>negative</c> <see cref="Random"/> number as ScheduleId, so it can be used as the key for <see cref="System.Collections.Generic.Dictionary{TKey, TValue}"/>.</para>
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        internal int TempLocalScheduleId
        {
            get
            {
                return __tmpScheduleId;
            }
        }
        #endregion TempLocalScheduleId

        #region IsModified
        /// <summary>
        /// <para>Tells whether <see cref="Schedule"/> has not been saved yet.</para>
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsModified
        {
            get
            {
                return __isModified;
            }
        }
        #endregion IsModified

        #region IsNew
        /// <summary>
        /// <para>Tells whether <see cref="Schedule"/> has not been saved yet.</para>
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public bool IsNew
        {
            get
            {
                return __isNew;
            }
        }
        #endregion IsNew

        public override string ToString()
        {
            return String.Format("{0}: {1}{2}", this.GetType().Name, ScheduleId, this.IsModified ? "*" : string.Empty);
        }

        /// <summary>
        /// Creates a new <see cref="Schedule"/> object that is a copy of the current instance.
        /// </summary>
        public Schedule Clone()
        {
            var clone = new Schedule(ScheduleId, ScheduleType, StartDate, ExpiryDate, IsEnabled, RepeatPeriod, RepeatOnMonday, RepeatOnTuesday, RepeatOnWednesday, RepeatOnThursday, RepeatOnFriday, RepeatOnSaturday, RepeatOnSunday, RepeatDay, TimeToDeactivate, DateCreated, DateModified, RowVersion);
            clone.__isNew = __isNew;
            clone.__isModified = __isModified;
            return clone;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Updates the values in this object with all the values in the supplied object.
        /// </summary>
        /// <param name="objSchedule">Reference to a <see cref="Schedule" /> object, which its values will be copied.</param>
        public void UpdateSelf(Schedule objSchedule)
        {
            if (objSchedule == null || ReferenceEquals(this, objSchedule))
                return;

            this._scheduleId = objSchedule._scheduleId;
            this._scheduleType = objSchedule._scheduleType;
            this._startDate = objSchedule._startDate;
            this._expiryDate = objSchedule._expiryDate;
            this._isEnabled = objSchedule._isEnabled;
            this._repeatPeriod = objSchedule._repeatPeriod;
            this._repeatOnMonday = objSchedule._repeatOnMonday;
            this._repeatOnTuesday = objSchedule._repeatOnTuesday;
            this._repeatOnWednesday = objSchedule._repeatOnWednesday;
            this._repeatOnThursday = objSchedule._repeatOnThursday;
            this._repeatOnFriday = objSchedule._repeatOnFriday;
            this._repeatOnSaturday = objSchedule._repeatOnSaturday;
            this._repeatOnSunday = objSchedule._repeatOnSunday;
            this._repeatDay = objSchedule._repeatDay;
            this._timeToDeactivate = objSchedule._timeToDeactivate;
            this._dateCreated = objSchedule._dateCreated;
            this._dateModified = objSchedule._dateModified;
            this._rowVersion = objSchedule._rowVersion;

            __isNew = objSchedule.__isNew;
            __isModified = objSchedule.__isModified;
            __isDeletePending = objSchedule.__isDeletePending;
            __tmpScheduleId = objSchedule.__tmpScheduleId;
        }

        /// <summary>
        /// How much can we shift scheduler execution time?
        /// </summary>
        public TimeSpan DelayTolerance
        {
            get
            {
                switch (ScheduleType)
                {
                    case ScheduleTypeEnum.secondly:
                        return RepeatPeriod != null ? TimeSpan.FromSeconds(((RepeatPeriod.Value / 2) + 1)) : TimeSpan.FromSeconds(5);
                    // secondly is the smallest period, so earlier / later execution is about +- half of RepeatPeriod + 1 second rounded down
                    default:
                        return TimeSpan.FromSeconds(10);
                }
            }
        }

        /// <summary>
        /// Has any <see cref="ScheduledTask.Schedules_NavigateForward"/>.
        /// </summary>
        public bool HasScheduledTasks
        {
            get
            {
                if (ScheduleId != null)
                    return new ScheduledTaskService().Schedules_Get().Any(st => st.ScheduleId == ScheduleId.Value);
                else
                    return false;
            }
        }

        public string SerializedName
        {
            get
            {
                string result = "";
                switch (ScheduleType)
                {
                    case ScheduleTypeEnum.oneTime:
                        result = "jednorazowo (" + string.Format("{0:dd-MM-yyyy HH:mm:ss}", StartDate) + ")"; return result;
                    case ScheduleTypeEnum.secondly:
                        result = "sekundowo od " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", StartDate) + " co " + RepeatPeriod.GetValueOrDefault() + "s" + (ExpiryDate == null ? "" : " do " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", ExpiryDate.Value)); return result;
                    case ScheduleTypeEnum.minutely:
                        result = "minutowo od " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", StartDate) + " co " + RepeatPeriod.GetValueOrDefault() + "min" + (ExpiryDate == null ? "" : " do " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", ExpiryDate.Value)); return result;
                    case ScheduleTypeEnum.hourly:
                        result = "godzinowo od " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", StartDate) + " co " + RepeatPeriod.GetValueOrDefault() + "h" + (ExpiryDate == null ? "" : " do " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", ExpiryDate.Value)); return result;
                    case ScheduleTypeEnum.daily:
                        result = "dziennie od " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", StartDate) + " co " + RepeatPeriod.GetValueOrDefault() + "d" + (ExpiryDate == null ? "" : " do " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", ExpiryDate.Value)); return result;
                    case ScheduleTypeEnum.weekly:
                        string repeatDays = "";
                        if (RepeatOnMonday == true) repeatDays += "poniedziałek ";
                        if (RepeatOnTuesday == true) repeatDays += "wtorek ";
                        if (RepeatOnWednesday == true) repeatDays += "środę ";
                        if (RepeatOnThursday == true) repeatDays += "czwartek ";
                        if (RepeatOnFriday == true) repeatDays += "piątek ";
                        if (RepeatOnSaturday == true) repeatDays += "sobotę ";
                        if (RepeatOnSunday == true) repeatDays += "niedzielę ";
                        result = "tygodniowo od " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", StartDate) + " co " + repeatDays.TrimEnd().Replace(" ", ", ") + (ExpiryDate == null ? "" : " do " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", ExpiryDate.Value)); return result;
                    case ScheduleTypeEnum.monthly:
                        result = "miesięcznie od " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", StartDate) + " w " + RepeatDay.GetValueOrDefault() + ". dzień miesiąca" + (ExpiryDate == null ? "" : " do " + string.Format("{0:dd-MM-yyyy HH:mm:ss}", ExpiryDate.Value)); return result;
                    default:
                        return result;
                }
            }
        }
        #endregion Non .Net Type

        #region Schedule Logic

        /// <summary>
        /// Returns true only if the current date is after the start date and before the expiry date (if provided) and the specified time is on the schedule.
        /// </summary>
        /// <param name="date">
        /// The time to check if the schedule applies. If null, <see cref="DateTime.Now"/> is checked.
        /// </param>
        public virtual bool Check(DateTime? date = null)
        {
            if (!date.HasValue)
                date = DateTime.Now;
            // trim ms for comparison with db values
            date = date.Value.TrimMilliseconds();

            LogInfo("CheckStart", String.Format("date = {0:yyyy-MM-dd HH:mm:ss.fff}, IsEnabled = {1}, StartDate = {2:yyyy-MM-dd HH:mm:ss.fff}, ExpiryDate = {3}", date.Value, IsEnabled, StartDate, ExpiryDate.HasValue ? ExpiryDate.Value.ToString("yyyy-MM-dd HH:mm:ss.fff") : ""));

            var basicCheckResult = BasicCheck(date.Value);
            if (!basicCheckResult)
            {
                LogInfo("CheckResult", "BasicCheck returned false");
                return false;
            }
            var result = CheckTime(date.Value);
            if (result)
            {
                LogInfo("CheckResult", "Both BasicCheck and CheckTime returned true");
            }
            else
            {
                LogInfo("CheckResult", "BasicCheck returned true but CheckTime returned false");
            }
            return result;
        }

        protected bool BasicCheck(DateTime date)
        {
            return IsEnabled && StartDate <= date && (ExpiryDate == null || date <= ExpiryDate);
        }

        protected bool CheckTimeOfDay(DateTime date)
        {
            return date.TimeOfDay >= StartDate.TimeOfDay && date.TimeOfDay <= StartDate.TimeOfDay + DelayTolerance;
        }

        protected virtual bool CheckTime(DateTime date)
        {
            return date >= StartDate && date <= StartDate + DelayTolerance;
        }

        public virtual TimeSpan? RepeatTimeSpan
        {
            get
            {
                return null;
            }
        }

        public void LogInfo(string eventName, string message, int numberOfTries = 100)
        {
            ScheduledTasksManager.LogInfo(String.Format("ScheduleId = {0}", ScheduleId), eventName, message, numberOfTries);
        }

        private static Random random = new Random();
        #endregion Schedule Logic
    }
}
