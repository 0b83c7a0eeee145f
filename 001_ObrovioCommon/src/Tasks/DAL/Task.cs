using System;
using System.Xml.Serialization;

namespace Obrovio.Common.Tasks.DAL
{
    /// <summary>
    /// Holds one task's stored values and tracks whether it is new or changed since loading. Each
    /// public setter writes only when the value differs, then sets the modified flag and stamps the
    /// change time. IsNew and IsModified let a caller pick between insert, update or nothing.
    /// </summary>
    public class Task
    {
        /// <summary>
        /// Builds a task that has not been stored yet. TaskId stays null, DateCreated is the local
        /// time of construction, and IsNew reads true until an id is assigned.
        /// </summary>
        public Task()
        {
            __isNew = true;
            __isModified = false;
            __isDeleted = false;
            _dateCreated = DateTime.Now;

            // random.Next() returns a value from 0 up to Int32.MaxValue - 1. The temporary id
            // therefore lies between -(Int32.MaxValue - 1) and 0, and can be 0. Values are drawn
            // at random and are not checked for uniqueness against other tasks.
            __tmpTaskId = -1 * random.Next();
        }
        /// <summary>
        /// Rebuilds a task from values already held elsewhere, including DateCreated and
        /// DateModified, which have no public setter. The flags are cleared, so the object reads as
        /// existing and unchanged.
        /// </summary>
        public Task(long? _taskId, long? _parentTaskId, string _groupName, DateTime _dateCreated, string _name, string _parameters, bool _isCompleted, DateTime? _dateCompleted, bool? _result, int? _resultCode, string _results, string _taskFactoryType, DateTime? _dateModified, Guid? _auditEntryId, string _originatingServerName, int? _timeTaken, bool? _totalResult, int? _totalResultCode, string _totalResults, int? _totalTimeTaken, DateTime? _totalDateCompleted)
        {
            this._taskId = _taskId;
            this._parentTaskId = _parentTaskId;
            this._groupName = _groupName;
            this._dateCreated = _dateCreated;
            this._name = _name;
            this._parameters = _parameters;
            this._isCompleted = _isCompleted;
            this._dateCompleted = _dateCompleted;
            this._result = _result;
            this._resultCode = _resultCode;
            this._results = _results;
            this._taskFactoryType = _taskFactoryType;
            this._dateModified = _dateModified;
            this._auditEntryId = _auditEntryId;
            this._originatingServerName = _originatingServerName;
            this._timeTaken = _timeTaken;
            this._totalResult = _totalResult;
            this._totalResultCode = _totalResultCode;
            this._totalResults = _totalResults;
            this._totalTimeTaken = _totalTimeTaken;
            this._totalDateCompleted = _totalDateCompleted;

            // Fields are assigned directly rather than through the properties. This keeps the
            // length limits and change tracking out of the load path, so a freshly built object is
            // not marked modified.
            __isNew = false;
            __isModified = false;
            __isDeleted = false;

            __tmpTaskId = -1 * random.Next();
        }
        
        
        
        // members
        private long? _taskId;
        private long? _parentTaskId;
        private string _groupName;
        /// <summary>
        /// Written only by the constructors; the DateCreated property exposes it read-only.
        /// </summary>
        private DateTime _dateCreated;
        private string _name;
        private string _parameters;
        private bool _isCompleted;
        private DateTime? _dateCompleted;
        private bool? _result;
        private int? _resultCode;
        private string _results;
        private string _taskFactoryType;
        private DateTime? _dateModified;
        private Guid? _auditEntryId;
        private string _originatingServerName;
        private int? _timeTaken;
        private bool? _totalResult;
        private int? _totalResultCode;
        private string _totalResults;
        private int? _totalTimeTaken;
        private DateTime? _totalDateCompleted;
        /// <summary>
        /// [NonSerialized] keeps these tracking fields out of binary serialization. A copy made
        /// that way does not run a constructor, so it gets default values: all flags false and a
        /// temporary id of 0.
        /// </summary>
        [NonSerialized]
        private bool __isNew;
        [NonSerialized]
        private bool __isModified;
        [NonSerialized]
        private bool __isDeleted;
        [NonSerialized]
        private DateTime? __dateModified;
        [NonSerialized]
        private long __tmpTaskId;

