/*
 * Tests password and sign-in code: encryption with a key, password hashes checked by the user's
 * row version, and client-credential and external-authority calls made to a loopback HTTP endpoint
 * whose answers each test scripts. Endpoint serves those answers on a background loop until it is
 * disposed, and User builds a MembershipUser from a one-row DataTable holding only the fields the
 * password checks read.
 */
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Obrovio.Common.Enums;
using Obrovio.Common.Security;
using Obrovio.Common.Security.UserRowVersions;
using Obrovio.Common.Security.UsersAccountsAuthorities;

namespace Obrovio.Common.Tests;

public class SecurityTests
{
    [Fact]
    public void AesEncryptRoundTrip()
    {
        var provider = new MembershipProvider("", "tests", 1);
        string encrypted = provider.Encrypt("tajne hasło", "klucz");

        // The ciphertext must differ from the text, and decrypting with the same key must give the
        // text back.
        Assert.NotEqual("tajne hasło", encrypted);
        Assert.Equal("tajne hasło", provider.Decrypt(encrypted, "klucz"));
    }

    [Fact]
    public void CurrentVersionHashIsCheckedWithoutUpgrade()
    {
        TestContext.Ensure();
        var versions = new UserRowVersions();
        const string salt = "sol-12345678";
        // The user is stored at the current row version with a hash made the way new users get
        // theirs, so the right password passes and a one-character change fails.
        var user = User(UserRowVersions.CurrentUserRowVersionNumber, versions.ComputePasswordHashForNewUser("Haslo123!", salt), salt);

        Assert.True(versions.CheckPasswordUpdateVersion("Haslo123!", ref user));
        Assert.False(versions.CheckPasswordUpdateVersion("Haslo124!", ref user));
    }

    [Fact]
    public void Version1HashIsCheckedThenUpgraded()
    {
        TestContext.Ensure();
        var versions = new UserRowVersions();
        const string salt = "sol-12345678";
        // The version 1 hash is the SHA-256 of the password followed by the salt; a wrong password
        // is refused before any upgrade is tried.
        var user = User(1, ApplicationContext.Current.MembershipProvider.ComputeSHA256("Haslo123!" + salt), salt);

        Assert.False(versions.CheckPasswordUpdateVersion("Haslo124!", ref user));
        // A matching version 1 hash goes on to store the version 2 hash: the database call fails
        // here, as no connection string is configured.
        Assert.Throws<InvalidOperationException>(() => versions.CheckPasswordUpdateVersion("Haslo123!", ref user));
    }

    [Fact]
    public void ClientCredentialsAreAskedForAgainAfterAFailedAttemptAndKeptOnceHeld()
    {
        int logins = 0;
        // The first login request gets a 502 with an HTML body and every later one a token valid
        // for 3600 seconds; logins counts the requests.
        using var endpoint = new Endpoint(path => ++logins == 1 ? (502, "<html>Bad Gateway</html>") : (200, "{\"access_token\":\"t\",\"expires_in\":3600}"));
        var authentication = new ClientCredentialsAuthentication("klient", "sekret", endpoint.Url);

        Assert.False(authentication.TryValidateUsingClientCredentials(out _));
        Assert.True(authentication.TryValidateUsingClientCredentials(out var token));
        Assert.Equal("t", token);
        // The third call succeeds with no new request, as logins staying at 2 shows, so the token
        // from the second call is reused.
        Assert.True(authentication.TryValidateUsingClientCredentials(out _));
        Assert.Equal(2, logins);
    }

    [Fact]
    public void AUserTheAuthorityDoesNotKnowIsNotCreated()
    {
        // Only the token request, whose path ends in single-step-default-scope, is answered; every
        // other path gets a 404 with an empty body, and CreateUser is then expected to return
        // null.
        using var endpoint = new Endpoint(path => path.EndsWith("single-step-default-scope") ? (200, "{\"access_token\":\"t\",\"expires_in\":3600}") : (404, ""));
        var authority = new ExternalCmsAuthority(new UsersAccountAuthorities { Name = "zewnętrzny", Endpoint = endpoint.Url, ClientId = "klient", ClientSecret = "sekret" });

        Assert.Null(Singleton<UserAccountsCopier>.Instance.CreateUser("nieznany", "Haslo123!", authority));
    }

