/*
 * Names UniformDatabaseAccess over RoleDALBase, adding only a public parameterless constructor.
 */
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security
{
    public class RoleDAL : UniformDatabaseAccess<RoleDALBase>
    {
        public RoleDAL() { }
    }
}
