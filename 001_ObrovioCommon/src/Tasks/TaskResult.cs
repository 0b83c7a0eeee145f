namespace Obrovio.Common.Tasks
{
    /// <summary>
    /// The default value of this struct is empty: IsEmpty is true, Result is false and ResultCode
    /// is 0.
    /// </summary>
    public struct TaskResult
    {
        public bool Result { get; private set; }

        public int ResultCode { get; private set; }

        /// <summary>
        /// Only this code makes the constructors that take a code alone report success.
        /// </summary>
        public const int ResultOk = 1;
        public const int ResultFailed_TaskNotInitialized = -1;
        private readonly bool isNotEmpty;

        public bool IsEmpty { get { return !isNotEmpty; } }

        /// <summary>
        /// Zapewnia dostęp do opisu wyniku zadania.
        /// </summary>
        public ITaskDescriptor ResultDescription { get; private set; }

        /// <summary>
        /// Inicjalizuje wynik tasku.
        /// </summary>
        /// <param name="result">Informacja o tym, czy zadanie zakończyło się sukcesem.</param>
        public TaskResult(bool result)
            : this()
        {
            // Every constructor sets this flag, so only default(TaskResult) or new TaskResult()
            // stays empty.
            isNotEmpty = true;
            Result = result;
            ResultCode = result ? ResultOk : 0;
            ResultDescription = new DefaultStringDescriptor();
        }

        /// <summary>
        /// Inicjalizuje wynik tasku.
        /// </summary>
        /// <param name="result">Informacja o tym, czy zadanie zakończyło się sukcesem.</param>
        /// <param name="resultCode">Kod wyniku.</param>
        public TaskResult(bool result, int resultCode)
            : this()
        {
            isNotEmpty = true;
            Result = result;
            ResultCode = resultCode;
            ResultDescription = new DefaultStringDescriptor();
        }

        /// <summary>
        /// Inicjalizuje wynik tasku.
        /// </summary>
        /// <param name="result">Informacja o tym, czy zadanie zakończyło się sukcesem.</param>
        /// <param name="resultDescription">Opcjonalny deskryptor wyniku.</param>
        public TaskResult(bool result, ITaskDescriptor resultDescription)
            : this()
        {
            isNotEmpty = true;
            Result = result;
            ResultCode = result ? ResultOk : 0;
            // The descriptor may be null here, unlike in the constructors that create an empty
            // DefaultStringDescriptor.
            ResultDescription = resultDescription;
        }

        /// <summary>
        /// Inicjalizuje wynik tasku.
        /// </summary>
        /// <param name="result">Informacja o tym, czy zadanie zakończyło się sukcesem.</param>
        /// <param name="resultCode">Kod wyniku.</param>
        /// <param name="resultDescription">Opcjonalny deskryptor wyniku.</param>
        public TaskResult(bool result, int resultCode, ITaskDescriptor resultDescription)
            : this()
        {
            isNotEmpty = true;
            Result = result;
            ResultCode = resultCode;
            ResultDescription = resultDescription;
        }

        /// <summary>
        /// Inicjalizuje wynik tasku.
        /// </summary>
        /// <param name="resultCode">Kod wyniku.</param>
        public TaskResult(int resultCode)
            : this()
        {
            isNotEmpty = true;
            // Success only for code 1; other positive codes give Result false, while
            // TaskBase.ExecuteTask treats them as success.
            Result = resultCode == ResultOk;
            ResultCode = resultCode;
            ResultDescription = new DefaultStringDescriptor(); ;
        }

        /// <summary>
        /// Inicjalizuje wynik tasku.
        /// </summary>
        /// <param name="resultCode">Kod wyniku.</param>
        /// <param name="resultDescription">Opcjonalny deskryptor wyniku.</param>
        public TaskResult(int resultCode, ITaskDescriptor resultDescription)
            : this()
        {
            isNotEmpty = true;
            Result = resultCode == ResultOk;
            ResultCode = resultCode;
            ResultDescription = resultDescription;
        }

        public override string ToString()
        {
            if (IsEmpty)
                return "???";

            return string.Format("{0}/{1}", Result, ResultCode);
        }


        /// <summary>
        /// Lets a result be used as a condition; an empty result reads as false.
        /// </summary>
        public static implicit operator bool(TaskResult taskResult)
        {
            return taskResult.Result;
        }

        public static implicit operator int?(TaskResult taskResult)
        {
            return taskResult.ResultCode;
        }

        public static implicit operator int(TaskResult taskResult)
        {
            return taskResult.ResultCode;
        }
    }
}
