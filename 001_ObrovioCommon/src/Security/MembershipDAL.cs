/*
 * Exposes membership data access through UniformDatabaseAccess, adding no members.
 */
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security {
	public class MembershipDAL : UniformDatabaseAccess<MembershipDALBase> {
	}
}
