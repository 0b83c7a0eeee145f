namespace Obrovio.Common.Security.ACLs
{
    /// <summary>
    /// Default ACLManager class
    /// </summary>
    public class ACLManager : Singleton<CommonACLManager>
    {

    }
}
