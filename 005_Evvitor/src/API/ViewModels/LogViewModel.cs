/*
 * Carries one audit log entry: a string entry id, date, message and item name, numeric ids for
 * user, source, server, audit type, application and source code, and optional item and URL ids.
 */
using System;

namespace Evvitor.API.ViewModels
{
  public class LogViewModel
    {
        public LogViewModel()
        {

        }

        /// <summary>
        /// Parameter order differs from the order of the properties: AuditEntryId, LogDate,
        /// Message, ItemName, UserId, SourceId, ServerId, AuditTypeId, ApplicationId, ItemId,
        /// AuditSourceCodeId, UrlId. Positional calls must follow it exactly, because many adjacent
        /// int parameters mean a swapped pair still compiles.
        /// </summary>
        public LogViewModel(string _AuditEntryId, DateTime _LogDate, string _Message, string _ItemName, int _UserId, int _SourceId, int _ServerId, int _AuditTypeId, int _ApplicationId, int? _ItemId, int _AuditSourceCodeId, int? _UrlId)
        {
            this.AuditEntryId = _AuditEntryId;
            this.LogDate = _LogDate;
            this.Message = _Message;
            this.ItemName = _ItemName;
            this.UserId = _UserId;
            this.SourceId = _SourceId;
            this.ServerId = _ServerId;
            this.AuditTypeId = _AuditTypeId;
            this.ApplicationId = _ApplicationId;
            this.ItemId = _ItemId;
            this.AuditSourceCodeId = _AuditSourceCodeId;
            this.UrlId = _UrlId;
        }

        public string AuditEntryId { get; set; }
        public int SourceId { get; set; }
        public int UserId { get; set; }
        public DateTime LogDate { get; set; }
        public int AuditSourceCodeId { get; set; }
        public int ServerId { get; set; }
        public int AuditTypeId { get; set; }
        public int ApplicationId { get; set; }
        public string Message { get; set; }
        public int? ItemId { get; set; }
        public string ItemName { get; set; }
        public int? UrlId { get; set; }
    }
}
