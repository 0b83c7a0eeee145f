/*
 * Event data for checking a password. The constructor fixes the user name, password and new-user
 * flag, and a handler may set Cancel and attach an exception through FailureInformation.
 */
using System;

namespace Obrovio.Common.Security
{
    public sealed class ValidatePasswordEventArgs : EventArgs
    {
        private string _userName;
        private string _password;
        private bool _isNewUser;
        private bool _cancel;
        private Exception _failureInformation;

        public bool Cancel
        {
            get
            {
                return this._cancel;
            }
            set
            {
                this._cancel = value;
            }
        }

        /// <summary>
        /// Null until a handler assigns it.
        /// </summary>
        public Exception FailureInformation
        {
            get
            {
                return this._failureInformation;
            }
            set
            {
                this._failureInformation = value;
            }
        }

        public bool IsNewUser
        {
            get
            {
                return this._isNewUser;
            }
        }

        public string Password
        {
            get
            {
                return this._password;
            }
        }

        public string UserName
        {
            get
            {
                return this._userName;
            }
        }

        /// <summary>
        /// Cancel starts false and FailureInformation stays null; the other three values cannot
        /// change afterwards.
        /// </summary>
        public ValidatePasswordEventArgs(string userName, string password, bool isNewUser)
        {
            this._userName = userName;
            this._password = password;
            this._isNewUser = isNewUser;
            this._cancel = false;
        }
    }
}
