/*
 * Reads the first uncompleted web-call id from a scalar database function and defines the result
 * codes for renaming a path.
 */
using Microsoft.Data.SqlClient;

using Obrovio.Common.DAL;
using Obrovio.Common.Security;
using Obrovio.Common.Communication;

namespace Obrovio.CMS.DAL {
  internal partial class CmsDAL : UniformDatabaseAccess<CmsDAL> {
    internal object WebCalls_GetFirstUncompletedId() {
      // A SELECT of a scalar function returns one row, so a NULL result comes back as
      // DBNull.Value.
      return ExecuteCommand<object>("select [cms].[WebCalls_GetFirstUncompletedId]()", cmd => cmd.ExecuteScalar());
    } // End Method:  WebCalls_GetFirstUncompletedId

    internal enum RenamePathResult {
      OK = 1,
      PathNotChanged = 0,
      NotFound = -1,
      PathAlreadyInUse = -2,
      OtherError = -3,
    }
  }
}
