/*
 * Outcome of saving an ACL: negative values are failures, 0 is unknown, 1 is an updated ACL and 2
 * is a new one.
 */
namespace Obrovio.Common.Security.ACLs
{
    public enum ACLSaveStatus
	{
		Error =-1,
        UserNotFound = -2 ,
		Unknown = 0,
		NewACL = 2,
		ACLUpdated = 1
    }
}
