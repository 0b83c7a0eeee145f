/*
 * Represents an OAuth access or refresh token and converts it to and from a transport string of
 * the form "<base64 client id>.<encrypted XML>". Factory methods fill in the fields.
 * ToBase64String serializes the token with XmlSerializer and encrypts it through the membership
 * provider, using the client's shared secret when one exists and the machine key otherwise.
 * GetFromEncryptedBase64 reverses these steps: it decodes the client id from the prefix, looks up
 * the same secret, decrypts and deserializes. It then sets the client id from the prefix. Equality
 * and hashing use the same six data fields.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

using Obrovio.Common.Enums;
using Obrovio.Common.Security.Auditing;
using Obrovio.Common.Security.UsersAccountsAuthorities;

namespace Obrovio.Common.Security.OAuth
{
    [Serializable]
    public class OAuthToken : IAuditable
    {
        /// <summary>
        /// NonSerialized affects only binary serialization. XmlSerializer still writes the public
        /// ClientId property, and GetToken overwrites it after reading.
        /// </summary>
        [NonSerialized]
        private string clientId;

        /// <summary>
        /// One key source shared by every token, so the machine key is looked up once and then
        /// reused.
        /// </summary>
        private static readonly MachineKeyCrypto OAuthTokenCrypto = new MachineKeyCrypto();

        public int? UserId { get; set; }
        public string UserName { get; set; }
        public string ClientId { get { return clientId; } set { clientId = value; } }
        /// <summary>
        /// Stored as ticks. Reading always gives a Local-kind value, so a UTC value assigned here
        /// comes back labelled Local with the same ticks.
        /// </summary>
        public DateTime ExpirationDate
        {
            get { return new DateTime(ExpirationDateTicks, DateTimeKind.Local); }
            set { ExpirationDateTicks = value.Ticks; }
        }
        public long ExpirationDateTicks { get; set; }
        public OAuthTokenType TokenType { get; set; }
        public string AccountType { get; set; }

        /// <summary>
        /// Compared against the local clock, to match the Local kind that ExpirationDate returns.
        /// </summary>
        public bool IsExpired
        {
            get { return ExpirationDate < DateTime.Now; }
        }

        public override int GetHashCode()
        {
            // Multiply-add over the same fields that Equals compares, so equal tokens get equal
            // hashes. Null strings contribute 0.
            int hash = 17;
            hash = hash * 23 + UserId.GetHashCode();
            hash = hash * 23 + (UserName != null ? UserName.GetHashCode() : 0);
            hash = hash * 23 + (ClientId != null ? ClientId.GetHashCode() : 0);
            hash = hash * 23 + ExpirationDate.GetHashCode();
            hash = hash * 23 + TokenType.GetHashCode();
            hash = hash * 23 + (AccountType != null ? AccountType.GetHashCode() : 0);

            return hash;
        }

        /// <summary>
        /// Field-by-field equality. Strings compare ordinally and are case-sensitive, and
        /// ExpirationDate compares ticks only, ignoring kind.
        /// </summary>
        public bool Equals(OAuthToken value)
        {
            if (value == null)
            {
                return false;
            }
            
            if ((object)this == (object)value)
            {
                return true;
            }

            return UserId == value.UserId 
                && UserName == value.UserName 
                && ClientId == value.ClientId 
                && ExpirationDate == value.ExpirationDate 
                && TokenType == value.TokenType 
                && AccountType == value.AccountType;
        }

        public override bool Equals(object obj)
        {
            var value = obj as OAuthToken;
            if (value == null)
            {
                return false;
            }

            return Equals(value);
        }        

        #region IAuditable

        public string AuditSourceName
        {
            get { return this.GetType().Name; }
        }

        public string ItemID_Name
        {
            get { return String.Empty; }
        }

        public string ItemName_Description
        {
            get { return "Client ID"; }
        }
        #endregion

        /// <summary>
        /// Builds both tokens for one login. The refresh token gets the caller's expiration, and
        /// the access token gets the fixed 20-minute lifetime.
        /// </summary>
        public static CreateOAuthTokenResponse CreateRefreshToken(int? userId, string userName, UsersExternalAuthenticationClients client, string accountType, string deviceId, DateTime expirationDate)
        {
            OAuthToken refreshToken = OAuthToken.CreateRefreshToken(userId, userName, client, accountType, expirationDate);
            OAuthToken accessToken = OAuthToken.CreateAccessToken(userId, userName, client, accountType);

            var response = new CreateOAuthTokenResponse();
            response.RefreshToken = refreshToken;
            response.AccessToken = accessToken;

            return response;
        }

        /// <summary>
        /// A null client or client id becomes an empty client id, and a null user name becomes
        /// empty. An empty client id later makes ToBase64String use the machine key and leave the
        /// prefix empty. accountType is stored as given.
        /// </summary>
        public static OAuthToken CreateAccessToken(int? userId, string userName, UsersExternalAuthenticationClients client, string accountType)
        {
            string clientId = null;

            if (client != null)
            {
                clientId = client.ClientId;
            }

            clientId = clientId ?? "";
            userName = userName ?? "";

            OAuthToken token = new OAuthToken();
            token.UserId = userId;
            token.UserName = userName;
            token.ClientId = clientId;
            // Access tokens always expire 20 minutes after creation. For example, one created at
            // 10:00 local time expires at 10:20.
            token.ExpirationDate = DateTime.Now.Add(TimeSpan.FromMinutes(20));
            token.TokenType = OAuthTokenType.AccessToken;
            token.AccountType = accountType;

            return token;
        }

        public static OAuthToken CreateRefreshToken(int? userId, string userName, UsersExternalAuthenticationClients client, string accountType, DateTime expirationDate)
        {
            string clientId = null;

            if (client != null)
            {
                clientId = client.ClientId;
            }

            clientId = clientId ?? "";
            userName = userName ?? "";

            OAuthToken token = new OAuthToken();
            token.UserId = userId;
            token.UserName = userName;
            token.ClientId = clientId;
            // Unlike access tokens, the lifetime of a refresh token is chosen by the caller.
            token.ExpirationDate = expirationDate;
            token.TokenType = OAuthTokenType.RefreshToken;
            token.AccountType = accountType;

            return token;
        }

        /// <summary>
        /// Splits at the first dot. The text before it is the base64 UTF-8 client id and may be
        /// empty; for example, "YWJj.XYZ" gives the client id "abc". Returns null when there is no
        /// dot or the dot is the last character. An invalid base64 prefix throws FormatException
        /// from Convert.
        /// </summary>
        public static OAuthToken GetFromEncryptedBase64(string encryptedBase64String)
        {
            int delimeterIndex = encryptedBase64String.IndexOf('.');
            if (delimeterIndex < 0)
            {
                return null;
            }
            
            if (delimeterIndex == encryptedBase64String.Length - 1)
            {
                return null;
            }            

            string clientIdBase64 = encryptedBase64String.Substring(0, delimeterIndex);

            string client_id = "";
            if (!string.IsNullOrWhiteSpace(clientIdBase64))
            {
                client_id = Encoding.UTF8.GetString(Convert.FromBase64String(clientIdBase64));
            }

            string sharedSecret = null;
            // With no client id, sharedSecret stays null and GetToken falls back to the machine
            // key. This matches how ToBase64String encrypts a token with an empty ClientId.
            if (!string.IsNullOrWhiteSpace(client_id))
            {
                sharedSecret = ApplicationContext.Current.MembershipProvider.GetSharedSecret(client_id);
            }

            string base64EncryptedPart = encryptedBase64String.Substring(delimeterIndex + 1);

            return GetToken(client_id, sharedSecret, base64EncryptedPart);
        }

        private static OAuthToken GetToken(string client_id, string sharedSecret, string base64EncryptedPart)
        {
            byte[] bytes;
            try
            {
                // The key chosen here must match GetEncryptedPartBase64String: the client's
                // non-blank shared secret if there is one, otherwise the machine key string.
                if (!String.IsNullOrWhiteSpace(sharedSecret))
                {
                    bytes = ApplicationContext.Current.MembershipProvider.DecryptBytes(base64EncryptedPart, sharedSecret);
                }
                else
                {
                    bytes = ApplicationContext.Current.MembershipProvider.DecryptBytes(base64EncryptedPart, OAuthTokenCrypto.MachineKey);
                }
            }
            catch (CryptographicException)
            {
                // Only CryptographicException is audited, together with the client id and the
                // rejected text. It is then rethrown, so callers still see the failure.
                var fmsg = !String.IsNullOrWhiteSpace(sharedSecret) ? " (using shared secret)" : String.Empty;
                var ae = ApplicationContext.Current.AuditManager.Create(new OAuthToken(), "Decrypt token", $"Failed to decrypt token{fmsg}: {base64EncryptedPart}", AuditType.Exception, null, client_id);
                ApplicationContext.Current.AuditManager.LogEntry(ae);
                throw;
            }

            using (MemoryStream stream = new MemoryStream(bytes))
            {
                OAuthToken userToken = new XmlSerializer(typeof(OAuthToken)).Deserialize(stream) as OAuthToken;
                // The prefix client id replaces whatever ClientId the XML held, so the outer
                // prefix decides which client the token belongs to.
                userToken.clientId = client_id;
                return userToken;
            }
        }

        public string ToBase64String()
        {
            // A blank ClientId gives an empty prefix, as in ".xyz", which GetFromEncryptedBase64
            // reads back as having no client.
            return String.Format("{0}.{1}", string.IsNullOrWhiteSpace(ClientId) ? "" : Convert.ToBase64String(Encoding.UTF8.GetBytes(ClientId)), GetEncryptedPartBase64String());
        }

        /// <summary>
        /// Zakóduje strukturu objektu do Base64 stringu
        /// </summary>
        /// <returns></returns>
        private string GetEncryptedPartBase64String()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // XmlSerializer writes public read/write properties, so both ExpirationDate and
                // ExpirationDateTicks go into the XML.
                new XmlSerializer(this.GetType()).Serialize(ms, this);

                if (!String.IsNullOrWhiteSpace(ClientId))
                {
                    string sharedSecret = ApplicationContext.Current.MembershipProvider.GetSharedSecret(ClientId);
                    // A client with no stored secret falls back to the machine key, which is the
                    // same rule GetToken follows when decrypting.
                    if (!String.IsNullOrWhiteSpace(sharedSecret))
                    {
                        return ApplicationContext.Current.MembershipProvider.EncryptBytes(ms.ToArray(), sharedSecret);
                    }
                }

                return ApplicationContext.Current.MembershipProvider.EncryptBytes(ms.ToArray(), OAuthTokenCrypto.MachineKey);
            }
        }

        /// <summary>
        /// Produces hash(Base64 encoded TOKEN XML) and returns hash as Base64 encoded UTF-8 string
        /// </summary>
        /// <returns></returns>
        public string GetBase64Hash()
        {
            return ApplicationContext.Current.MembershipProvider.ComputeSHA512(this.ToBase64String());
        }
    }
}
