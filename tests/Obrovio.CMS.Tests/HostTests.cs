/*
 * Checks that a failed start still leaves its configuration readable. The CMS context's SQL Server
 * is at a closed port, so `ApplicationConfiguration.Init` throws `SqlException`, yet the test
 * expects `Current` to carry the values from the arguments.
 */
using Microsoft.Data.SqlClient;
using Xunit;

namespace Obrovio.CMS.Tests;

public class HostTests
{
    [Fact]
    public void StartMakesApplicationConfiguration()
    {
        CmsContext.Ensure();
        var args = new ConfigurationEventArgs(false, new List<string> { "/api/" }) { UseACLs = false, DefaultLCID = 1033 };

        // The settings half of the start needs the host's SQL Server.
        Assert.ThrowsAny<SqlException>(() => ApplicationConfiguration.Init(args));

        // Read after the throw, so these values must be stored before the database step fails.
        var current = ApplicationConfiguration.Current;
        Assert.NotNull(current);
        Assert.False(current.UseACLs);
        Assert.Equal(1033, current.DefaultLCID);
        Assert.Equal(new[] { "/api/" }, current.ExceptionList);
    }
}
