using Microsoft.Data.SqlClient;
using Obrovio.CMS.DAL;
using Obrovio.Common.DAL;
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

        var current = ApplicationConfiguration.Current;
        Assert.NotNull(current);
        Assert.False(current.UseACLs);
        Assert.Equal(1033, current.DefaultLCID);
        Assert.Equal(new[] { "/api/" }, current.ExceptionList);
    }

    public static TheoryData<string, Action> DataCalls => new()
    {
        { "null delegate", () => UniformDatabaseAccess<CmsDAL>.Instance.Attachments_Remove(1, 1, "u", 0, "loc", DateTime.Now, false) },
        { "(cmd, result)", () => UniformDatabaseAccess<CmsDAL>.Instance.TreeItems_Copy(1, 2, null) },
        { "r => (int)r[0]", () => UniformDatabaseAccess<CmsDAL>.Instance.UsersSessions_Update(Guid.NewGuid(), DateTime.Now) },
        { "SQL text alone", () => UniformDatabaseAccess<CmsDAL>.Instance.Sites_GetAll() },
    };

    [Theory]
    [MemberData(nameof(DataCalls))]
    public void DataCallReachesSqlClient(string form, Action call)
    {
        CmsContext.Ensure();
        Assert.NotNull(form);
        Assert.Throws<SqlException>(call);
    }
}
