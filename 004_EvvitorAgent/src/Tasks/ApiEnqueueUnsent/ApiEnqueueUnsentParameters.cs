/*
 * Task descriptor stored as text in the form 'EnqUnsent;<BatchSize>'. The parameterless
 * constructor gives a valid batch size of 10. The string constructor parses that form back and
 * marks itself valid only when the batch size is positive.
 */
using System;
using Obrovio.Common.Tasks;

namespace Evvitor.Agent.Tasks.ApiEnqueueUnsent
{
    public class ApiEnqueueUnsentParameters : ITaskDescriptor
    {
        public const string Prefix = "EnqUnsent";

        public bool IsValid { get; }
        public int BatchSize { get; set; }

        public ApiEnqueueUnsentParameters()
        {
            this.IsValid = true;
            this.BatchSize = 10;
        }

        public ApiEnqueueUnsentParameters(string str)
        {
            this.IsValid = false;

            if (!string.IsNullOrEmpty(str))
            {
                if (str.StartsWith(Prefix))
                {
                    string[] parts = str.Split(';');
                    if(parts[1].Length > 0)
                    {
                        // A non-numeric value parses to 0 and leaves IsValid false: 'EnqUnsent;25'
                        // gives 25 and is valid, while 'EnqUnsent;x' gives 0 and is invalid.
                        int.TryParse(parts[1], out int batchSize);
                        this.BatchSize = batchSize;
                        this.IsValid = BatchSize > 0;
                    }
                }
            }
        }

        public string SerializeToString()
        {
            return string.Join(";", Prefix, BatchSize);
        }
    }
}
