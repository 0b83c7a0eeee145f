/*
 * Turns audit event names into numeric code ids through a two-level cache. AuditManager keeps one
 * AuditEventSourceCodes per source id, and each of those caches the name-to-id lookups for its own
 * source. The DAL is called only the first time a name is requested. The DAL is built from the
 * static DbFilePath in the constructor, so DbFilePath must be set before any AuditManager is
 * created.
 */
using System.Collections.Generic;
using Obrovio.Common.Security.Auditing;
using Evvitor.Agent.DAL;
using System.Collections.Concurrent;

namespace Evvitor.Agent
{
    class AuditEventSourceCodes
    {
        private readonly AuditsDbDAL dal;
        Dictionary<string, int> codes ;

        internal AuditEventSourceCodes(short sourceId,AuditsDbDAL dal)
        {
            this.codes = new Dictionary<string, int>();
            this.SourceId = sourceId;
            this.dal = dal;
        }

        /// <summary>
        /// A null name is looked up and cached as the empty string. The DAL call runs inside the
        /// lock, so concurrent callers for the same source wait for the first lookup and the name
        /// is added only once.
        /// </summary>
        internal int GetEventCodeIdByName(string name)
        {
            int id;
            lock (codes)
            {
                if (name==null)
                {
                    name = string.Empty;
                }
                if(this.codes.TryGetValue(name,out id))
                {
                    return id;
                }
                id = dal.GetSourceEventCode(name, this.SourceId);
                this.codes.Add(name,id);

            }

            return id;
        }

        internal short SourceId
        {
            get;
            private set;
        }
    }

    public class AuditManager : CommonAuditManager
    {
        Dictionary<short,AuditEventSourceCodes> codes ;

        /// <summary>
        /// Set by the agent from its settings: Evvitor_Audits.db next to AgentDbFilePath.
        /// </summary>
        public static string DbFilePath { get; set; }

        public AuditManager(): base()
        {
            dal = new AuditsDbDAL(DbFilePath);
        }

        protected override int GetEventCodeId(short sourceId, string eventName)
        {
            if(codes == null)
            {
                codes = new Dictionary<short, AuditEventSourceCodes>();
            }

            AuditEventSourceCodes sourceCodes;

            // The lock makes the check-and-add a single step, so each source id gets exactly one
            // AuditEventSourceCodes. The name lookup afterwards runs outside this lock, under that
            // source's own lock.
            lock(codes)
            {
                if (!codes.TryGetValue(sourceId, out sourceCodes))
                {
                    sourceCodes = new AuditEventSourceCodes(sourceId,this.dal as AuditsDbDAL);
                    codes.Add(sourceId, sourceCodes);
                }

            }

            return sourceCodes.GetEventCodeIdByName(eventName);
        }


    }
}
