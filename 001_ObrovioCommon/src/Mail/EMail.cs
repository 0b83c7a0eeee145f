/*
 * Holds one stored e-mail record (id, name, description, subject and Mail text) and works out the
 * access-control entry that applies to it for a user. A record comes either from the parameterless
 * constructor's placeholder values or from a data row with SEM_-prefixed columns. The ACL lookup
 * goes through the application's ACL manager and falls back to the EMailsManager default entry
 * when no entry is found.
 */
using System;
using Obrovio.Common.Security;
using System.Data;
using Obrovio.Common.Security.ACLs;

namespace Obrovio.Common.Mail
{
    public class EMail
    {
        public EMail()
        {
            EMailId = 0;
            Name = "---";
            Description = String.Empty;
            Subject = String.Empty;
            Mail = String.Empty;
        }
        /// <summary>
        /// A DBNull in the text columns becomes an empty string through ToString, but the id column
        /// is cast directly and must hold an int.
        /// </summary>
        internal EMail(DataRow dr)
        {
            EMailId = (int)dr[C_EMailId];
            Name = dr[C_Name].ToString();
            Description = dr[C_Description].ToString();
            Subject = dr[C_Subject].ToString();
            Mail = dr[C_Mail].ToString();
        }

        const string C_EMailId = "SEM_EMailId";
        const string C_Name = "SEM_Name";
        const string C_Description = "SEM_Description";
        const string C_Subject = "SEM_Subject";
        const string C_Mail = "SEM_EMail";

        int _EMailId;

        string _Name;

        string _Desc;

        string _Subject;

        string _Mail;

        public int EMailId
        {
            get { return _EMailId; }
            set { _EMailId = value; }
        }
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public string Description
        {
            get { return _Desc; }
            set { _Desc = value; }
        }
        public string Subject
        {
            get { return _Subject; }
            set { _Subject = value; }
        }
        public string Mail
        {
            get { return _Mail; }
            set { _Mail = value; }
        }
        public ACLEntry GetACLEntry()
        {
            MembershipUser user = ApplicationContext.Current.MembershipProvider.GetUser();
            return GetACLEntry(user);
        }
        public ACLEntry GetACLEntry(MembershipUser mu)
        {
            ACLEntry aclEntrynew;

            // Without a user, the lookup uses a single role id of 0, the default value in the
            // one-element array.
            var roleIds = mu != null ? mu.RoleIDs : new int[1];
            if (ApplicationContext.Current.ACLManager.GetACLEntry((byte)ACLType.EMail, EMailId, ApplicationContext.Current.ApplicationID, roleIds, out aclEntrynew))
                return aclEntrynew;
            else
                return Singleton<EMailsManager>.Instance.GetDefaultACLEntry(mu);
        }
    }
}
