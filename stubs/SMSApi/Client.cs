// Replacement for the SMSApi client library (not served): the account an SMS is sent with, and the
// factory of send actions. The gateway's address is the SMSAPI_URL setting (environment), by
// default the public SMSApi gateway.
using System;
using System.Security.Cryptography;
using System.Text;

namespace SMSApi.Api
{
    public class Client
    {
        public Client(string username)
        {
            Username = username;
        }

        internal string Username { get; }

        /// <summary>
        /// The MD5 hash (hex) of the password, the form the gateway takes it in.
        /// </summary>
        internal string PasswordHash { get; private set; }

        internal static string GatewayUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("SMSAPI_URL");
                return string.IsNullOrEmpty(url) ? "https://api.smsapi.pl/" : url;
            }
        }

        public void SetPasswordHash(string passwordHash)
        {
            PasswordHash = passwordHash;
        }

        public void SetPasswordRAW(string password)
        {
            PasswordHash = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty)));
        }
    }

    public class SMSFactory
    {
        private readonly Client client;

        public SMSFactory(Client client)
        {
            this.client = client;
        }

        public Action.SMSSend ActionSend(string to, string text)
        {
            return new Action.SMSSend(client).SetTo(to).SetText(text);
        }
    }
}