        /// <summary>
        /// One generator shared by every instance, used only to draw temporary ids in the
        /// constructors.
        /// </summary>
        private static Random random = new Random();
        
        
        // props
        public long? TaskId 
        { 
            get
            {
                return this._taskId; 
            }
            // Assigning an id clears all three flags, not just IsNew. After any assignment, IsNew
            // and IsModified both read false, even if other properties were changed earlier.
            internal set
            {
                this._taskId = value;
                this.__isModified = false;
                this.__isNew = false;
                this.__isDeleted = false;
            }
        }

        public long? ParentTaskId 
        { 
            get
            {
                return this._parentTaskId; 
            }
            set
            {
                // The comparison is lifted over nullable values, so null to 5 or 5 to null counts
                // as a change. Assigning the value already held leaves IsModified and the change
                // stamp untouched; the other setters follow the same pattern.
                if (this._parentTaskId != value)
                {
                    this._parentTaskId=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Max Length: 16
        /// </summary>
        public string GroupName 
        { 
            get
            {
                return this._groupName; 
            }
            set
            {
                if (this._groupName != value)
                {
                    // The incoming value is compared before Left(16) is applied. A string longer
                    // than the limit therefore differs from the stored cut-down copy, and
                    // assigning it again marks the task modified again.
                    this._groupName = value.Left(16);
                    this.__isModified = true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Has no setter; only the constructors supply this value.
        /// </summary>
        public DateTime DateCreated 
        { 
            get
            {
                return this._dateCreated; 
            }
        }

        /// <summary>
        /// Max Length: 50
        /// </summary>
        public string Name 
        { 
            get
            {
                return this._name; 
            }
            set
            {
                if (this._name != value)
                {
                    this._name = value.Left(50);
                    this.__isModified = true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public string Parameters 
        { 
            get
            {
                return this._parameters; 
            }
            set
            {
                if (this._parameters != value)
                {
                    this._parameters=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public bool IsCompleted 
        { 
            get
            {
                return this._isCompleted; 
            }
            // Changing the completion flag does not touch DateCompleted; callers set both
            // themselves.
            set
            {
                if (this._isCompleted != value)
                {
                    this._isCompleted=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public DateTime? DateCompleted 
        { 
            get
            {
                return this._dateCompleted; 
            }
            set
            {
                if (this._dateCompleted != value)
                {
                    this._dateCompleted=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public bool? Result 
        { 
            get
            {
                return this._result; 
            }
            set
            {
                if (this._result != value)
                {
                    this._result=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public int? ResultCode 
        { 
            get
            {
                return this._resultCode; 
            }
            set
            {
                if (this._resultCode != value)
                {
                    this._resultCode=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public string Results 
        { 
            get
            {
                return this._results; 
            }
            set
            {
                if (this._results != value)
                {
                    this._results=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Max Length: 250
        /// </summary>
        public string TaskFactoryType 
        { 
            get
            {
                return this._taskFactoryType; 
            }
            set
            {
                if (this._taskFactoryType != value)
                {
                    // The stored value is the type name that GetTaskFactory later resolves, so
                    // cutting it at 250 characters affects that lookup.
                    this._taskFactoryType = value.Left(250);
                    this.__isModified = true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Returns only what the full constructor received. The setters stamp __dateModified
        /// instead, so this value does not move when a property changes.
        /// </summary>
        public DateTime? DateModified 
        { 
            get
            {
                return this._dateModified; 
            }
        }

        public Guid? AuditEntryId 
        { 
            get
            {
                return this._auditEntryId; 
            }
            set
            {
                if (this._auditEntryId != value)
                {
                    this._auditEntryId=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public string OriginatingServerName 
        { 
            get
            {
                return this._originatingServerName; 
            }
            set
            {
                if (this._originatingServerName != value)
                {
                    this._originatingServerName=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public int? TimeTaken 
        { 
            get
            {
                return this._timeTaken; 
            }
            set
            {
                if (this._timeTaken != value)
                {
                    this._timeTaken=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public bool? TotalResult 
        { 
            get
            {
                return this._totalResult; 
            }
            set
            {
                if (this._totalResult != value)
                {
                    this._totalResult=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public int? TotalResultCode 
        { 
            get
            {
                return this._totalResultCode; 
            }
            set
            {
                if (this._totalResultCode != value)
                {
                    this._totalResultCode=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public string TotalResults 
        { 
            get
            {
                return this._totalResults; 
            }
            set
            {
                if (this._totalResults != value)
                {
                    this._totalResults=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public int? TotalTimeTaken 
        { 
            get
            {
                return this._totalTimeTaken; 
            }
            set
            {
                if (this._totalTimeTaken != value)
                {
                    this._totalTimeTaken=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }

        public DateTime? TotalDateCompleted 
        { 
            get
            {
                return this._totalDateCompleted; 
            }
            set
            {
                if (this._totalDateCompleted != value)
                {
                    this._totalDateCompleted=value;
                    this.__isModified=true;
                    this.__dateModified = DateTime.Now;
                }
            }
        }
        /// <summary>
        /// [XmlIgnore] keeps these derived, in-memory values out of XML serialization.
        /// </summary>
        [XmlIgnore]
        internal long TempLocalTaskId
        {
            get
            {
                return this.__tmpTaskId;
            }
        }
        [XmlIgnore]
        public bool IsModified
        {
            get
            {
                return __isModified;
            }
        }
        [XmlIgnore]
        public bool IsNew
        {
            get
            {
                return __isNew;
            }
        }

        /// <summary>
        /// Uses the stored id if there is one, else the negative temporary id, and appends "*" when
        /// modified. For example, a new task with temporary id -12345 gives "Task: -12345", and
        /// "Task: -12345*" after Name is set. GetType().Name reports a subclass name when the
        /// object is a subclass.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: {1}{2}", this.GetType().Name, this.TaskId.GetValueOrDefault(this.TempLocalTaskId), IsModified ? "*" : string.Empty);
        }

        /// <summary>
        /// Type.GetType resolves the stored name and returns null when it finds no match, and
        /// Activator.CreateInstance then throws. If the type is found but does not implement
        /// ITaskFactory, the `as` cast yields null instead. Each call creates a new instance.
        /// </summary>
        public ITaskFactory GetTaskFactory()
        {
            var _type = Type.GetType(_taskFactoryType);
            var _taskFactory = Activator.CreateInstance(_type) as ITaskFactory;
             
            return _taskFactory;
        }
        private ITaskFactory taskFactory;
        /// <summary>
        /// Creates the factory on first use and reuses it after that. The cached instance is kept
        /// even if TaskFactoryType is later changed.
        /// </summary>
        private ITaskFactory TaskFactory
        {
            get
            {
                if (taskFactory == null)
                    taskFactory = GetTaskFactory();

                return taskFactory;
            }
        }
        /// <summary>
        /// The three descriptor methods hand the matching serialized string (Parameters, Results or
        /// TotalResults) to the cached factory for interpretation.
        /// </summary>
        public ITaskDescriptor GetParameterDescriptor()
        {
            return TaskFactory.GetTaskParametersDescriptor(this.Parameters);
        }
        public ITaskDescriptor GetResultDescriptor()
        {
            return TaskFactory.GetTaskResultDescriptor(this.Results);
        }
        public ITaskDescriptor GetTotalResultDescriptor()
        {
            return TaskFactory.GetTotalTaskResultDescriptor(this.TotalResults);
        }

        /// <summary>
        /// Returns null for a missing, zero or negative id. Larger ids fold into int range by
        /// remainder, so distinct ids can share a value. For example, 2147483647 converts directly,
        /// 2147483648 becomes 1, and 4294967294 becomes 0.
        /// </summary>
        internal int? TaskIdInt32
        {
            get
            {
                if (this.TaskId.HasValue && this.TaskId.Value > 0)
                {
                    int _id;
                    if (this.TaskId.Value > Convert.ToInt64(Int32.MaxValue))
                        _id = Convert.ToInt32(this.TaskId.Value % Convert.ToInt64(Int32.MaxValue));
                    else
                        _id = Convert.ToInt32(this.TaskId.Value);

                    return _id;
                }
                else
                    return null;
            }
        }
    }
    /// <summary>
    /// Carries the filter, sort and paging choices for a request that lists tasks, optionally
    /// limited to one parent task and one task name.
    /// </summary>
    public class Task_GetPageParams
    {

        public long? ParentTaskId { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public string SortColumn { get; set; }
        public SortOrder SortOrder { get; set; }
        public string FilterColumn { get; set; }
        public string FilterValue { get; set; }
        public string TaskName { get; set; }
    }
    /// <summary>
    /// Returns one page of tasks together with a count and the page number the rows belong to.
    /// </summary>
    public class Task_ForListPage
    {
        public Task[] Rows { get; set; }
        public int Count { get; set; }
        public int PageNumber { get; set; }
    }

}
