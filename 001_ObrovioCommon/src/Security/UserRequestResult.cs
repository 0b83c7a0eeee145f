/*
 * Holds one password reset request: the user, contact details, three request GUIDs, an expiry time
 * and a reset link.
 */
using System;

namespace Obrovio.Common.Security
{
    public struct UserRequestResult
    {
        public int UserId;
        public Guid UserResetRequestId;
        public Guid UserResetRequestId2;
        public Guid UserResetRequestId3;
        public DateTime ValidTo;
        public string UserName;
        public string EMail;
        public string IP;
        private bool _isnotempty;
        private string resetLink;

        public UserRequestResult(int userId, string userName, string email, string ip, Guid userResetRequestId, Guid userResetRequestId2, Guid userResetRequestId3, DateTime validTo)
        {
            UserId = userId;
            UserName = userName;
            EMail = email;
            IP = ip;
            UserResetRequestId = userResetRequestId;
            UserResetRequestId2 = userResetRequestId2;
            UserResetRequestId3 = userResetRequestId3;
            ValidTo = validTo;
            // A user id of 0 marks the result empty, as does a default instance, whose flag is
            // false.
            _isnotempty = userId != 0;
            resetLink = string.Empty;
        }

        public string ResetQueryString
        {
            get
            {
                // Each GUID's ToString gives 36 characters with four hyphens, so removing the
                // hyphens leaves 3 × 32 = 96 hex digits.
                string query = UserResetRequestId.ToString() + UserResetRequestId2.ToString() + UserResetRequestId3.ToString();
                return query.Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Stores the link and returns it; because this is a struct, calling it on a copy leaves
        /// the original unchanged.
        /// </summary>
        public string SetNewResetLink(string newLink) => resetLink = newLink;

        public bool IsEmpty
        {
            get { return !_isnotempty; }
        }

        public string ResetLink
        {
            get { return resetLink; }
            set { resetLink = value; }
        }
    }
}
