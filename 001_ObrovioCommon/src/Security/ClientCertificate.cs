/*
 * Holds the details of a client certificate. The parameterless constructor leaves every field to
 * be set by hand, while the row constructor fills a subset from database columns prefixed USC_.
 * ToString renders the subject, validity range, issuer and serial number on three lines.
 */
using System;
using System.Data;

namespace Obrovio.Common.Security
{
    public class ClientCertificate
    {

        public byte[] BinaryIssuer { get; set; }
        public int CertEncoding { get; set; }
        public byte[] Certificate { get; set; }
        public string Cookie { get; set; }
        public int Flags { get; set; }
        public bool IsPresent { get; set; }
        public string Issuer { get; set; }
        public bool IsValid { get; set; }
        public int KeySize { get; set; }
        public byte[] PublicKey { get; set; }
        public int SecretKeySize { get; set; }
        public string SerialNumber { get; set; }
        public string ServerIssuer { get; set; }
        public string ServerSubject { get; set; }
        public string Subject { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidUntil { get; set; }

        /// <summary>
        /// Reads only seven columns, so the byte-array, encoding, flag, server and IsValid
        /// properties keep their defaults. A DBNull text column becomes an empty string, but
        /// Convert throws on DBNull, so KeySize, ValidFrom and ValidUntil must hold values.
        /// </summary>
        public ClientCertificate(DataRow dr)
        {
            SerialNumber = dr["USC_SerialNumber"].ToString();
            Cookie = dr["USC_Cookie"].ToString();
            Issuer = dr["USC_Issuer"].ToString();
            KeySize = Convert.ToInt32(dr["USC_KeySize"]);
            Subject = dr["USC_Subject"].ToString();
            ValidFrom = Convert.ToDateTime(dr["USC_ValidFrom"]);
            ValidUntil = Convert.ToDateTime(dr["USC_ValidUntil"]);
            // Only row-built instances are marked present; the parameterless constructor leaves
            // IsPresent false.
            IsPresent = true;
        }

        public ClientCertificate() { }

        public override string ToString()
        {
            // The dates are formatted with the current culture.
            return $"{Subject}\n{ValidFrom}-{ValidUntil}; {Issuer}\n{SerialNumber}";
        }

    }
}
