/*
 * Runs a background queue that prepares, sends, retries, postpones and abandons e-mail and SMS
 * messages, and manages the e-mail templates stored in cms.Services_EMails. SendMessage only
 * queues a message; on each tick the worker fills template placeholders through EMailGenerator,
 * asks the provider registered for the message type for a queue container, and sends it. Status
 * and history go to the database through MessagesDAL. At a set interval the worker also claims
 * pending message ids from the database and loads those messages into the same queue. The
 * dispatcher thread separately refreshes the Sending status, and templates are cached in memory
 * and edited under ACL checks with audit entries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Net.Mime;
using System.Threading;
using System.Xml.Linq;
using Obrovio.Common.DAL;
using Obrovio.Common.Security;
using Obrovio.Common.Security.ACLs;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Settings;
using Encoding = System.Text.Encoding;

namespace Obrovio.Common.Mail
{
    /// <summary>
    /// A single shared instance through the Singleton base holds the queues, flags and caches used
    /// by the worker thread, the dispatcher thread and callers. Constructing it registers with the
    /// dispatcher and starts the worker, so background processing begins as soon as the instance
    /// exists.
    /// </summary>
    public class EMailsManager : Singleton<EMailsManager>, IAuditable, IDispatcherClient
    {
        /// <summary>
        /// Every field is set before the dispatcher registration and the worker start. Both of
        /// those call back into methods that read the queues, settings and flags, and that can
        /// happen as soon as either is started.
        /// </summary>
        public EMailsManager()
        {
            messagesDAL = new MessagesDAL();
            eMailsDAL = new EMailsDAL();
            snippets = new EMailsSnippets();
            attachmentProvider = new AttachmentProvider();
            // Holds the time of the last send attempt for each message type.
            // CanTryToSendMessageByThisProvider reads it and TrySendMessage writes it.
            lastMsgSentByProviders = new Dictionary<MessageType, DateTime>();
            errorsCounter = 0;
            settings = new MessagesQueueSettings();
            emails = new List<EMail>();
            // The list starts as empty, so the first LoadEMails call loads templates at once
            // instead of waiting for the cache time.
            isEmptyList = true;
            // Makes the first worker tick reload templates from the database.
            reloadEMails = true;
            isRunningStatusUpdate = false;
            mails = new ConcurrentQueue<MessageQueueContainer>();
            mailsToPrepare = new ConcurrentQueue<MessageContainer>();
            // The byte values are ignored, so these dictionaries serve as concurrent sets of
            // message ids.
            mailsToSendNow = new ConcurrentDictionary<Guid, byte>();
            mailsToCancel = new ConcurrentDictionary<Guid, byte>();

            // Maps each message type to the provider class that GetMessageProvider creates for it.
            // A class added here needs a public parameterless constructor and must implement
            // IMessageProvider, otherwise GetMessageProvider returns null for that type.
            MessageProviders = new Dictionary<MessageType, Type>();
            MessageProviders.Add(MessageType.Mail, typeof(EMailsProvider));
            MessageProviders.Add(MessageType.SMS, typeof(SmsApiProvider));
            MessageProviders.Add(MessageType.ObrovioSMS, typeof(ObrovioSmsProvider));

            // The dispatcher calls RunTask at the DispatchInterval below, which refreshes the
            // Sending status independently of the worker.
            ApplicationContext.Current.CmsBackgroundThread.RegisterForDispatch(this);

            // Creates the worker with a one-second TimeSpan and QueueWorker as its callback; the
            // name identifies the thread.
            tw = new ThreadWorker(TimeSpan.FromSeconds(1), QueueWorker) { Name = "Obrovio.Common.Mail.EMailsManager" };
            tw.Start(false);
        }

        #region Inner classes

        /// <summary>
        /// Wraps a message submitted through SendMessage together with the user name and server
        /// name captured at that moment. DateEnqueue holds the local time when the wrapper was
        /// created. PrepareMails uses only Message.
        /// </summary>
        public class MessageContainer
        {
            public DateTime DateEnqueue { get; private set; }
            public Message Message { get; private set; }
            public string User { get; set; }
            public string ServerName { get; set; }
            public MessageContainer(Message msg, string user, string serverName)
            {
                DateEnqueue = DateTime.Now;
                Message = msg;
                User = user;
                ServerName = serverName;
            }
        }

        /// <summary>
        /// Fills placeholders written as [TypeName.MemberName] in a template, using reflection over
        /// the public fields and properties of the given objects. It recurses into nested
        /// class-typed members, and for lists and arrays it repeats a block marked by the member's
        /// placeholder. Example: content "Hi [User.Name]" with an object of class User whose Name
        /// is "Ann" gives "Hi Ann".
        /// </summary>
        public class EMailGenerator
        {
            object[] mailObjects = null;
            string content = null;
            bool isHtml = false;
            string proccessedContent = null;
            List<KeyValuePair<string, string>> keys = null;
            /// <summary>
            /// Holds the short type names already visited during one Proccess call. A nested member
            /// whose type name is already here is not recursed into, which stops endless recursion
            /// on objects that refer back to each other. Types are compared by Name only, so two
            /// types with the same short name in different namespaces count as one.
            /// </summary>
            List<string> classes = null;


            public EMailGenerator(object[] objects, string content, bool isHtml)
            {
                mailObjects = objects;
                this.content = content;
                this.isHtml = isHtml;
                proccessedContent = string.Empty;
                keys = Instance.Snippets.GetFields();
                classes = new List<string>();
            }

            internal object[] MailObjects
            {
                get { return mailObjects; }
            }

            internal string Content
            {
                get { return content; }
            }

            internal bool IsHtml
            {
                get { return isHtml; }
            }

            internal string ProccessedContent
            {
                get { return proccessedContent; }
            }

            /// <summary>
            /// Starts from the original content on every call and clears the visited names, so
            /// repeated calls give the same text. Objects are applied in array order, and once an
            /// earlier object has replaced a placeholder, later objects no longer see it.
            /// Placeholders that match no object member are left in the text unchanged.
            /// </summary>
            public string Proccess()
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder(content);
                proccessedContent = string.Empty;
                classes.Clear();

                foreach (var m in mailObjects)
                    ReplaceTextWithValues(sb, m);

                proccessedContent = sb.ToString();
                return proccessedContent;
            }

            /// <summary>
            /// The collection's placeholder marks both the start and the end of a block. The text
            /// between its first and second occurrence is copied once per item, each copy is filled
            /// from that item, and the whole span including both markers is replaced by the copies.
            /// Trace: "x[Order.Lines]ab[Order.Lines]y" gives spos 1 and epos 16, the block is "ab"
            /// (length 16-1-13), and 28 characters are removed starting at 1, leaving "x" + copies
            /// + "y". Only the first block in the text is expanded per call.
            /// </summary>
            private void ReplaceTextWithValuesInArray(string fieldName, System.Text.StringBuilder sb, object arrayOrList, Type t)
            {
                var sbValue = sb.ToString();
                int spos = sbValue.IndexOf(fieldName);
                if (spos > -1)
                {
                    int epos = sbValue.IndexOf(fieldName, spos + 1);
                    string block = sbValue.Substring(spos + fieldName.Length, epos - spos - fieldName.Length);
                    System.Text.StringBuilder dynamicSB = new System.Text.StringBuilder();

                    // Items are visited through object[] for arrays or IEnumerable<object> for
                    // generic types. When the value is neither, dynamicSB stays empty and the
                    // block is removed with nothing in its place.
                    if (arrayOrList.GetType().IsArray)
                    {
                        object[] tempArray = arrayOrList as object[];
                        foreach (var tmp in tempArray)
                        {
                            dynamicSB.Append(block);
                            // Each item fills its own copy of the block in dynamicSB, so
                            // placeholders of one item cannot reach another item's copy or the
                            // rest of the template.
                            ReplaceTextWithValues(dynamicSB, tmp);
                        }
                    }
                    else if (arrayOrList.GetType().IsGenericType)
                    {
                        var list = arrayOrList as System.Collections.Generic.IEnumerable<object>;
                        foreach (var l in list)
                        {
                            dynamicSB.Append(block);
                            ReplaceTextWithValues(dynamicSB, l);
                        }
                    }
                    sb.Remove(spos, epos - spos + fieldName.Length);
                    sb.Insert(spos, dynamicSB.ToString());
                }
            }

            /// <summary>
            /// Builds the placeholder for one member and reads its value, then picks handling by
            /// the member's declared type. Generic reference types and arrays expand blocks, value
            /// types become text, and other non-System classes not yet visited are recursed into.
            /// The last step replaces every remaining occurrence of the placeholder with the
            /// value's text. Strings belong to a System type and match no branch, so they reach
            /// that last step unchanged.
            /// </summary>
            private void ReplaceTextWithValues(System.Text.StringBuilder sb, object o, System.Reflection.MemberInfo mi)
            {
                string fieldName;
                object val;
                System.Reflection.FieldInfo fi;
                System.Reflection.PropertyInfo pi;
                Type t = null;

                fi = mi as System.Reflection.FieldInfo;
                pi = mi as System.Reflection.PropertyInfo;
                // The default applies to indexers, which are never read, and to getters that
                // throw, so their placeholders become empty text.
                val = string.Empty;

                // Uses the runtime type of the object, so an instance of a derived class matches
                // [Derived.Member] and not [Base.Member].
                fieldName = "[" + o.GetType().Name + "." + mi.Name + "]";
                if (fi != null)
                {
                    t = fi.FieldType;
                    val = fi.GetValue(o);
                }
                if (pi != null)
                {
                    t = pi.PropertyType;
                    if (pi.GetIndexParameters().Length == 0)
                    {
                        try
                        {
                            val = pi.GetValue(o, null);
                        }
                        catch (Exception e)
                        {
                            Debugger.Debug(e);
                            val = string.Empty;
                        }
                    }
                }

                // Nullable<T> is a value type, so a nullable int skips this list branch and takes
                // the value-type branch below.
                if (t.IsGenericType && !t.IsValueType)
                {
                    ReplaceTextWithValuesInArray(fieldName, sb, val, t.GetGenericArguments()[0]);
                }
                else if (t.IsValueType && val != null)
                {
                    // Decimals always get four decimal places in the current culture, for example
                    // 12.5m becomes "12.5000" (or "12,5000" where a comma is the separator).
                    if (val is decimal)
                        val = ((decimal)val).ToString("0.0000");
                    else
                        val = val.ToString();
                }
                else if (t.IsArray)
                {
                    ReplaceTextWithValuesInArray(fieldName, sb, val, t.GetElementType());
                }
                else if (t.IsClass && !t.FullName.StartsWith("System") && !classes.Contains(t.Name))
                {
                    sb.Replace(fieldName, string.Empty);
                    if (val != null)
                        ReplaceTextWithValues(sb, val);
                }

                // A null value leaves the placeholder in the text.
                if (val != null)
                {
                    if (IsHtml)
                    {
                        // Only attributes declared directly on the member count (inherit is
                        // false). When the attribute is absent, or present with Value true, the
                        // value is HTML-formatted.
                        var encodeHtmlAttribute = mi.GetCustomAttributes(typeof(EncodeHtmlAttribute), false).OfType<EncodeHtmlAttribute>().FirstOrDefault();
                        if (encodeHtmlAttribute == null || encodeHtmlAttribute.Value)
                        {
                            sb.Replace(fieldName, Utils.FormatPlainTextAsHtml(val.ToString()));
                        }
                        else
                        {
                            sb.Replace(fieldName, val.ToString());
                        }
                    }
                    else
                        sb.Replace(fieldName, val.ToString());
                }
            }

            /// <summary>
            /// Records the object's type name as visited, then handles public fields first and
            /// public properties second. A null object adds nothing and changes nothing.
            /// </summary>
            private void ReplaceTextWithValues(System.Text.StringBuilder sb, object o)
            {
                if (o != null)
                {
                    classes.Add(o.GetType().Name);
                    var fields = o.GetType().GetFields();
                    foreach (var f in fields)
                        ReplaceTextWithValues(sb, o, f);

                    var properites = o.GetType().GetProperties();
                    foreach (var p in properites)
                        ReplaceTextWithValues(sb, o, p);
                }
            }
        }

        /// <summary>
        /// Holds the SQL for the template table. All reads filter on SEM_IsDeleted = 0, so
        /// soft-deleted templates are invisible until restored.
        /// </summary>
        internal class EMailsDAL : UniformDatabaseAccess<EMailsDAL>
        {
            internal DataTable GetServicesEMailTable()
            {
                // Returns every template that is not deleted; LoadEMailTemplatesNow builds the
                // in-memory cache from this.
                return GetDataTable(@"SELECT SEM_EMailId,SEM_Name,SEM_Description,SEM_Subject,SEM_EMail FROM cms.Services_EMails WHERE SEM_IsDeleted = 0", false);
            }
            /// <summary>
            /// Returns an empty table when the id does not exist or is soft-deleted.
            /// </summary>
            internal DataTable GetServicesEMail(int eMailId)
            {
                return GetDataTable(@"SELECT SEM_EMailId,SEM_Name,SEM_Description,SEM_Subject,SEM_EMail FROM cms.Services_EMails WHERE SEM_EMailId = @EMailId AND SEM_IsDeleted = 0", false, new Microsoft.Data.SqlClient.SqlParameter("@EMailId", eMailId));
            }
            internal DataTable GetServicesEMail(string eMailName)
            {
                return GetDataTable(@"SELECT SEM_EMailId,SEM_Name,SEM_Description,SEM_Subject,SEM_EMail FROM cms.Services_EMails WHERE SEM_Name = @EMailName AND SEM_IsDeleted = 0", false, new Microsoft.Data.SqlClient.SqlParameter("@EMailName", eMailName));
            }
            /// <summary>
            /// Updates by id only and does not check SEM_IsDeleted, so a soft-deleted row is
            /// updated as well.
            /// </summary>
            internal void SaveServicesEMail(int eMailId, string name, string description, string subject, string mail)
            {
                ExecuteCommand<int>(@"UPDATE cms.Services_EMails SET SEM_Name = @Name,SEM_Description = @Description,SEM_Subject = @Subject,SEM_EMail = @Mail WHERE SEM_EMailId = @EMailId",
                    delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                    {
                        return cmd.ExecuteNonQuery();
                    },
                    new Microsoft.Data.SqlClient.SqlParameter("@Name", name),
                    new Microsoft.Data.SqlClient.SqlParameter("@Description", description),
                    new Microsoft.Data.SqlClient.SqlParameter("@Subject", subject),
                    new Microsoft.Data.SqlClient.SqlParameter("@Mail", mail),
                    new Microsoft.Data.SqlClient.SqlParameter("@EMailId", eMailId)
                    );
            }
            /// <summary>
            /// OUTPUT INSERTED returns the new SEM_EMailId as the scalar result, and the unboxing
            /// cast requires that column to be an int.
            /// </summary>
            internal int NewServicesEMail(string name, string description, string subject, string mail)
            {
                object o = ExecuteCommand<object>(@"INSERT INTO cms.Services_EMails (SEM_Name,SEM_Description,SEM_Subject,SEM_EMail) OUTPUT INSERTED.SEM_EMailId VALUES (@Name,@Description,@Subject,@Mail)",
                    delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                    {
                        return cmd.ExecuteScalar();
                    },
                    new Microsoft.Data.SqlClient.SqlParameter("@Name", name),
                    new Microsoft.Data.SqlClient.SqlParameter("@Description", description),
                    new Microsoft.Data.SqlClient.SqlParameter("@Subject", subject),
                    new Microsoft.Data.SqlClient.SqlParameter("@Mail", mail)
                    );
                return (int)o;
            }

            /// <summary>
            /// With permanent set, the row is deleted. Otherwise it is marked deleted, with the
            /// current server time, user id, login and client IP. The optional transaction is
            /// passed on to ExecuteCommand in both cases.
            /// </summary>
            internal void DeleteServiceEMail(int eMailId, int userId, string login, int clientIp, bool permanent, SqlTransactionContainer transaction = null)
            {
                if (permanent)
                {
                    ExecuteCommand<int>(@"DELETE FROM cms.Services_EMails WHERE SEM_EMailId = @EMailId", transaction,
                        delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                        {
                            return cmd.ExecuteNonQuery();
                        },
                        new Microsoft.Data.SqlClient.SqlParameter("@EMailId", eMailId)
                        );
                }
                else
                {
                    ExecuteCommand<int>(@"UPDATE cms.Services_EMails SET [SEM_IsDeleted] = 1, [SEM_DateDeleted] = getdate(), [SEM_DeletedUserId] = @DeletedUserId, [SEM_DeletedLogin] = @DeletedLogin, [SEM_DeletedClientIp] = @DeletedClientIp WHERE SEM_EMailId = @EMailId", transaction,
                        delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                        {
                            return cmd.ExecuteNonQuery();
                        },
                        new Microsoft.Data.SqlClient.SqlParameter("@EMailId", eMailId),
                        new Microsoft.Data.SqlClient.SqlParameter("@DeletedUserId", userId),
                        new Microsoft.Data.SqlClient.SqlParameter("@DeletedLogin", login),
                        new Microsoft.Data.SqlClient.SqlParameter("@DeletedClientIp", clientIp)
                        );
                }
            }

            /// <summary>
            /// Clears the deleted flag and every deletion detail, so the row shows up again in the
            /// filtered reads above.
            /// </summary>
            internal void RestoreServiceEMail(int eMailId)
            {
                ExecuteCommand<int>(@"UPDATE cms.Services_EMails SET [SEM_IsDeleted] = 0, [SEM_DateDeleted] = NULL, [SEM_DeletedUserId] = NULL, [SEM_DeletedLogin] = NULL, [SEM_DeletedClientIp] = NULL WHERE SEM_EMailId = @EMailId",
                    delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                    {
                        return cmd.ExecuteNonQuery();
                    },
                    new Microsoft.Data.SqlClient.SqlParameter("@EMailId", eMailId)
                    );
            }
        }

        /// <summary>
        /// Data access for messages, their recipients, attachments and history. Writes go through
        /// stored procedures or direct SQL; reads map rows and XML columns back to message objects.
        /// </summary>
        private class MessagesDAL : UniformDatabaseAccess<MessagesDAL>
        {
            /// <summary>
            /// These names serve as DataRow column names and also as attribute names inside the
            /// history, recipient and dequeue XML, so each one must match the database objects
            /// exactly.
            /// </summary>
            public const string MSG_MessageId = "MSG_MessageId";
            public const string MAT_AttachmentId = "MAT_AttachmentId";
            public const string MAT_Name = "MAT_Name";
            public const string MAT_FileName = "MAT_FileName";
            public const string MAT_Content = "MAT_Content";
            public const string MAT_Type = "MAT_Type";
            public const string MAT_BodyReplacementTag = "MAT_BodyReplacementTag";
            public const string MAT_IsInternalContent = "MAT_IsInternalContent";
            public const string MSG_MessageType = "MSG_MessageType";
            public const string MSG_TemplateId = "MSG_TemplateId";
            public const string APP_ApplicationId = "APP_ApplicationId";
            public const string Messages_History = "Messages_History";
            public const string Messages_Recipients = "Messages_Recipients";
            public const string MSH_DateTime = "MSH_DateTime";
            public const string MSH_HistoryId = "MSH_HistoryId";
            public const string MSH_StatusMessage = "MSH_StatusMessage";
            public const string MSH_ServerName = "MSH_ServerName";
            public const string MSH_StatusId = "MSH_StatusId";
            public const string RCP_Name = "RCP_Name";
            public const string RCP_Address = "RCP_Address";
            public const string RCP_RecipientId = "RCP_RecipientId";

            public const string MSG_DateGenerated = "MSG_DateGenerated";
            public const string MSG_MailFromName = "MSG_MailFromName";
            public const string MSG_MailFromAddress = "MSG_MailFromAddress";
            public const string MSG_ReplyToName = "MSG_ReplyToName";
            public const string MSG_ReplyToAddress = "MSG_ReplyToAddress";
            public const string MSG_Subject = "MSG_Subject";
            public const string MSG_MailBody = "MSG_MailBody";
            public const string MSG_Html = "MSG_Html";
            public const string MSG_ClientIP = "MSG_ClientIP";
            public const string MSG_Url = "MSG_Url";
            public const string MSG_IsSent = "MSG_IsSent";
            public const string MSG_IsAbandoned = "MSG_IsAbandoned";
            public const string MSG_UserName = "MSG_UserName";
            public const string MSG_Password = "MSG_Password";
            public const string MSG_SmtpServer = "MSG_SmtpServer";
            public const string MSG_SmtpPort = "MSG_SmtpPort";
            public const string MSG_Ssl = "MSG_Ssl";
            public const string MSG_IsPasswordHashed = "MSG_IsPasswordHashed";
            public const string MSG_SendAtDate = "MSG_SendAtDate";
            public const string MSG_ResumptionDate = "MSG_ResumptionDate";
            public const string MSH_LastTryInSendCycle = "MSH_LastTryInSendCycle";

            /// <summary>
            /// Writes a whole message through cms.Messages_Save. Null optional arguments become
            /// DBNull and attachments go as a table-valued parameter of type
            /// cms.Message_Attachment. Recipients go as XML, and the machine name, application id
            /// and current time are added. The return value is the history id the procedure sets,
            /// or null when it leaves that output NULL.
            /// </summary>
            internal Guid? SaveMessage(Guid messageId, byte messageType, int? templateId, DateTime dateGenerated,
                string mailFromName, string mailFromAddress, string replyToName, string replyToAddress,
                string subject, string mailBody, bool html, string clientIp, string url,
                bool isSent, bool isAbandoned, string userName, string password, string smtpServer, short? smtpPort, bool? ssl,
                List<MessageAddress> recipients, DataTable attachments, byte? statusId, string statusMessage,
                bool? isPasswordHashed, DateTime? sendAtDate, DateTime? resumptionDate)
            {
                // Output parameter through which the procedure reports the id of the history row
                // it wrote, if any.
                Microsoft.Data.SqlClient.SqlParameter spHistoryId = new Microsoft.Data.SqlClient.SqlParameter("@HistoryId", SqlDbType.UniqueIdentifier)
                {
                    Direction = ParameterDirection.Output
                };

                ExecuteStoredProcedure<int>("cms.Messages_Save",
                                            delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                                            {
                                                return cmd.ExecuteNonQuery();
                                            },

                                            new Microsoft.Data.SqlClient.SqlParameter("@MessageId", messageId),
                                            new Microsoft.Data.SqlClient.SqlParameter("@MessageType", messageType),
                                            new Microsoft.Data.SqlClient.SqlParameter("@TemplateId", (object)templateId ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@DateGenerated", dateGenerated),
                                            new Microsoft.Data.SqlClient.SqlParameter("@MailFromName", (object)mailFromName ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@MailFromAddress", (object)mailFromAddress ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@ReplyToName", (object)replyToName ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@ReplyToAddress", (object)replyToAddress ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@Subject", subject),
                                            new Microsoft.Data.SqlClient.SqlParameter("@MailBody", mailBody),
                                            new Microsoft.Data.SqlClient.SqlParameter("@Html", html),
                                            new Microsoft.Data.SqlClient.SqlParameter("@ClientIp", clientIp),
                                            new Microsoft.Data.SqlClient.SqlParameter("@Url", (object)url ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@IsSent", isSent),
                                            new Microsoft.Data.SqlClient.SqlParameter("@IsAbandoned", isAbandoned),
                                            new Microsoft.Data.SqlClient.SqlParameter("@UserName", (object)userName ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@Password", (object)password ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@SmtpServer", (object)smtpServer ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@SmtpPort", (object)smtpPort ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@Ssl", (object)ssl ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@Attachments", SqlDbType.Structured) { Value = attachments, TypeName = "cms.Message_Attachment" },

                                            new Microsoft.Data.SqlClient.SqlParameter("@Recipients", new System.Data.SqlTypes.SqlXml(Recipients_ToXml(recipients).CreateReader())),
                                            new Microsoft.Data.SqlClient.SqlParameter("@StatusId", (object)statusId ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@ServerName", Environment.MachineName),
                                            new Microsoft.Data.SqlClient.SqlParameter("@ApplicationId", ApplicationContext.Current.ApplicationID),
                                            new Microsoft.Data.SqlClient.SqlParameter("@StatusMessage", ((object)statusMessage ?? DBNull.Value)),
                                            new Microsoft.Data.SqlClient.SqlParameter("@DateTime", DateTime.Now),
                                            new Microsoft.Data.SqlClient.SqlParameter("@IsPasswordHashed", (object)isPasswordHashed ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@SendAtDate", (object)sendAtDate ?? DBNull.Value),
                                            new Microsoft.Data.SqlClient.SqlParameter("@ResumptionDate", (object)resumptionDate ?? DBNull.Value),
                                            spHistoryId
                                            );

                // Callers use a non-null id to load that history row and add it to the message.
                return (spHistoryId.Value == DBNull.Value) ? (Guid?)null : ((Guid)spHistoryId.Value);
            }

            /// <summary>
            /// Changes only the sent/abandoned flags and optionally records a status through
            /// cms.Messages_UpdateStatus. It returns the new history id the same way SaveMessage
            /// does.
            /// </summary>
            internal Guid? UpdateMessageStatus(Guid messageId, bool isSent, bool isAbandoned, byte? statusId, string statusMessage)
            {
                Microsoft.Data.SqlClient.SqlParameter spHistoryId = new Microsoft.Data.SqlClient.SqlParameter("@HistoryId", SqlDbType.UniqueIdentifier)
                {
                    Direction = ParameterDirection.Output
                };

                ExecuteStoredProcedure<int>("cms.Messages_UpdateStatus",
                                            delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                                            {
                                                return cmd.ExecuteNonQuery();
                                            },
                                                new Microsoft.Data.SqlClient.SqlParameter("@MessageId", messageId),
                                                new Microsoft.Data.SqlClient.SqlParameter("@IsSent", isSent),
                                                new Microsoft.Data.SqlClient.SqlParameter("@IsAbandoned", isAbandoned),
                                                new Microsoft.Data.SqlClient.SqlParameter("@StatusId", (object)statusId ?? DBNull.Value),
                                                new Microsoft.Data.SqlClient.SqlParameter("@ServerName", Environment.MachineName),
                                                new Microsoft.Data.SqlClient.SqlParameter("@ApplicationId", ApplicationContext.Current.ApplicationID),
                                                new Microsoft.Data.SqlClient.SqlParameter("@StatusMessage", ((object)statusMessage ?? DBNull.Value)),
                                                new Microsoft.Data.SqlClient.SqlParameter("@DateTime", DateTime.Now),
                                                spHistoryId
                                            );

                return (spHistoryId.Value == DBNull.Value) ? (Guid?)null : ((Guid)spHistoryId.Value);
            }

            internal void DeleteMessage(Guid messageId)
            {
                ExecuteStoredProcedure<int>("cms.Messages_Delete",
                                            delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                                            {
                                                return cmd.ExecuteNonQuery();
                                            },
                                            new Microsoft.Data.SqlClient.SqlParameter("@MessageId", messageId)
                                            );
            }

            internal void DeleteMessageAttachment(Guid attachmentId)
            {
                ExecuteCommand<int>("DELETE FROM cms.Messages_Attachments WHERE MAT_AttachmentId = @AttachmentId",
                                            delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                                            {
                                                return cmd.ExecuteNonQuery();
                                            },
                                            new Microsoft.Data.SqlClient.SqlParameter("@AttachmentId", attachmentId)
                                            );
            }

            /// <summary>
            /// Produces &lt;Recipients&gt;&lt;Recipient&gt; elements, each holding the element
            /// named by XmlId with AddressId, plus Name and Address. Example: one recipient gives a
            /// Recipients element with a single Recipient child of three elements.
            /// </summary>
            private XElement Recipients_ToXml(IEnumerable<MessageAddress> items)
            {
                return new XElement("Recipients",
                                                from p in items
                                                select new XElement("Recipient",
                                                             new XElement(XmlId, p.AddressId),
                                                             new XElement("Name", p.Name),
                                                             new XElement("Address", p.Address)
                                                        )
                                         );
            }

            /// <summary>
            /// The caller supplies the history id, so the record kept in memory and the inserted
            /// row share the same id.
            /// </summary>
            internal void AddMessageHistory(Guid historyId, Guid messageId, byte statusId, string statusMessage, DateTime dateTime, bool lastSendInCycle,
                int applicationId, string serverName)
            {

                string sql = @"INSERT INTO cms.Messages_History 
                                    (MSH_HistoryId,MSG_MessageId,MSH_StatusId,MSH_ServerName,APP_ApplicationId,MSH_StatusMessage,MSH_DateTime, MSH_LastTryInSendCycle) 
                                    VALUES (@HistoryId,@MessageId,@StatusId,@ServerName,@ApplicationId,@Message,@DateTime,@LastTryInSendCycle)";

                ExecuteCommand<int>(sql,
                                            delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                                            {
                                                return cmd.ExecuteNonQuery();
                                            },
                                                new Microsoft.Data.SqlClient.SqlParameter("@HistoryId", historyId),
                                                new Microsoft.Data.SqlClient.SqlParameter("@MessageId", messageId),
                                                new Microsoft.Data.SqlClient.SqlParameter("@StatusId", statusId),
                                                new Microsoft.Data.SqlClient.SqlParameter("@ServerName", serverName),
                                                new Microsoft.Data.SqlClient.SqlParameter("@ApplicationId", applicationId),
                                                new Microsoft.Data.SqlClient.SqlParameter("@Message", ((object)statusMessage ?? DBNull.Value)),
                                                new Microsoft.Data.SqlClient.SqlParameter("@DateTime", dateTime),
                                                new Microsoft.Data.SqlClient.SqlParameter("@LastTryInSendCycle", lastSendInCycle)
                                            );
            }

            /// <summary>
            /// Reads the Number column of the first row the function returns; when it returns no
            /// rows the result is 0.
            /// </summary>
            internal int GetNumberOfMessagesToSend()
            {
                return (from DataRow dr in GetDataTable(@"SELECT * FROM cms.Messages_GetNumberOfMessagesToSend()", false)
                               .AsEnumerable() select Convert.ToInt32(dr["Number"])).FirstOrDefault();
            }

            /// <summary>
            /// One procedure call marks every message that has not been sent as abandoned, with the
            /// given status, message and time.
            /// </summary>
            internal void AbandonNotSent(byte statusId, string statusMessage, DateTime dateTime)
            {
                ExecuteStoredProcedure<int>("cms.Messages_AbandonNotSent",
                                            delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                                            {
                                                return cmd.ExecuteNonQuery();
                                            },
                                                new Microsoft.Data.SqlClient.SqlParameter("@StatusId", statusId),
                                                new Microsoft.Data.SqlClient.SqlParameter("@ServerName", Environment.MachineName),
                                                new Microsoft.Data.SqlClient.SqlParameter("@ApplicationId", ApplicationContext.Current.ApplicationID),
                                                new Microsoft.Data.SqlClient.SqlParameter("@StatusMessage", statusMessage),
                                                new Microsoft.Data.SqlClient.SqlParameter("@DateTime", dateTime)
                    );
            }


            /// <summary>
            /// Records one status for many messages in a single call by passing their ids as XML.
            /// </summary>
            internal void UpdateStatuses(IEnumerable<Guid> messageIds, byte statusId, string statusMessage, DateTime dateTime, byte applicationId, string serverName)
            {
                ExecuteStoredProcedure<int>("cms.Messages_UpdateStatuses",
                                            delegate (Microsoft.Data.SqlClient.SqlCommand cmd)
                                            {
                                                return cmd.ExecuteNonQuery();
                                            },
                                                new Microsoft.Data.SqlClient.SqlParameter("@MessageIds", new System.Data.SqlTypes.SqlXml(MessageIds_ToXml(messageIds).CreateReader())),
                                                new Microsoft.Data.SqlClient.SqlParameter("@StatusId", statusId),
                                                new Microsoft.Data.SqlClient.SqlParameter("@ServerName", serverName),
                                                new Microsoft.Data.SqlClient.SqlParameter("@ApplicationId", applicationId),
                                                new Microsoft.Data.SqlClient.SqlParameter("@StatusMessage", statusMessage),
                                                new Microsoft.Data.SqlClient.SqlParameter("@DateTime", dateTime)
                    );
            }

            /// <summary>
            /// The procedure returns claimed ids as XML in an output parameter, and its scalar
            /// result is ignored. NULL, empty or whitespace output gives an empty list. Otherwise
            /// each child element must carry an MSG_MessageId attribute holding a Guid. The age
            /// limits are passed in seconds.
            /// </summary>
            internal List<Guid> DequeueMessages(byte messageType, int anotherServerOrAppIfOlderThanSeconds, int timeToTrySendingAgainInSeconds)
            {
                Microsoft.Data.SqlClient.SqlParameter spMessageIds = new Microsoft.Data.SqlClient.SqlParameter("@MessageIds", SqlDbType.Xml)
                {
                    Direction = ParameterDirection.Output
                };

                ExecuteStoredProcedure<object>("cms.Messages_Dequeue",
                                            delegate(Microsoft.Data.SqlClient.SqlCommand cmd)
                                            {
                                                return cmd.ExecuteScalar();
                                            },
                                                new Microsoft.Data.SqlClient.SqlParameter("@MessageType", messageType),
                                                new Microsoft.Data.SqlClient.SqlParameter("@ServerName", Environment.MachineName),
                                                new Microsoft.Data.SqlClient.SqlParameter("@ApplicationId", ApplicationContext.Current.ApplicationID),
                                                new Microsoft.Data.SqlClient.SqlParameter("@AnotherServerOrAppIfOlderThanSeconds", anotherServerOrAppIfOlderThanSeconds),
                                                new Microsoft.Data.SqlClient.SqlParameter("@TimeToTrySendingAgainInSeconds", timeToTrySendingAgainInSeconds),
                                                spMessageIds
                                            );

                if (spMessageIds.Value == DBNull.Value || string.IsNullOrWhiteSpace(Convert.ToString(spMessageIds.Value)))
                {
                    return new List<Guid>();
                }
                else
                {
                    var xml = XElement.Parse(Convert.ToString(spMessageIds.Value));
                    return xml.Elements().Select(e => Guid.Parse(e.Attribute(MSG_MessageId).Value)).ToList();
                }
            }

            /// <summary>
            /// Paging query through [cms].[Messages_GetAll]. An empty sort column or filter, and a
            /// null order, are sent as DBNull, and the order is sent as the enum name. The total
            /// row count comes from the procedure's return value.
            /// </summary>
            internal DataTable GetAllMessages(int pageIndex, int pageSize, string sortColumn, SortOrder? order, string whereExp, out int totalRecords)
            {
                totalRecords = 0;

                Microsoft.Data.SqlClient.SqlParameter spTotalRecords = new Microsoft.Data.SqlClient.SqlParameter();
                spTotalRecords.Direction = ParameterDirection.ReturnValue;

                string cmdText = "[cms].[Messages_GetAll]";
                bool isStoredProcedure = true;

                DataTable dt = GetDataTable(cmdText,
                                            isStoredProcedure,
                                                new Microsoft.Data.SqlClient.SqlParameter(PageIndex, pageIndex),
                                                new Microsoft.Data.SqlClient.SqlParameter(PageSize, pageSize),
                                                new Microsoft.Data.SqlClient.SqlParameter("@SortColumn", !string.IsNullOrEmpty(sortColumn) ? sortColumn : (object)DBNull.Value),
                                                new Microsoft.Data.SqlClient.SqlParameter("@SortDir", order == null ? DBNull.Value : (object)(order.ToString())),
                                                new Microsoft.Data.SqlClient.SqlParameter("@WhereExp", !string.IsNullOrEmpty(whereExp) ? whereExp : (object)DBNull.Value),
                                                spTotalRecords
                                            );

                totalRecords = Convert.ToInt32(spTotalRecords.Value);

                return dt;
            }

            /// <summary>
            /// Maps each row to SmsMessage, ObrovioSmsMessage or Mail by MSG_MessageType. A row of
            /// any other type maps to null and is filtered out. History and recipients are parsed
            /// from XML columns of the same row.
            /// </summary>
            internal List<Message> GetMessages(IEnumerable<Guid> messageIds)
            {
                return GetDataTable(@"SELECT * FROM cms.Messages_GetByIds(@MessageIds)", false,
                        new Microsoft.Data.SqlClient.SqlParameter("@MessageIds", new System.Data.SqlTypes.SqlXml(MessageIds_ToXml(messageIds).CreateReader()))
                    ).AsEnumerable().Select<DataRow, Message>(dr =>
                                {
                                    int? templateId = null;
                                    if (!dr.IsNull(MSG_TemplateId))
                                        templateId = Convert.ToInt32(dr[MSG_TemplateId]);
                                    // A stored template id of 0 is treated as no template, the
                                    // same as NULL.
                                    templateId = templateId == 0 ? null : templateId;

                                    List<MessageHistory> mh = GetMessageHistory(dr);
                                    List<MessageAddress> ma = GetMessageRecipients(dr);

                                    // For SMS, MSG_MailFromName holds the sender. Only this branch
                                    // restores IsPasswordHashed, which matches SaveMessage passing
                                    // that flag only for SmsMessage.
                                    if (Convert.ToByte(dr[MSG_MessageType]) == (byte)MessageType.SMS)
                                    {
                                        var sms  = new SmsMessage(templateId, string.Empty, string.Empty)
                                        {
                                            MailId = (Guid)dr[MSG_MessageId],
                                            DateGenerated = Convert.ToDateTime(dr[MSG_DateGenerated])
                                        };

                                        if (!dr.IsNull(MSG_Subject)) sms.Subject = Convert.ToString(dr[MSG_Subject]);
                                        if (!dr.IsNull(MSG_MailBody)) sms.MailBody = Convert.ToString(dr[MSG_MailBody]);
                                        sms.Html = Convert.ToBoolean(dr[MSG_Html]);
                                        sms.ClientIP = Convert.ToString(dr[MSG_ClientIP]);
                                        if (!dr.IsNull(MSG_Url)) sms.Url = Convert.ToString(dr[MSG_Url]);
                                        sms.IsSent = Convert.ToBoolean(dr[MSG_IsSent]);
                                        sms.IsAbandoned = Convert.ToBoolean(dr[MSG_IsAbandoned]);
                                        if (!dr.IsNull(MSG_UserName))
                                        {
                                            sms.UserName = Convert.ToString(dr[MSG_UserName]);
                                        }

                                        if (!dr.IsNull(MSG_Password))
                                            sms.Password = Convert.ToString(dr[MSG_Password]);

                                        if (!dr.IsNull(MSG_MailFromName))
                                        {
                                            sms.Sender = Convert.ToString(dr[MSG_MailFromName]);
                                        }

                                        if (!dr.IsNull(MSG_IsPasswordHashed))
                                            sms.IsPasswordHashed = Convert.ToBoolean(dr[MSG_IsPasswordHashed]);

                                        if (!dr.IsNull(MSG_SendAtDate))
                                            sms.SendAtDate = Convert.ToDateTime(dr[MSG_SendAtDate]);

                                        if (!dr.IsNull(MSG_ResumptionDate))
                                            sms.ResumptionDate = Convert.ToDateTime(dr[MSG_ResumptionDate]);

                                        sms.History = mh;
                                        sms.AddRecipients(ma);

                                        return sms;
                                    }

                                    if (Convert.ToByte(dr[MSG_MessageType]) == (byte)MessageType.ObrovioSMS)
                                    {
                                        var sms = new ObrovioSmsMessage(templateId, string.Empty, string.Empty)
                                        {
                                            MailId = (Guid)dr[MSG_MessageId],
                                            DateGenerated = Convert.ToDateTime(dr[MSG_DateGenerated])
                                        };

                                        if (!dr.IsNull(MSG_Subject)) sms.Subject = Convert.ToString(dr[MSG_Subject]);
                                        if (!dr.IsNull(MSG_MailBody)) sms.MailBody = Convert.ToString(dr[MSG_MailBody]);
                                        sms.Html = Convert.ToBoolean(dr[MSG_Html]);
                                        sms.ClientIP = Convert.ToString(dr[MSG_ClientIP]);
                                        if (!dr.IsNull(MSG_Url)) sms.Url = Convert.ToString(dr[MSG_Url]);
                                        sms.IsSent = Convert.ToBoolean(dr[MSG_IsSent]);
                                        sms.IsAbandoned = Convert.ToBoolean(dr[MSG_IsAbandoned]);
                                        if (!dr.IsNull(MSG_UserName))
                                        {
                                            sms.UserName = Convert.ToString(dr[MSG_UserName]);
                                        }

                                        if (!dr.IsNull(MSG_Password))
                                            sms.Password = Convert.ToString(dr[MSG_Password]);

                                        if (!dr.IsNull(MSG_MailFromName))
                                        {
                                            sms.Sender = Convert.ToString(dr[MSG_MailFromName]);
                                        }

                                        if (!dr.IsNull(MSG_SendAtDate))
                                            sms.SendAtDate = Convert.ToDateTime(dr[MSG_SendAtDate]);

                                        if (!dr.IsNull(MSG_ResumptionDate))
                                            sms.ResumptionDate = Convert.ToDateTime(dr[MSG_ResumptionDate]);

                                        sms.History = mh;
                                        sms.AddRecipients(ma);

                                        return sms;
                                    }

                                    // Mail is the only type with from/reply-to addresses and
                                    // custom SMTP server, port and SSL values; each is restored
                                    // only when its column is not NULL.
                                    if (Convert.ToByte(dr[MSG_MessageType]) == (byte)MessageType.Mail)
                                    {
                                        var mail = new Mail(templateId, string.Empty, string.Empty)
                                        {
                                            MailId = (Guid)dr[MSG_MessageId],
                                            DateGenerated = Convert.ToDateTime(dr[MSG_DateGenerated])
                                        };

                                        if (!dr.IsNull(MSG_MailFromName)) mail.MailFromName = Convert.ToString(dr[MSG_MailFromName]);
                                        if (!dr.IsNull(MSG_MailFromAddress)) mail.MailFromAddress = Convert.ToString(dr[MSG_MailFromAddress]);
                                        if (!dr.IsNull(MSG_ReplyToName)) mail.ReplyToName = Convert.ToString(dr[MSG_ReplyToName]);
                                        if (!dr.IsNull(MSG_ReplyToAddress)) mail.ReplyToAddress = Convert.ToString(dr[MSG_ReplyToAddress]);
                                        if (!dr.IsNull(MSG_Subject)) mail.Subject = Convert.ToString(dr[MSG_Subject]);
                                        if (!dr.IsNull(MSG_MailBody)) mail.MailBody = Convert.ToString(dr[MSG_MailBody]);
                                        mail.Html = Convert.ToBoolean(dr[MSG_Html]);
                                        mail.ClientIP = Convert.ToString(dr[MSG_ClientIP]);
                                        if (!dr.IsNull(MSG_Url)) mail.Url = Convert.ToString(dr[MSG_Url]);
                                        mail.IsSent = Convert.ToBoolean(dr[MSG_IsSent]);
                                        mail.IsAbandoned = Convert.ToBoolean(dr[MSG_IsAbandoned]);
                                        if (!dr.IsNull(MSG_UserName))
                                        {
                                            mail.UserName = Convert.ToString(dr[MSG_UserName]);
                                        }
                                        if (!dr.IsNull(MSG_Password))
                                            mail.Password = Convert.ToString(dr[MSG_Password]);
                                        if (!dr.IsNull(MSG_SmtpServer))
                                        {
                                            mail.SmtpServer = Convert.ToString(dr[MSG_SmtpServer]);
                                        }
                                        if (!dr.IsNull(MSG_SmtpPort))
                                            mail.SmtpPort = Convert.ToInt16(dr[MSG_SmtpPort]);

                                        if (!dr.IsNull(MSG_Ssl))
                                            mail.Ssl = Convert.ToBoolean(dr[MSG_Ssl]);

                                        if (!dr.IsNull(MSG_SendAtDate))
                                            mail.SendAtDate = Convert.ToDateTime(dr[MSG_SendAtDate]);

                                        if (!dr.IsNull(MSG_ResumptionDate))
                                            mail.ResumptionDate = Convert.ToDateTime(dr[MSG_ResumptionDate]);

                                        mail.History = mh;
                                        mail.AddRecipients(ma);

                                        return mail;

                                    }
                                    return null;
                                }

                    ).Where(m => m != null).ToList();
            }

            /// <summary>
            /// Produces
            /// &lt;Messages&gt;&lt;Message&gt;&lt;MSG_MessageId&gt;guid&lt;/MSG_MessageId&gt;&lt;/Message&gt;&lt;/Messages&gt;,
            /// the id list format the functions and procedures here take as input.
            /// </summary>
            private XElement MessageIds_ToXml(IEnumerable<Guid> messageIds)
            {
                return new XElement("Messages",
                                                from i in messageIds
                                                select new XElement("Message",
                                                             new XElement(MSG_MessageId, i)
                                                        )
                                         );
            }

            /// <summary>
            /// A missing column, NULL or blank XML gives an empty list. Each element must carry the
            /// application id, history id, server name, status and last-try attributes; date and
            /// status message are optional. The last-try value is parsed as a byte, so "0" or "1".
            /// Entries are sorted by date, and entries without one sort first as DateTime.MinValue.
            /// </summary>
            private List<MessageHistory> GetMessageHistory(DataRow dr)
            {
                if (dr != null && dr.Table.Columns.Contains(Messages_History) && !dr.IsNull(Messages_History) && !string.IsNullOrWhiteSpace(Convert.ToString(dr[Messages_History])))
                {
                    var xml = XElement.Parse(Convert.ToString(dr[Messages_History]));
                    return xml.Elements().Select(e =>
                            new MessageHistory()
                            {
                                ApplicationId = byte.Parse(e.Attribute(APP_ApplicationId).Value),
                                DateTime = e.Attribute(MSH_DateTime) == null ? (DateTime?)null : DateTime.Parse(e.Attribute(MSH_DateTime).Value),
                                HistoryId = Guid.Parse(e.Attribute(MSH_HistoryId).Value),
                                Message = e.Attribute(MSH_StatusMessage) != null ? e.Attribute(MSH_StatusMessage).Value : null,
                                ServerName = e.Attribute(MSH_ServerName).Value,
                                Status = (MessageStatus)byte.Parse(e.Attribute(MSH_StatusId).Value),
                                LastTryInCycle = Convert.ToBoolean(Convert.ToByte(e.Attribute(MSH_LastTryInSendCycle).Value))
                            }).OrderBy(mh => mh.DateTime.GetValueOrDefault()).ToList();
                }
                return new List<MessageHistory>();
            }

            /// <summary>
            /// Reads a single history row by id, or returns null when no row exists.
            /// </summary>
            internal MessageHistory GetMessageHistory(Guid historyId)
            {
                return GetDataTable("SELECT * FROM cms.Messages_History WHERE MSH_HistoryId = @HistoryId", false,
                        new Microsoft.Data.SqlClient.SqlParameter("@HistoryId", historyId)
                    ).AsEnumerable().Select(dr => new MessageHistory()
                    {
                        ApplicationId = Convert.ToByte(dr[APP_ApplicationId]),
                        DateTime = dr.IsNull(MSH_DateTime) ? (DateTime?)null : Convert.ToDateTime(dr[MSH_DateTime]),
                        HistoryId = Guid.Parse(Convert.ToString(dr[MSH_HistoryId])),
                        Message = !dr.IsNull(MSH_StatusMessage) ? Convert.ToString(dr[MSH_StatusMessage]) : null,
                        ServerName = Convert.ToString(dr[MSH_ServerName]),
                        Status = (MessageStatus)Convert.ToByte(dr[MSH_StatusId]),
                        LastTryInCycle = Convert.ToBoolean(dr[MSH_LastTryInSendCycle]),
                    }).FirstOrDefault();
            }

            /// <summary>
            /// Same empty-input rules as the history parser. Each recipient needs id and address
            /// attributes; the name is optional and null when absent.
            /// </summary>
            private List<MessageAddress> GetMessageRecipients(DataRow dr)
            {
                if (dr != null && dr.Table.Columns.Contains(Messages_Recipients) && !dr.IsNull(Messages_Recipients) && !string.IsNullOrWhiteSpace(Convert.ToString(dr[Messages_Recipients])))
                {
                    var xml = XElement.Parse(Convert.ToString(dr[Messages_Recipients]));

                    return xml.Elements().Select(e =>
                        new MessageAddress()
                        {
                            AddressId = Guid.Parse(e.Attribute(RCP_RecipientId).Value),
                            Address = e.Attribute(RCP_Address).Value,
                            Name = e.Attribute(RCP_Name) != null ? e.Attribute(RCP_Name).Value : null
                        }).ToList();
                }
                return new List<MessageAddress>();
            }

            internal List<MailAttachment> GetMessagesAttachments(IEnumerable<Guid> messageIds)
            {
                return GetDataTable(@"SELECT * FROM cms.Messages_GetAttachmentsByMessageIds(@MessageIds)", false,
                        new Microsoft.Data.SqlClient.SqlParameter("@MessageIds", new System.Data.SqlTypes.SqlXml(MessageIds_ToXml(messageIds).CreateReader()))
                    ).AsEnumerable().Select(dr => GetAttachment(dr)).ToList();
            }

            internal MailAttachment GetMessageAttachmentById(Guid attachmentId)
            {
                return GetDataTable(@"SELECT * FROM cms.Messages_GetAttachmentById(@AttachmentId)", false,
                        new Microsoft.Data.SqlClient.SqlParameter("@AttachmentId", attachmentId)
                    ).AsEnumerable().Select(dr => GetAttachment(dr)).FirstOrDefault();
            }

            /// <summary>
            /// Copies the stored bytes into a new MemoryStream, and NULL content gives an empty
            /// stream. MessageId ties the attachment to its message, and GetDequeuedMessages relies
            /// on it for matching.
            /// </summary>
            private MailAttachment GetAttachment(DataRow dr)
            {
                var attachmentId = (Guid)dr[MAT_AttachmentId];
                var bodyReplacementTag = !dr.IsNull(MAT_BodyReplacementTag) ? Convert.ToString(dr[MAT_BodyReplacementTag]) : null;
                byte[] buffer = new byte[0];
                if (!dr.IsNull(MAT_Content)) buffer = (byte[])dr[MAT_Content];
                var contentStream = new System.IO.MemoryStream();
                contentStream.Write(buffer, 0, buffer.Length);
                var fileName = !dr.IsNull(MAT_FileName) ? Convert.ToString(dr[MAT_FileName]) : null;
                var isInternalContent = Convert.ToBoolean(dr[MAT_IsInternalContent]);
                var name = !dr.IsNull(MAT_Name) ? Convert.ToString(dr[MAT_Name]) : null;
                var type = !dr.IsNull(MAT_Type) ? Convert.ToString(dr[MAT_Type]) : null;
                var messageId = (Guid)dr[MSG_MessageId];

                return new MailAttachment(contentStream, name, type) { AttachmentId = attachmentId, BodyReplacementTag = bodyReplacementTag, FileName = fileName, IsInternalContent = isInternalContent, MessageId = messageId };
            }
        }

        #endregion

        #region members

        /// <summary>
        /// Object type passed to the ACL lookup in GetDefaultACLEntry.
        /// </summary>
        public const byte CmsObjectType_EMail = 4;
        private const string E_Name = "MailSent";
        private const string E_Msg = "Mail from '{0}' to '{1}' has been sent. Html: '{2}', Attachment: '{3}', SMTP: '{4}', SMTP Port: '{5}', SMTP Auth: '{6}', SSL: '{7}'.";
        private const string E_Error = "MailError";
        private const string E_ErrorMsg = "Mail from '{0}' to '{1}' COULD NOT BE sent. Html: '{2}', Attachment: '{3}', SMTP: '{4}', SMTP Port: '{5}', SMTP Auth: '{6}', SSL: '{7}'.\n The exception:\n";
        private ThreadWorker tw;
        /// <summary>
        /// The send queue of provider containers. EnqueueMessage adds to it, ProcessMessages drains
        /// and refills it, and TrySendMessage re-adds failed attempts.
        /// </summary>
        private ConcurrentQueue<MessageQueueContainer> mails;
        /// <summary>
        /// Filled by SendMessage from any thread and drained by PrepareMails on the worker.
        /// </summary>
        private ConcurrentQueue<MessageContainer> mailsToPrepare;
        /// <summary>
        /// Ids of resumed messages. Being listed here lets a message skip its SendAtDate wait; the
        /// entry is removed after a successful send.
        /// </summary>
        private ConcurrentDictionary<Guid, byte> mailsToSendNow;
        /// <summary>
        /// Ids marked abandoned. When ProcessMessages reaches a container with such an id, it
        /// removes the id and disposes the container without sending.
        /// </summary>
        private ConcurrentDictionary<Guid, byte> mailsToCancel;
        /// <summary>
        /// A plain Dictionary, written only by TrySendMessage, which runs only from ProcessMessages
        /// on the worker.
        /// </summary>
        private Dictionary<MessageType, DateTime> lastMsgSentByProviders;
        /// <summary>
        /// The template cache. Reads and the list swap take lock(this).
        /// </summary>
        private List<EMail> emails;
        /// <summary>
        /// Read and written from different threads, so these flags are volatile.
        /// </summary>
        private volatile bool reloadEMails;
        private volatile bool isEmptyList;
        /// <summary>
        /// Set for the duration of a status refresh; UpdateSendingStatusIfNecessary does not start
        /// another refresh while it is set.
        /// </summary>
        private volatile bool isRunningStatusUpdate;
        /// <summary>
        /// Time of the last template load. It starts at DateTime.MinValue, so the cache counts as
        /// expired until the first load.
        /// </summary>
        private DateTime lastRead;
        private DateTime lastSendingUpdate;
        /// <summary>
        /// Stays null until the first database poll, which makes the first worker tick poll at
        /// once.
        /// </summary>
        private DateTime? lastEnqueueFromDatabase = null;

        /// <summary>
        /// Source of every interval, limit and retry count used by the queue logic.
        /// </summary>
        private MessagesQueueSettings settings;
        private int lastIntervalTime;
        /// <summary>
        /// Counts failures since this instance was created, across send, save, history and template
        /// operations.
        /// </summary>
        private int errorsCounter;
        private MessagesDAL messagesDAL;
        private EMailsDAL eMailsDAL;
        private EMailsSnippets snippets;
        private IAttachmentProvider attachmentProvider;

        #endregion

        #region Messages_Queue_Logic

        /// <summary>
        /// Raised just before a send attempt. A handler can set Cancel to abandon the message, and
        /// a handler that throws cancels it as well.
        /// </summary>
        public event EventHandler<CancelMessageEventArgs> OnBeforeSendMessage;

        /// <summary>
        /// Measures age from sendAtDate when it is set, otherwise from the given date. Example:
        /// with AbandonTimeInSeconds 86400 and SendAtDate 25 hours ago, the age is 90000 seconds,
        /// which is at least 86400, so the result is true.
        /// </summary>
        private bool ShouldBeAbandonedNow(DateTime dateGenerated, DateTime? sendAtDate)
        {
            return (DateTime.Now - (sendAtDate.HasValue ? sendAtDate.Value : dateGenerated )).TotalSeconds >= settings.AbandonTimeInSeconds;
        }

        public IAttachmentProvider AttachmentProvider
        {
            get
            {
                return attachmentProvider;
            }
            set
            {
                attachmentProvider = value;
            }
        }

        public EMailsSnippets Snippets
        {
            get
            {
                return snippets;
            }
        }

        private byte ApplicationID
        {
            get
            {
                return ApplicationContext.Current.ApplicationID;
            }
        }

        private string MachineName
        {
            get
            {
                // Falls back to Environment.MachineName when the context has no name. History
                // built in this class uses this value, while the DAL procedures pass
                // Environment.MachineName directly.
                return string.IsNullOrEmpty(ApplicationContext.Current.MachineName) ? Environment.MachineName : ApplicationContext.Current.MachineName;
            }
        }

        #region Utilities

        public int GetNumberOfErrorsSinceAplicationStart()
        {
            return errorsCounter;
        }

        /// <summary>
        /// Asks the database each time; the in-memory queues are not counted.
        /// </summary>
        public int GetNumberOfWaitingMessages()
        {
            return messagesDAL.GetNumberOfMessagesToSend();
        }

        #endregion 

        #region Email Regular Templates Management

        /// <summary>
        /// The query runs outside the lock and only the swap happens inside it, so readers see
        /// either the old list or the complete new one. If the query throws, the old list and
        /// lastRead stay as they were.
        /// </summary>
        private void LoadEMailTemplatesNow()
        {
            List<EMail> fromDB = (from DataRow dr in eMailsDAL.GetServicesEMailTable().AsEnumerable()
                                  select new EMail(dr)).ToList();
            lock (this)
            {
                lastRead = DateTime.Now;
                emails = fromDB;
                isEmptyList = emails.Count == 0;
            }
        }

        /// <summary>
        /// When the cache has expired and holds templates, only the reload flag is set; the worker
        /// reloads on its next tick and this caller keeps the current list. An empty list is loaded
        /// synchronously whether or not it has expired. Example: with a 10-minute cache time, a
        /// load 11 minutes ago and 5 templates, the flag is set and the method returns at once.
        /// </summary>
        private void LoadEMails()
        {
            if (DateTime.Now.Subtract(lastRead) > CacheTime)
            {
                if (!isEmptyList)
                    reloadEMails = true;
                else
                    LoadEMailTemplatesNow();
            }
            else
                if (isEmptyList)
                    LoadEMailTemplatesNow();
        }

        #endregion

        /// <summary>
        /// Fills templates for newly submitted messages and moves them to the send queue. When the
        /// provider returns no container, the message is put back after a 100 ms pause, once the
        /// loop ends, and is retried on the next tick. It is still saved as AddedToQueue in that case.
        /// </summary>
        private void PrepareMails()
        {
            MessageContainer mc;
            Queue<MessageContainer> repeat = new Queue<MessageContainer>();
            while (mailsToPrepare.TryDequeue(out mc))
            {
                // Template text is filled in before the provider builds its container, so the
                // container sees the final subject and body.
                PrepareMessage(mc.Message);
                if (!EnqueueMessage(mc.Message))
                {
                    Thread.Sleep(100);
                    repeat.Enqueue(mc);
                }
                SaveMessage(mc.Message, MessageStatus.AddedToQueue, "added to queue");
            }

            // Messages that got no container go back only after the loop has drained the queue.
            // Adding them back inside the loop would let TryDequeue keep returning them, and the
            // loop would not end.
            while (repeat.Count > 0)
            {
                mailsToPrepare.Enqueue(repeat.Dequeue());
            }
        }

        /// <summary>
        /// Throttled to once per UpdateSendingStatusIntervalInSeconds and called from both the
        /// worker and the dispatcher. Example: with a 60-second interval and the last refresh 30
        /// seconds ago, it returns at once. Otherwise it records Sending for every queued container
        /// that is not disposed and is due now, in one database call.
        /// </summary>
        private void UpdateSendingStatusIfNecessary()
        {
            if ((DateTime.Now - lastSendingUpdate).TotalSeconds < settings.UpdateSendingStatusIntervalInSeconds)
                return;

            if (!isRunningStatusUpdate)
            {
                isRunningStatusUpdate = true;
                
                try {
                    // The timestamp is set before the database call, so a failing refresh still
                    // waits a full interval before the next attempt.
                    lastSendingUpdate = DateTime.Now;

                    // The query is lazy and is enumerated twice inside UpdateStatuses. Enumerating
                    // a ConcurrentQueue works on a snapshot, so the worker dequeuing at the same
                    // time does not make it throw.
                    UpdateStatuses(
                                from m in mails
                                where !m.IsDisposed &&
                                    (!m.Message.SendAtDate.HasValue || m.Message.SendAtDate.Value <= DateTime.Now)
                                select m
                                , MessageStatus.Sending, "refreshing sending status", lastSendingUpdate);
                }
                finally
                {
                    isRunningStatusUpdate = false;
                }
            }
        }

        /// <summary>
        /// Writes the status to the database for all ids at once, then appends a matching in-memory
        /// history entry to each message. Those entries use Guid.Empty as their id, because the
        /// procedure returns none.
        /// </summary>
        private void UpdateStatuses(IEnumerable<MessageQueueContainer> messages, MessageStatus msgStatus, string statusMessage, DateTime dateTime)
        {
            messagesDAL.UpdateStatuses(
                from m in messages
                where !m.IsDisposed
                select m.Message.MailId, (byte)msgStatus, statusMessage, dateTime, ApplicationID, MachineName);

            foreach (var mc in 
                from m in messages
                where !m.IsDisposed
                select m)
            {
                var messageHistory = new MessageHistory()
                {
                    HistoryId = Guid.Empty,
                    Status = msgStatus,
                    Message = statusMessage,
                    DateTime = dateTime,
                    LastTryInCycle = false,
                    ApplicationId = ApplicationID,
                    ServerName = MachineName
                };             
                mc.Message.History.Add(messageHistory);
            }
        }

        /// <summary>
        /// Makes one pass over the current send queue. A container is disposed when the queue is
        /// inactive or its id is in the cancel set. It is kept when not yet due or tried too
        /// recently. It is abandoned when the event cancels it or an abandon reason applies. It is
        /// postponed when the provider's minimum interval has not passed, and otherwise sent. An
        /// SMTP pause ends the pass.
        /// </summary>
        private void ProcessMessages()
        {
            MessageQueueContainer mc = null;
            Queue<MessageQueueContainer> repeat = new Queue<MessageQueueContainer>();
            while (mails.TryDequeue(out mc))
            {
                if (ConfigurationMail.SMTPIsPaused)
                {
                    break;
                }

                // Called for each dequeued container so that a long pass still refreshes the
                // Sending status on schedule.
                UpdateSendingStatusIfNecessary();

                if (settings.IsQueueActive)
                {
                    if (mailsToCancel.ContainsKey(mc.Message.MailId))
                    {
                        byte b;
                        mailsToCancel.TryRemove(mc.Message.MailId, out b);
                        mc.Dispose();
                    }
                    else
                        if (!mailsToSendNow.ContainsKey(mc.Message.MailId) && mc.Message.SendAtDate.HasValue && mc.Message.SendAtDate.Value > DateTime.Now 
                            || mc.LastSendTry != null && (DateTime.Now - mc.LastSendTry.Value).TotalSeconds < settings.MinRetryIntervalInSeconds)
                    {
                        repeat.Enqueue(mc);
                    }
                    else
                    {
                        if (ShouldCancelMessage(mc.Message))
                        {
                            mc.Message.IsAbandoned = true;
                            SaveMessage(mc.Message, MessageStatus.Abandoned, "message canceled by OnBeforeSendMessageEvent");
                            mc.Dispose();
                        }
                        else
                        {
                            if (AbandonMessage(mc.Message, null, mc))
                            {
                                mc.Dispose();
                            }
                            else
                            {
                                if (CanTryToSendMessageByThisProvider(mc))
                                {
                                    TrySendMessage(mc);
                                }
                                else
                                {
                                    // Writes the postponement history the first time for this
                                    // container. After that, it writes again only when
                                    // StatusInfoSavedDate is more than
                                    // TimeToTrySendingAgainInSeconds minus 30 seconds old; with
                                    // 300 that is 270 seconds. The entry is marked as the last try
                                    // in the cycle.
                                    if (!mc.IsStatusInfoSaved || (mc.StatusInfoSavedDate != null && DateTime.Now.Subtract(mc.StatusInfoSavedDate.Value).TotalSeconds > settings.TimeToTrySendingAgainInSeconds - 30))
                                    {
                                        AddHistory(mc.Message, MessageStatus.Sending, "sending message postponed because of the Msg Provider config", true);
                                        mc.IsStatusInfoSaved = true;
                                    }
                                    repeat.Enqueue(mc);
                                }
                            }
                        }
                    }
                }
                else
                    mc.Dispose();
            }

            // Kept containers go back after the loop for the same reason as in PrepareMails:
            // adding them during the loop would keep it from ending.
            while (repeat.Count > 0)
            {
                mails.Enqueue(repeat.Dequeue());
            }
        }

        /// <summary>
        /// Any subscriber may set Cancel. An exception from a handler is counted, saved to the
        /// message and turned into a cancellation.
        /// </summary>
        private bool ShouldCancelMessage(Message message)
        {
            var args = new CancelMessageEventArgs();
            args.Message = message;
            try
            {
                if (OnBeforeSendMessage != null)
                    OnBeforeSendMessage(this, args);
            }
            catch (Exception e)
            {
                errorsCounter++;
                SaveMessage(message, message.Status, "exception in OnBeforeSendMessageEvent: " + e.Message);
                args.Cancel = true;
            }
            return args.Cancel;
        }

        /// <summary>
        /// Reads the setting "CMS.Messages.MinSendInterval." followed by the type name, in
        /// milliseconds. Example: with Int_Value 500 and the last Mail send 200 ms ago, the result
        /// is false. A missing setting, a value of 0 or less, or no earlier send for the type all
        /// give true.
        /// </summary>
        private bool CanTryToSendMessageByThisProvider(MessageQueueContainer mc)
        {
            var settingName = "CMS.Messages.MinSendInterval." + mc.MessageType.ToString();
            Setting s = ApplicationContext.Current.Settings[settingName];
            if (s != null)
            {
                if (s.Int_Value > 0)
                {
                    DateTime lastSend;
                    if (lastMsgSentByProviders.TryGetValue(mc.MessageType, out lastSend))
                    {
                        var passedTimeSinceLastMsgSentInMilliseconds = DateTime.Now.Subtract(lastSend).TotalMilliseconds;
                        if (passedTimeSinceLastMsgSentInMilliseconds < s.Int_Value)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        private void TrySendMessage(MessageQueueContainer mc)
        {
            // The provider does the actual send. Its Status converts to bool for success, and its
            // log entry messages are joined with ";" to form the status text.
            var status = mc.MessageProvider.ProcessMessageInQueue(mc);

            string statusMessage = string.Join(";", status.LogEntries.Select(e => e.Message));

            // The time is recorded after every attempt, failed or successful, so the per-provider
            // interval counts from the latest attempt.
            lastMsgSentByProviders[mc.MessageType] = DateTime.Now;

            if (!status)
            {
                errorsCounter++;
                // Each failure increments EnqueueCount. Once EnqueueCount reaches RetryCount, the
                // message is recorded as NotSent, marked as the last try in its cycle, and dropped
                // from memory.
                if (mc.EnqueueCount < settings.RetryCount)
                {
                    AddHistory(mc.Message, mc.Message.Status, string.Format("unable to send on {0} try, error: {1}", mc.EnqueueCount, statusMessage));
                    mc.EnqueueCount++;
                    mc.LastSendTry = DateTime.Now;
                    // The container is added back while ProcessMessages is still draining the
                    // queue, so it returns in the same pass. LastSendTry set just above lets the
                    // retry-interval check move it to the repeat queue then.
                    mails.Enqueue(mc);
                }
                else
                {
                   AddHistory(mc.Message, MessageStatus.NotSent, string.Format("unable to send after {0} tries, error: {1}", settings.RetryCount, statusMessage), true);
                    mc.Dispose();
                }
            }
            else
            {
                mc.Message.IsSent = true;
                byte b;
                mailsToSendNow.TryRemove(mc.Message.MailId, out b);
                mailsToCancel.TryRemove(mc.Message.MailId, out b);
                // On success only the flags and the Sent status are written, through
                // UpdateMessageStatus, not a full save.
                UpdateMessageStatus(mc.Message, MessageStatus.Sent, statusMessage);
                mc.Dispose();
            }
        }

        /// <summary>
        /// With no container, the provider-specific abandon check is skipped; only the user, age
        /// and recipient reasons apply.
        /// </summary>
        public bool AbandonMessage(Message message, MembershipUser user = null)
        {
            return AbandonMessage(message, user, null);
        }

        /// <summary>
        /// Returns true only when a reason exists and the abandoned state was saved. The id then
        /// goes into the cancel set, so a container for it still in the queue is disposed when
        /// ProcessMessages reaches it.
        /// </summary>
        internal bool AbandonMessage(Message message, MembershipUser user, MessageQueueContainer mc)
        {
            bool result = false;

            string abandonMsg = GetAbandonMessage(message, user, mc);
            if (!string.IsNullOrEmpty(abandonMsg))
            {
                message.IsAbandoned = true;
                result = SaveMessage(message, MessageStatus.Abandoned, abandonMsg);
                if (result)
                {
                    byte b = 0;
                    mailsToCancel.TryAdd(message.MailId, b);
                }
            }

            return result;
        }

        /// <summary>
        /// Clears the abandoned and sent flags and the scheduled date, and sets ResumptionDate to
        /// now, so the abandon age counts from now. For Mail, the stored attachments are loaded
        /// into the message first, so SaveMessage passes them in its attachments table. user must
        /// not be null, because its UserName goes into the status text.
        /// </summary>
        public bool ResumeMessage(Message message, MembershipUser user)
        {
            message.IsAbandoned = false;
            message.ResumptionDate = DateTime.Now;
            message.IsSent = false;
            message.SendAtDate = null;

            if (message is Mail)
            {
                var msgAttachemts = GetMessagesAttachments(new Guid[] { message.MailId });
                foreach (var ma in msgAttachemts)
                {
                    (message as Mail).Attachements.Add(ma);
                }
            }

            var isSaved = SaveMessage(message, message.Status, string.Format("message resumed by user: {0}", user.UserName));
            
            if (isSaved)
            {
                byte b = 0;
                mailsToSendNow.TryAdd(message.MailId, b);
                mailsToCancel.TryRemove(message.MailId, out b);
            }
            
            // Enqueues only when neither queue already holds the id. This check and the enqueue
            // run whether or not the save succeeded.
            if (mailsToPrepare.All(c => c.Message.MailId != message.MailId) && mails.All(c => c.Message.MailId != message.MailId))
                EnqueueMessage(message);

            return isSaved;
        }

        /// <summary>
        /// Marks every unsent message abandoned in the database with one procedure call. It then
        /// replaces the in-memory sets and the prepare queue with new empty ones and disposes every
        /// container left in the send queue.
        /// </summary>
        public void AbandonAll(MembershipUser user)
        {
            messagesDAL.AbandonNotSent((byte)MessageStatus.Abandoned, 
                string.Format("sending cancelled by user: {0}", user.UserName), DateTime.Now);

            mailsToSendNow = new ConcurrentDictionary<Guid, byte>();
            mailsToPrepare = new ConcurrentQueue<MessageContainer>();
            mailsToCancel = new ConcurrentDictionary<Guid, byte>();
            MessageQueueContainer msg;
            while (mails.TryDequeue(out msg))
                msg.Dispose();
        }

        /// <summary>
        /// Checks reasons in this order: an explicit user, exceeded age, no recipients, then the
        /// provider's own check when a container exists. An empty string means the message should
        /// not be abandoned.
        /// </summary>
        private string GetAbandonMessage(Message message, MembershipUser user, MessageQueueContainer mc)
        {
            if (user != null)
                return string.Format("cancelled by user: {0}", user.UserName);

            // ResumptionDate, when set, replaces DateGenerated as the base date, while a
            // SendAtDate still takes precedence inside ShouldBeAbandonedNow.
            if (ShouldBeAbandonedNow(message.ResumptionDate.HasValue? message.ResumptionDate.Value : message.DateGenerated, message.SendAtDate))
                return @"abandoned due to exceeding time to send";

            if (message.Recipients.Count == 0)
                return @"abandoned due to no recipients";

            if (mc != null)
            {
                return mc.MessageProvider.GetAbandonMessage(message);
            }

            return string.Empty;
        }
        #endregion

        #region MessagesManagement

        /// <summary>
        /// Attempts to dequeue messages from database and en-queue them
        /// </summary>
        /// <returns>true if the last dequeued message was abandoned or en-queued. Otherwise returns false.</returns>
        private bool EnqueueFromDatabase()
        {
            bool result = false;
            List<Message> messages = new List<Message>();

            // Asks the database for claimable ids once per MessageType value, then loads all the
            // claimed messages.
            foreach (MessageType msgType in Enum.GetValues(typeof(MessageType)))
            {
                messages.AddRange(GetDequeuedMessages((byte)msgType));
            }

            messages.ForEach(m => {
                // Runs without a container, so only the user, age and recipient reasons can
                // abandon a message here. An abandoned message is saved and never queued.
                if (AbandonMessage(m))
                {
                    result = true;
                }
                else
                {
                    result = EnqueueMessage(m);
                }
            });

            // The timestamp is set after processing, so DequeueIntervalSeconds counts from the end
            // of a poll.
            lastEnqueueFromDatabase = DateTime.Now;
            return result;
        }

        /// <summary>
        /// Writes a history row with a new id. The same record is appended to message.History only
        /// when the returned Status is true and has non-null LogEntries. Database failures are
        /// counted and audited inside AddMessageHistory and not thrown.
        /// </summary>
        internal void AddHistory(Message message, MessageStatus status, string statusMessage, bool lastSendInCycle = false)
        {
            MessageHistory messageHistory;
            Status s = AddMessageHistory(message.MailId, status, statusMessage, lastSendInCycle, out messageHistory);
            if (!s.Value || s.LogEntries == null)
                return;

            message.History.Add(messageHistory);
        }

        /// <summary>
        /// Runs once per worker tick, in this order: SMTP pause check, pending template reload,
        /// preparing submitted messages, one send pass, then a database poll when
        /// DequeueIntervalSeconds has passed. Any exception is counted and logged rather than
        /// passed on.
        /// </summary>
        private void QueueWorker()
        {
            try
            {
                if (ConfigurationMail.SMTPIsPaused)
                {
                    return;
                }

                if (reloadEMails)
                {
                    reloadEMails = false;
                    LoadEMailTemplatesNow();
                }

                PrepareMails();

                ProcessMessages();

                if (!lastEnqueueFromDatabase.HasValue || DateTime.Now.Subtract(lastEnqueueFromDatabase.Value).TotalSeconds >= settings.DequeueIntervalSeconds)
                {
                    if (EnqueueFromDatabase())
                    {
                        // A second pass lets messages just loaded from the database get a send
                        // attempt in the same tick.
                        ProcessMessages();
                    }
                }
            }
            catch (Exception e)
            {
                errorsCounter++;
                // When there is an inner exception, the full ToString text is logged as an extra
                // entry, so the inner details are recorded too.
                if (e.InnerException != null)
                    ApplicationContext.Current.AuditManager.LogException(new Exception(e.ToString()), this);
                ApplicationContext.Current.AuditManager.LogException(e, this);
            }
        }

        /// <summary>
        /// The getter returns the live dictionary, so callers can add or replace the provider class
        /// used for a message type.
        /// </summary>
        public Dictionary<MessageType, Type> MessageProviders { get; private set; }

        /// <summary>
        /// Creates a new provider instance on every call and gives it a reference back to this
        /// manager. Returns null when the type is not registered or the class does not implement
        /// IMessageProvider.
        /// </summary>
        public IMessageProvider GetMessageProvider(MessageType msgType)
        {
            Type t = null;
            if (MessageProviders.TryGetValue(msgType, out t))
            {
                object o = Activator.CreateInstance(t);
                if (o != null && o is IMessageProvider)
                {
                    IMessageProvider iMP = o as IMessageProvider;
                    iMP.EMailsManager = this;
                    return iMP;
                }
            }
            return null;
        }

        /// <summary>
        /// Only queues the message. It is templated, saved as AddedToQueue and handed to a provider
        /// on the next worker tick. The current user must be set, because its UserName is captured
        /// here.
        /// </summary>
        public void SendMessage(Message message)
        {
            mailsToPrepare.Enqueue(new MessageContainer(message, ApplicationContext.Current.CurrentUser.UserName, Environment.MachineName));
        }

        private bool EnqueueMessage(Message message)
        {
            IMessageProvider iMP = GetMessageProvider(message.MessageType);
            // Each message gets a fresh provider instance. A null container means the provider
            // declined, and the method returns false.
            MessageQueueContainer mc = iMP.GetMessageQueueContainer(message);
            if (mc != null)
            {
                mails.Enqueue(mc);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the stored template only when the message names a template that exists in the
        /// cache. Subject and body go through EMailGenerator only when they contain '['; otherwise
        /// the template text is copied as is. The subject is never HTML-encoded, while the body
        /// follows mail.Html. When the template is not found, the message keeps its own subject and
        /// body.
        /// </summary>
        private void PrepareMessage(Message mail)
        {
            EMailGenerator sub, mal;
            EMail eml;

            if (mail.EmailId != null)
            {
                eml = GetEMail(mail.EmailId.Value);

                if (eml != null)
                {
                    if (!string.IsNullOrEmpty(eml.Subject) && eml.Subject.IndexOf('[') > -1)
                    {
                        sub = new EMailGenerator(mail.Objects.ToArray(), eml.Subject, false);
                        mail.Subject = sub.Proccess();
                    }
                    else
                        mail.Subject = eml.Subject;

                    if (!string.IsNullOrEmpty(eml.Mail) && eml.Mail.IndexOf('[') > -1)
                    {
                        mal = new EMailGenerator(mail.Objects.ToArray(), eml.Mail, mail.Html);
                        mail.MailBody = mal.Proccess();
                    }
                    else
                        mail.MailBody = eml.Mail;
                }
                eml = null;
            }
        }

        public string[] ConvertMailStringToMailAddressList(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                return str.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
                throw new ArgumentException("str");
        }

        public ACLEntry GetDefaultACLEntry()
        {
            MembershipUser mu = ApplicationContext.Current.MembershipProvider.GetUser();
            return GetDefaultACLEntry(mu);
        }

        /// <summary>
        /// A null user is looked up with a single role id of 0. When no entry is found,
        /// ACLEntry.Default is returned.
        /// </summary>
        public ACLEntry GetDefaultACLEntry(MembershipUser mu)
        {
            ACLEntry e;
            int[] roles = mu != null ? mu.RoleIDs : new int[1];
            if (ApplicationContext.Current.ACLManager.GetACLEntry(CmsObjectType_EMail, 0, ApplicationContext.Current.ApplicationID, roles, out e))
                return e;
            return ACLEntry.Default;
        }


        public TimeSpan CacheTime
        {
            get
            {
                return ConfigurationMail.CacheServicesTime;
            }
        }

        /// <summary>
        /// Returns a new list so callers cannot change the cache. The EMail objects are the same
        /// instances as in the cache, and the list may be stale for up to one worker tick after the
        /// cache time expires.
        /// </summary>
        public List<EMail> GetEMails()
        {
            LoadEMails();
            lock (this)
            {
                return emails.ToList();
            }
        }

        public List<KeyValuePair<int, string>> GetEMailsForCombo()
        {
            lock (this)
            {
                // The (0, "---") entry always comes first, followed by templates sorted by name.
                // Union also drops any pair equal to one already added.
                return new KeyValuePair<int, string>[] { new KeyValuePair<int, string>(0, "---") }.Union(
                    (from eml in GetEMails().OrderBy(eml => eml.Name) select new KeyValuePair<int, string>(eml.EMailId, eml.Name))
                    ).ToList();
            }
        }

        public EMail GetEMail(int id)
        {
            LoadEMails();
            lock (this)
            {
                // Returns null when no cached template has the id.
                return emails.FirstOrDefault(eml => eml.EMailId == id);
            }
        }

        public EMail GetEMail(string  name)
        {
            LoadEMails();
            lock (this)
            {
                // Matches the name exactly and case-sensitively, and returns null when no cached
                // template has it.
                return emails.FirstOrDefault(eml => eml.Name == name);
            }
        }


        private const string AUDIT_EMail = "EMail Edit";
        private const string AUDIT_EMailFailed = "There was a database error while save the e-mail.";
        private const string AUDIT_EMailPermissionsSave = "Current user does not have permissions to edit this e-mail.";
        private const string AUDIT_EMailPermissionsNew = "Current user does not have permissions to create new e-mail.";
        private const string AUDIT_EMailPermissionsDelete = "Current user does not have permissions to delete e-mail.";
        private const string E_New_Email_Generic = "New EMail";
        private const string E_Save_Email_Generic = "EMail Modified";
        private const string E_Delete_Email_Generic = "EMail Deleted";
        private const string E_New_Email = "EMail '{0}', ID='{1}' has been created.";
        private const string E_Save_Email = "EMail '{0}', ID='{1}' has been modified.";
        private const string E_Delete_Email = "EMail '{0}', ID='{1}' has been deleted.";

        public Status SaveEMail(EMail eml)
        {
            MembershipUser mu = ApplicationContext.Current.MembershipProvider.GetUser();
            return SaveEMail(mu, eml);
        }

        /// <summary>
        /// EMailId 0 means a new template, which needs CanCreateSubObjectes; it is inserted, given
        /// its new id and added to the cache. Other ids need CanWrite and update the row. The cache
        /// list is not touched, though an object taken from the cache already holds the edits.
        /// Success returns a true Status with the id and audit. A denied permission or a database
        /// error logs a failure audit and returns false.
        /// </summary>
        private Status SaveEMail(MembershipUser userContext, EMail eml)
        {
            AuditEntry audit = null;
            AuditEntry sqlAudit = null;
            int id;
            if (eml.EMailId == 0)
            {
                if (eml.GetACLEntry(userContext).CanCreateSubObjectes)
                {
                    try
                    {
                        id = eMailsDAL.NewServicesEMail(eml.Name, eml.Description, eml.Subject, eml.Mail);
                        eml.EMailId = id;
                        lock (this)
                        {
                            emails.Add(eml);
                        }
                        audit = ApplicationContext.Current.AuditManager.Create(this, userContext.UserName, E_New_Email_Generic,
                             string.Format(E_New_Email, eml.Name, eml.EMailId.ToString()), AuditType.Success, eml.EMailId, eml.Name);
                        CommonAuditManager.Instance.LogEntry(audit);
                        return new Status(true, id, audit);
                    }
                    catch (Exception e)
                    {
                        errorsCounter++;
                        sqlAudit = ApplicationContext.Current.AuditManager.LogException(e, this);
                        audit = ApplicationContext.Current.AuditManager.Create(this, userContext.UserName, AUDIT_EMail, AUDIT_EMailFailed,
                            AuditType.Failure);
                    }
                }
                else
                    audit = ApplicationContext.Current.AuditManager.Create(this, userContext.UserName, AUDIT_EMail, AUDIT_EMailPermissionsNew,
                        AuditType.Failure);
            }
            else
            {
                if (eml.GetACLEntry(userContext).CanWrite)
                {
                    try
                    {
                        eMailsDAL.SaveServicesEMail(eml.EMailId, eml.Name, eml.Description, eml.Subject, eml.Mail);
                        audit = ApplicationContext.Current.AuditManager.Create(this, userContext.UserName, E_Save_Email_Generic,
                            string.Format(E_Save_Email, eml.Name, eml.EMailId.ToString()), AuditType.Success, eml.EMailId, eml.Name);
                        CommonAuditManager.Instance.LogEntry(audit);
                        return new Status(true, eml.EMailId, audit);
                    }
                    catch (Exception e)
                    {
                        errorsCounter++;
                        sqlAudit = ApplicationContext.Current.AuditManager.LogException(e, this, eml.EMailId);
                        audit = ApplicationContext.Current.AuditManager.Create(this, userContext.UserName, AUDIT_EMail, AUDIT_EMailFailed,
                            AuditType.Failure, eml.EMailId);
                    }
                }
                else
                    audit = ApplicationContext.Current.AuditManager.Create(this, userContext.UserName, AUDIT_EMail, AUDIT_EMailPermissionsSave,
                        AuditType.Failure, eml.EMailId);
            }
            if (audit != null)
                CommonAuditManager.Instance.LogEntry(audit);
            return new Status(false, audit, sqlAudit);
        }

        public Status DeleteEMail(int id)
        {
            // When no cached template has the id, GetEMail returns null and the delete returns a
            // false Status without an audit.
            return DeleteEMail(GetEMail(id));
        }

        public Status DeleteEMail(EMail eml)
        {
            MembershipUser mu = ApplicationContext.Current.MembershipProvider.GetUser();
            return DeleteEMail(mu, eml);
        }

        /// <summary>
        /// Soft-deletes the row with the current user's id, name and IPv4 address, then removes the
        /// object from the cache. Needs CanDelete; a denial or database error logs a failure audit
        /// and returns false.
        /// </summary>
        private Status DeleteEMail(MembershipUser userContext, EMail eml)
        {
            AuditEntry audit = null;
            AuditEntry sqlAudit = null;
            if (eml != null)
            {
                if (eml.GetACLEntry(userContext).CanDelete)
                {
                    try
                    {
                        eMailsDAL.DeleteServiceEMail(eml.EMailId, userContext.UserId, userContext.UserName,
                            ApplicationContext.Current.CurrentUser.ClientIpv4, false);
                        emails.Remove(eml);
                        audit = ApplicationContext.Current.AuditManager.Create(this, userContext.UserName, E_Delete_Email_Generic,
                                                                               string.Format(E_Delete_Email, eml.Name, eml.EMailId.ToString()), AuditType.Success, eml.EMailId, eml.Name);
                        CommonAuditManager.Instance.LogEntry(audit);
                        return new Status(true, audit);
                    }
                    catch (Exception e)
                    {
                        errorsCounter++;
                        sqlAudit = ApplicationContext.Current.AuditManager.LogException(e, this, eml.EMailId);
                        audit = ApplicationContext.Current.AuditManager.Create(this, userContext.UserName, AUDIT_EMail, AUDIT_EMailFailed,
                            AuditType.Failure, eml.EMailId);
                    }
                }
                else
                    audit = ApplicationContext.Current.AuditManager.Create(this, userContext.UserName, AUDIT_EMail, AUDIT_EMailPermissionsDelete,
                        AuditType.Failure);
            }
            if (audit != null)
                CommonAuditManager.Instance.LogEntry(audit);
            return new Status(false, audit, sqlAudit);
        }

        public void RestoreEMail(int id)
        {
            eMailsDAL.RestoreServiceEMail(id);
            // Reloads the whole cache synchronously so that the restored template appears at once.
            LoadEMailTemplatesNow();
        }


        private const string AUDIT_Message = "Message Edit";
        private const string AUDIT_MessageFailed = "There was a database error while saving the message.";
        private const string AUDIT_Message_Attachment_Delete = "Message Attachment Delete";
        private const string AUDIT_MessageAttachmentDeleteFailed = "There was a database error while deleting the message attachment with ID ='{0}'";
        private const string E_Save_Message_Generic = "Message Modified";
        private const string E_Delete_Message_Generic = "Message Deleted";
        private const string E_Delete_Message_Attachment_Generic = "Message Attachment Deleted";
        private const string E_New_Message = "Message with ID='{0}' has been created.";
        private const string E_Save_Message = "Message with ID='{0}' has been modified.";
        private const string E_Delete_Message = "Message with ID='{0}' has been deleted.";
        private const string E_Delete_MessageAttachment = "Message attachment with ID='{0}' has been deleted.";

        /// <summary>
        /// Chooses what to store by the message's runtime type. Credentials are stored only when
        /// HasCustomPassword is set, and SMTP server, port and SSL only when a Mail has
        /// HasCustomServer. A message matching none of the three casts writes nothing and still
        /// returns a true Status. A database error is counted, recorded as history, and returns
        /// false.
        /// </summary>
        public Status SaveMessage(Message message, MessageStatus? status = null, string statusMessage = null)
        {
            try
            {

                var eMail = message as Mail;

                string userName = message.HasCustomPassword ? message.UserName : null;
                string password = message.HasCustomPassword ? message.Password : null;

                if (eMail != null)
                {
                    if (eMail.HasCustomServer)
                        PerformSaveMessage(eMail, statusMessage, userName, password, eMail.MailFromName, eMail.MailFromAddress, eMail.ReplyToName, eMail.ReplyToAddress, eMail.SmtpServer, eMail.SmtpPort, eMail.Ssl, GetAttachmentsTable(eMail), null, status);
                    else
                        PerformSaveMessage(eMail, statusMessage, userName, password, eMail.MailFromName, eMail.MailFromAddress, eMail.ReplyToName, eMail.ReplyToAddress, null, null, null, GetAttachmentsTable(eMail), null, status);
                }

                var sms = message as SmsMessage;
                if (sms != null)
                    PerformSaveMessage(sms, statusMessage, userName, password, sms.Sender, null, null, null, null, null, null, GetEmptyAttachmentsTable(), sms.IsPasswordHashed, status);

                var obrovioSms = message as ObrovioSmsMessage;
                if (obrovioSms != null)
                    PerformSaveMessage(obrovioSms, statusMessage, userName, password, obrovioSms.Sender, null, null, null, null, null, null, GetEmptyAttachmentsTable(), null, status);

                return new Status(true);
            }
            catch (Exception e)
            {
                errorsCounter++;
                AddHistory(message, message.Status, @"There was a database error while save the e-mail.: " + e.Message);
            }

            return new Status(false);
        }

        /// <summary>
        /// After the save, the history row the procedure reports is loaded and appended, so
        /// message.History matches the database.
        /// </summary>
        private void PerformSaveMessage(Message message, string statusMessage, string userName, string password, 
            string fromName, string fromAddress, string replyToName, string replyToAddress, string 
            smtpServer, short? smtpPort, bool? ssl, DataTable attachmetns, bool? passwordHashed, MessageStatus? status = null)
        {
            Guid? historyId = messagesDAL.SaveMessage(
            message.MailId, (byte)message.MessageType, message.EmailId,
            message.DateGenerated, fromName, fromAddress, replyToName, replyToAddress,
            message.Subject, message.MailBody, message.Html, message.ClientIP, message.Url,
            message.IsSent, message.IsAbandoned, userName, password, smtpServer, smtpPort, ssl,
            message.RecipientsMessageAddresses, attachmetns, (status == null) ? (byte?)null : (byte)status.Value, statusMessage, passwordHashed, message.SendAtDate, message.ResumptionDate);

            if (historyId != null)
            {
                MessageHistory messageHistory = messagesDAL.GetMessageHistory(historyId.Value);
                if (messageHistory != null)
                    message.History.Add(messageHistory);
            }
        }

        /// <summary>
        /// A lighter save that changes only the sent/abandoned flags and status; errors are counted
        /// and recorded as history, as in SaveMessage.
        /// </summary>
        public Status UpdateMessageStatus(Message message, MessageStatus? status = null, string statusMessage = null)
        {
            try
            {
                this.PerformUpdateMessageStatus(message, statusMessage, status);
                return new Status(true);
            }
            catch (Exception e)
            {
                errorsCounter++;
                AddHistory(message, message.Status, @"There was a database error while save the e-mail.: " + e.Message);
            }

            return new Status(false);
        }

        private void PerformUpdateMessageStatus(Message message, string statusMessage, MessageStatus? status = null)
        {
            Guid? historyId = messagesDAL.UpdateMessageStatus(
            message.MailId, message.IsSent, message.IsAbandoned, (status == null) ? (byte?)null : (byte)status.Value, statusMessage);

            if (historyId != null)
            {
                MessageHistory messageHistory = messagesDAL.GetMessageHistory(historyId.Value);
                if (messageHistory != null)
                    message.History.Add(messageHistory);
            }
        }

        /// <summary>
        /// Deletes through cms.Messages_Delete and returns a Status carrying the success audit, or
        /// a false Status with the failure audit and exception audit.
        /// </summary>
        public Status DeleteMessage(Guid messageId)
        {
            AuditEntry audit = null;
            AuditEntry sqlAudit = null;
            try
            {
                messagesDAL.DeleteMessage(messageId);
                audit = ApplicationContext.Current.AuditManager.Create(this, E_Delete_Message_Generic,
                                                                       string.Format(E_Delete_Message, messageId), AuditType.Success, null, messageId.ToString());
                CommonAuditManager.Instance.LogEntry(audit);
                return new Status(true, audit);
            }
            catch (Exception e)
            {
                errorsCounter++;
                sqlAudit = ApplicationContext.Current.AuditManager.LogException(e, this, messageId.ToString());
                audit = ApplicationContext.Current.AuditManager.Create(this, AUDIT_EMail, AUDIT_EMailFailed,
                    AuditType.Failure, null, messageId.ToString());
            }
            if (audit != null)
                CommonAuditManager.Instance.LogEntry(audit);
            return new Status(false, audit, sqlAudit);
        }

        /// <summary>
        /// Deletes a single attachment row by id, with the same audit and Status pattern as
        /// DeleteMessage.
        /// </summary>
        public Status DeleteMessageAttachment(Guid attachmentId)
        {
            AuditEntry audit = null;
            AuditEntry sqlAudit = null;
            try
            {
                messagesDAL.DeleteMessageAttachment(attachmentId);
                audit = ApplicationContext.Current.AuditManager.Create(this, E_Delete_Message_Attachment_Generic,
                                                                       string.Format(E_Delete_MessageAttachment, attachmentId), AuditType.Success, null, attachmentId.ToString());
                CommonAuditManager.Instance.LogEntry(audit);
                return new Status(true, audit);
            }
            catch (Exception e)
            {
                errorsCounter++;
                sqlAudit = ApplicationContext.Current.AuditManager.LogException(e, this, attachmentId.ToString());
                audit = ApplicationContext.Current.AuditManager.Create(this, AUDIT_Message_Attachment_Delete, string.Format(AUDIT_MessageAttachmentDeleteFailed, attachmentId),
                    AuditType.Failure, null, attachmentId.ToString());
            }
            if (audit != null)
                CommonAuditManager.Instance.LogEntry(audit);
            return new Status(false, audit, sqlAudit);
        }

        /// <summary>
        /// Adds one row per attachment, stamped with the mail's id. The columns match
        /// GetEmptyAttachmentsTable, whose column order must follow the cms.Message_Attachment
        /// type, because a DataTable sent as a table-valued parameter is matched by column
        /// position.
        /// </summary>
        private DataTable GetAttachmentsTable(Mail mail)
        {
            DataTable dtAttachments = GetEmptyAttachmentsTable();

            DataRow drAttachment;
            foreach (var att in mail.Attachements)
            {
                drAttachment = dtAttachments.NewRow();
                drAttachment["MAT_AttachmentId"] = att.AttachmentId;
                drAttachment["MAT_BodyReplacementTag"] = att.BodyReplacementTag;
                drAttachment["MAT_Content"] = att.Content;
                drAttachment["MAT_FileName"] = att.FileName;
                drAttachment["MAT_IsInternalContent"] = att.IsInternalContent;
                drAttachment["MAT_Name"] = att.Name;
                drAttachment["MAT_Type"] = att.Type;
                drAttachment["MSG_MessageId"] = mail.MailId;
                dtAttachments.Rows.Add(drAttachment);
            }

            return dtAttachments;
        }

        private static DataTable GetEmptyAttachmentsTable()
        {
            DataTable dtAttachments = new DataTable();
            dtAttachments.Columns.Add("MAT_AttachmentId");
            dtAttachments.Columns.Add("MSG_MessageId");
            dtAttachments.Columns.Add("MAT_Name");
            dtAttachments.Columns.Add("MAT_FileName");
            // Content is typed as SqlBinary to hold raw bytes; every other column uses the default
            // string type.
            dtAttachments.Columns.Add("MAT_Content", typeof(System.Data.SqlTypes.SqlBinary));
            dtAttachments.Columns.Add("MAT_Type");
            dtAttachments.Columns.Add("MAT_BodyReplacementTag");
            dtAttachments.Columns.Add("MAT_IsInternalContent");

            return dtAttachments;
        }

        /// <summary>
        /// The history record is built with a new id and the current time before the insert, so the
        /// out value is always assigned, even when the insert fails. On success the audit is
        /// returned in the Status and not written to the log here.
        /// </summary>
        private Status AddMessageHistory(Guid messageId, MessageStatus status, string statusMessage, bool lastSendInCycle, out MessageHistory messageHistory)
        {
            AuditEntry audit = null;
            AuditEntry sqlAudit = null;
            var historyId = Guid.NewGuid();
            messageHistory = new MessageHistory()
            {
                HistoryId = historyId,
                Status = status,
                Message = statusMessage,
                DateTime = DateTime.Now,
                LastTryInCycle = lastSendInCycle,
                ApplicationId = ApplicationID,
                ServerName = MachineName
            };
            try
            {
                messagesDAL.AddMessageHistory(messageHistory.HistoryId, messageId, (byte)messageHistory.Status, messageHistory.Message, messageHistory.DateTime.Value, messageHistory.LastTryInCycle,
                    messageHistory.ApplicationId, messageHistory.ServerName);
                audit = ApplicationContext.Current.AuditManager.Create(this, E_Save_Message_Generic,
                                                                       string.Format(E_Save_Message, messageId), AuditType.Success, null, historyId.ToString());
                return new Status(true, audit);
            }
            catch (Exception e)
            {
                errorsCounter++;
                sqlAudit = ApplicationContext.Current.AuditManager.LogException(e, this, messageId.ToString());
                audit = ApplicationContext.Current.AuditManager.Create(this, AUDIT_EMail, AUDIT_EMailFailed,
                    AuditType.Failure, null, messageId.ToString());
            }
            return new Status(false, audit, sqlAudit);
        }

        public List<Message> GetDequeuedMessages(byte messageType)
        {
            // Claims ids of one type using the cross-server age limit and the retry time, both in
            // seconds.
            var messageIds = messagesDAL.DequeueMessages(messageType, settings.AnotherServerOrAppIfOlderThanSeconds, settings.TimeToTrySendingAgainInSeconds);

            if (messageIds.Count == 0)
                return new List<Message>();
            else
            {
                // Messages and their attachments come from two queries. Each attachment is added
                // to the Mail whose id equals its MessageId.
                List<Message> messages = messagesDAL.GetMessages(messageIds);
                List<MailAttachment> attach = messagesDAL.GetMessagesAttachments(messageIds);
                foreach (MailAttachment mailAttachment in attach)
                {
                    var mail = messages.OfType<Mail>().FirstOrDefault(m => m.MailId == mailAttachment.MessageId);
                    mail.Attachements.Add(mailAttachment);
                }
                return messages;
            }
        }

        public List<Message> GetMessages(IEnumerable<Guid> messageIds)
        {
            return messagesDAL.GetMessages(messageIds);
        }

        public Message GetMessage(Guid messageId)
        {
            // Loads through the id list and returns null when the message is not found.
            return GetMessages(new Guid[] { messageId }).FirstOrDefault(m => m.MailId == messageId);
        }

        public DataTable GetAllMessages(int pageIndex, int pageSize, string sortColumn, SortOrder? order, string whereExp, out int totalRecords)
        {
            return messagesDAL.GetAllMessages(pageIndex, pageSize, sortColumn, order, whereExp, out totalRecords);
        }
       
        public List<MailAttachment> GetMessagesAttachments(IEnumerable<Guid> messageIds)
        {
            return messagesDAL.GetMessagesAttachments(messageIds);
        }

        public MailAttachment GetMessageAttachment(Guid attachmentId)
        {
            return messagesDAL.GetMessageAttachmentById(attachmentId);
        }

        #endregion

        /// <summary>
        /// Calls the data layer directly, with no ACL check and no audit, and leaves the template
        /// cache unchanged.
        /// </summary>
        public void DeleteServiceEMail(int eMailId, int userId, string login, int clientIp, bool permanent)
        {
            eMailsDAL.DeleteServiceEMail(eMailId, userId, login, clientIp, permanent);
        }
        #region IAuditable Members

        public bool MaintenanceModeEnabled
        {
            get
            {
                // True only when the app setting equals "True" ignoring case. A missing setting
                // compares as null and gives false.
                return string.Compare(ConfigurationManager.AppSettings["CMS.MaintenanceModeEnabled"], bool.TrueString, StringComparison.InvariantCultureIgnoreCase) == 0;
            }
        }

        public string AuditSourceName
        {
            get
            {
                return "EMailsManager";
            }
        }

        public string ItemID_Name
        {
            get
            {
                return "EMail ID";
            }
        }

        public string ItemName_Description
        {
            get
            {
                return "EMail Name";
            }
        }

        #endregion

        #region IDispatcherClient implementation

        /// <summary>
        /// The dispatcher path into the status refresh. It runs even while an SMTP pause makes
        /// QueueWorker return early, and shares the same throttle.
        /// </summary>
        void IDispatcherClient.RunTask()
        {
            UpdateSendingStatusIfNecessary();
        }

        TimeSpan IDispatcherClient.DispatchInterval
        {
            get
            {
                // Uses the same setting as the throttle in UpdateSendingStatusIfNecessary, so
                // dispatcher calls fall about one interval apart.
                return TimeSpan.FromSeconds(settings.UpdateSendingStatusIntervalInSeconds);
            }
        }
        #endregion
    }
}
