/*
 * Looks up event-code IDs for one audit source by event name, caching each answer.
 * GetEventCodeIdByName checks its dictionary first and, on a miss, asks AuditEventSourceCodesDAL,
 * which runs a stored procedure and reads the ID from an output parameter.
 */
using System;
using System.Collections.Generic;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security.Auditing
{
    /// <summary>
    /// This is a dictionary of event codes for a given audit source id
    /// </summary>
    internal class AuditEventSourceCodes
    {
        Dictionary<String, Int32> codes;

        internal AuditEventSourceCodes(Int16 sourceId)
        {
            codes = new Dictionary<string, int>();
            SourceId = sourceId;
        }

        internal Int32 GetEventCodeIdByName(String name)
        {
            Int32 id;
            // The lock is held across the database call, so a name is fetched at most once per
            // instance. If the call throws, nothing is cached.
            lock (codes)
            {
                // Dictionary keys can't be null, so null and empty names share one entry.
                if (name == null) name = string.Empty;
                if (codes.TryGetValue(name, out id)) return id;

                id = DAL.UniformDatabaseAccess<AuditEventSourceCodesDAL>.Instance.GetSourceEventCode(name, SourceId);
                codes.Add(name, id);
            }
            return id;
        }

        internal Int16 SourceId { get; private set; }
    }

    /// <summary>
    /// This is a AuditEventSourceCodesDAL class
    /// </summary>
    internal class AuditEventSourceCodesDAL : UniformDatabaseAccess<AuditEventSourceCodesDAL>
    {
        internal Int32 GetSourceEventCode(String eventName, Int16 sourceId)
        {
            // The ID comes back only through this output parameter and is read after the procedure
            // has run.
            Microsoft.Data.SqlClient.SqlParameter pEventCodeId = Obrovio.Common.DAL.SqlParameterEx.CreateOutput("@EventCodeId", System.Data.SqlDbType.Int);

            ExecuteStoredProcedure<Int32>("cms.Audits_GetEventCode", 
                new DatabaseAccess.DelegateCommand<int>((cmd) => cmd.ExecuteNonQuery()), 
                    new Microsoft.Data.SqlClient.SqlParameter("@EventName", eventName),
                    new Microsoft.Data.SqlClient.SqlParameter("@SourceId", sourceId),
                    pEventCodeId);

            return pEventCodeId.GetValue<int>();
        }
    }
}
