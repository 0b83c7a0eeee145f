namespace Obrovio.Common.Security.ACLs
{
    /// <summary>
    /// Object types of ACL entries; the values are stored as bytes.
    /// </summary>
    public enum ACLType : byte
    {
        EMail = 4
    }
}
