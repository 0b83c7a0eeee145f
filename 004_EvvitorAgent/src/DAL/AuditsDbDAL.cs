/*
 * Stores and reads audit entries in a SQLite file, opening a fresh AuditsDbContext for every call,
 * so no tracked entities carry over between methods. The constructor creates the schema when the
 * file has none. The lookup methods for URL, server, source, user and event code each find a row
 * by name or insert it, and return its generated key. SaveAuditEntry takes those keys as
 * arguments, so callers resolve them first. Reads load the related lookup rows and turn each Audit
 * into an AuditEntry.
 */
using Microsoft.EntityFrameworkCore;
using Evvitor.Agent.DAL.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Obrovio.Common;
using Obrovio.Common.Security.Auditing;

namespace Evvitor.Agent.DAL
{
    public class AuditsDbDAL : IAuditManagerDAL
    {
        public AuditsDbDAL(string fileName)
        {
            FileName = fileName;
            using(var context = new AuditsDbContext(FileName))
            {
                // EnsureCreated builds the database and tables only when they do not exist; it
                // leaves an existing schema as it is.
                context.Database.EnsureCreated();
            }
        }

        public string FileName { get; private set; }

        /// <summary>
        /// The audits with the related rows that ToAuditEntry reads.
        /// </summary>
        private static IQueryable<Audit> WithRelatedRows(IQueryable<Audit> audits)
        {
            return audits.Include(a => a.Source).Include(a => a.EventCode).Include(a => a.User).Include(a => a.Url);
        }
        public IEnumerable<AuditEntry> GetAllEvents(int pageIndex, int pageSize)
        {
            // Passes empty sort and filter values with no sort order, giving the default
            // newest-first paging.
            return this.GetAllEvents(pageIndex, pageSize, string.Empty, null, string.Empty);
        }

        public IEnumerable<AuditEntry> GetAllEvents(int pageIndex, int pageSize, string sortColumn, SortOrder? sort, string where)
        {
            using (var context = new AuditsDbContext(FileName))
            {
                // pageIndex counts from 1, and 0 or a negative value is read as the first page;
                // with pageIndex 3 and pageSize 20, Skip drops 40 rows and Take returns the next
                // 20. ThenBy on EntryID fixes the order of rows sharing a date, and the first
                // ToArray runs the query in SQL before ToAuditEntry runs in memory.
                if (pageIndex < 1) pageIndex = 1;
                // sortColumn, sort and where are not used; pages follow the event date, newest
                // first, so they neither overlap nor skip rows.
                var results= WithRelatedRows(context.Audits).OrderByDescending(a => a.EventDate).ThenBy(a => a.EntryID).Skip((pageIndex-1)*pageSize).Take(pageSize).ToArray().Select(a => { return a.ToAuditEntry(); }).ToArray();
                return results;
            }

        }

        public AuditEntry GetEntryById(Guid AuditEntryId)
        {
            using (var context = new AuditsDbContext(FileName))
            {
                // Gives null when no row has this id.
                var LogToReturn = WithRelatedRows(context.Audits).FirstOrDefault(a => a.EntryID == AuditEntryId);
                return LogToReturn?.ToAuditEntry();

            }
        }

        public int LogItemsCount()
        {
            using (var context = new AuditsDbContext(FileName))
            {
                // Counts in SQL without loading any rows.
                return context.Audits.Count();
            }
        }

        /// <summary>
        /// EntryID comes from the caller rather than from the database. audit_urlId goes through
        /// "as int?", so anything other than a boxed int, for example a boxed long 5, stores a null
        /// UrlID.
        /// </summary>
        public bool SaveAuditEntry(AuditEntry ae, short audit_sourceId, int? audit_userid, byte audit_serverId, object audit_urlId, int audit_eventCodeId)
        {
            using (var context = new AuditsDbContext(FileName))
            {
                context.Audits.Add(new Audit
                {
                    ApplicationID = ae.ApplicationID,
                    ApplicationName = ae.ApplicationName,
                    AuditType = ae.AuditType,
                    EntryID = ae.EntryID,
                    EventCodeID = audit_eventCodeId,
                    EventDate = ae.EventDate,
                    ItemId = ae.ItemId,
                    ItemName = ae.ItemName,
                    Message = ae.Message,
                    SourceID = audit_sourceId,
                    ServerID = audit_serverId,
                    UrlID = audit_urlId as int?,
                    UserID = audit_userid
                });

                var result = context.SaveChanges();
                // SaveChanges returns the number of rows written, so true means the audit row was
                // inserted.
                return result > 0;
            }
        }