    // A refused sign-in fails with the error the service names; an unknown name, or a body that
    // is not JSON, fails as server_error.
    [Fact]
    public void ARefusedSignInFailsWithTheErrorTheServiceNamesOrAsAServerError()
    {
        // Answers are dequeued in request order, whatever the path: the named error
        // invalid_password, an error name with no matching result, then a 502 with HTML.
        var answers = new Queue<(int, string)>(new[] { (400, "{\"error\":\"invalid_password\"}"), (400, "{\"error\":\"nieznany\"}"), (502, "<html>Bad Gateway</html>") });
        using var endpoint = new Endpoint(path => answers.Dequeue());
        var authority = new ExternalCmsAuthority(new UsersAccountAuthorities { Name = "zewnętrzny", Endpoint = endpoint.Url, ClientId = "klient", ClientSecret = "sekret" });

        Assert.Equal(AuthenticationResult.invalid_password, authority.ValidateUser("jan", "zle", out _));
        Assert.Equal(AuthenticationResult.server_error, authority.ValidateUser("jan", "zle", out _));
        Assert.Equal(AuthenticationResult.server_error, authority.ValidateUser("jan", "zle", out _));
    }

    /// <summary>An HTTP endpoint on a loopback port, answering each request by its path.</summary>
    sealed class Endpoint : IDisposable
    {
        readonly HttpListener listener = new();

        public Endpoint(Func<string, (int Status, string Body)> answer)
        {
            // Binding to port 0 lets the system pick a free port, which is read and released so
            // HttpListener can take it for the prefix.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
            free.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    // Requests are served one at a time; the answer delegate gets only the URL
                    // path, and its body is sent as UTF-8 with a JSON content type, whatever the
                    // body holds.
                    var context = await listener.GetContextAsync();
                    var (status, body) = answer(context.Request.Url.AbsolutePath);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public void Dispose() => listener.Close();
    }

    static MembershipUser User(int rowVersion, string hash, string salt)
    {
        var table = new DataTable();
        // Every column is typed object and set to DBNull below, so only the fields assigned
        // afterwards carry values.
        foreach (var column in ("USR_Login USR_UserId USR_Email USR_PasswordQuestion USR_Comment USR_IsApproved USR_IsLockedOut " +
            "USR_CreationDate USR_LastLoginDate USR_LastActivityDate USR_LastPasswordChangedDate USR_LastLockedOutDate USR_Guid " +
            "USR_Password USR_PasswordSalt USR_PasswordAnswer USR_PasswordChangedCount USR_RequirePasswordChange " +
            "USR_PasswordNeverExpires USR_FailedPasswordAttemptCount USR_FailedPasswordAnswerAttemptCount " +
            "USR_FailedTokenAttemptCount USR_TokenRequestsCount USR_LoginCount USR_RowVersion USR_MobilePhone USR_ExternalId " +
            "USR_ExternalLogin USR_ExternalEmail UAA_UserAccountAuthorityId UserAccountAuthorityName " +
            "USR_FailedPasswordAttemptWindowStart USR_FailedPasswordAnswerAttemptWindowStart USR_FailedTokenAttemptWindowStart " +
            "USR_TokenRequestsWindowStart USR_DefaultRoleId DateModified Roles Attributes").Split(' '))
            table.Columns.Add(column, typeof(object));
        var row = table.NewRow();
        foreach (DataColumn column in table.Columns)
            row[column] = DBNull.Value;
        row["USR_Login"] = "jan";
        row["USR_UserId"] = 1;
        row["USR_IsApproved"] = true;
        row["USR_IsLockedOut"] = false;
        row["USR_CreationDate"] = row["USR_LastActivityDate"] = DateTime.Now;
        row["USR_Guid"] = Guid.NewGuid();
        row["USR_PasswordChangedCount"] = 0;
        row["USR_RowVersion"] = rowVersion;
        row["USR_Password"] = hash;
        row["USR_PasswordSalt"] = salt;
        // The two delegates return null and pass the value through unchanged.
        return new MembershipUser(1, "", row, id => null, (id, value, userId, x) => value);
    }
}