        public void ClearLog(DateTime date)
        {
        }

        /// <summary>
        /// Returns the id of an exact URL match; otherwise it inserts the URL and returns the key
        /// SQLite generated, which EF Core writes back into the entity during SaveChanges.
        /// </summary>
        public int GetUrlIdByName(string url)
        {
            using (var context = new AuditsDbContext(FileName))
            {
                var AuditUrlEntity = context.Audits_Urls.FirstOrDefault(a => a.Url == url);
                if (AuditUrlEntity != null) return AuditUrlEntity.UrlId;
                var AuditUrlEntityToAdd = new AuditUrl { Url = url };
                context.Audits_Urls.Add(AuditUrlEntityToAdd);
                context.SaveChanges();
                return AuditUrlEntityToAdd.UrlId;
            }
        }

        /// <summary>
        /// Follows the same find-or-insert pattern as GetUrlIdByName, with a byte key.
        /// </summary>
        public byte GetServerIdByName(string serverName)
        {
            using (var context = new AuditsDbContext(FileName))
            {
                var ServerEntity = context.Audits_Servers.FirstOrDefault(s => s.ServerName == serverName);
                if (ServerEntity != null) return ServerEntity.ServerId;
                var ServerEntityToAdd = new AuditServer { ServerName = serverName };
                context.Audits_Servers.Add(ServerEntityToAdd);
                context.SaveChanges();
                return ServerEntityToAdd.ServerId;
            }
        }
        public string GetServerNameById(byte serverId)
        {
            using (var context = new AuditsDbContext(FileName))
            {
                var ServerEntity = context.Audits_Servers.FirstOrDefault(s => s.ServerId == serverId);
                // An unknown id yields an empty string rather than null.
                return ServerEntity == null? "": ServerEntity.ServerName;
            }
        }

        public short GetSourceIdByName(IAuditable source)
        {
            using (var context = new AuditsDbContext(FileName))
            {
                // Sources are matched on AuditSourceName alone; ItemIdName and ItemNameDescription
                // are written only when the row is first inserted and are never updated later.
                var SourceEntity = context.Audits_Sources.FirstOrDefault(s => s.Name == source.AuditSourceName);
                if (SourceEntity != null) return SourceEntity.SourceId;
                var SourceEntityToAdd = new AuditSource
                {
                    Name = source.AuditSourceName,
                    ItemIdName = source.ItemID_Name,
                    ItemNameDescription = source.ItemName_Description
                };
                context.Audits_Sources.Add(SourceEntityToAdd);
                context.SaveChanges();
                return SourceEntityToAdd.SourceId;
            }
        }

        public int? GetUserIdByName(string userName)
        {
            using (var context = new AuditsDbContext(FileName))
            {
                // Same find-or-insert pattern keyed on the exact user name.
                var UserEntity = context.Audits_Users.FirstOrDefault(s => s.UserName == userName);
                if (UserEntity != null) return UserEntity.UserId;
                var UserEntityToAdd = new AuditUser { UserName = userName };
                context.Audits_Users.Add(UserEntityToAdd);
                context.SaveChanges();
                return UserEntityToAdd.UserId;
            }
        }

        public int GetSourceEventCode(string name, short sourceId)
        {
            using (var context = new AuditsDbContext(FileName))
            {
                // An event code is looked up by the pair of name and source, so the same name
                // under two sources gives two rows with different ids.
                var SourceEventCodeEntity = context.Audits_Sources_EventCodes.FirstOrDefault(s => s.Name == name && s.SourceId == sourceId);
                if (SourceEventCodeEntity != null) return SourceEventCodeEntity.AuditSourceCodeId;
                var SourceEventCodeEntityToAdd = new AuditSourceEventCode
                {
                    Name = name,
                    SourceId = sourceId
                };
                context.Audits_Sources_EventCodes.Add(SourceEventCodeEntityToAdd);
                context.SaveChanges();
                return SourceEventCodeEntityToAdd.AuditSourceCodeId;
            }
        }
    }
}
