using System.Data;
using Obrovio.Common.Security;
using Obrovio.Common.Security.UserRowVersions;

namespace Obrovio.Common.Tests;

public class SecurityTests
{
    [Fact]
    public void AesEncryptRoundTrip()
    {
        var provider = new MembershipProvider("", "tests", 1);
        string encrypted = provider.Encrypt("tajne hasło", "klucz");

        // The round trip includes the non-ASCII 'ł', and decrypting needs the same key.
        Assert.NotEqual("tajne hasło", encrypted);
        Assert.Equal("tajne hasło", provider.Decrypt(encrypted, "klucz"));
    }

    [Fact]
    public void CurrentVersionHashIsCheckedWithoutUpgrade()
    {
        TestContext.Ensure();
        var versions = new UserRowVersions();
        const string salt = "sol-12345678";
        // The row already holds the current version, so a matching password needs no rewrite and
        // no database.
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
        // A version 1 hash is the SHA-256 of the password followed by the salt.
        var user = User(1, ApplicationContext.Current.MembershipProvider.ComputeSHA256("Haslo123!" + salt), salt);

        // The wrong password is tried first, since it fails before any database call.
        Assert.False(versions.CheckPasswordUpdateVersion("Haslo124!", ref user));
        // A matching version 1 hash goes on to store the version 2 hash: the database call fails
        // here, as no connection string is configured.
        Assert.Throws<InvalidOperationException>(() => versions.CheckPasswordUpdateVersion("Haslo123!", ref user));
    }

    /// <summary>
    /// Every column starts as DBNull. Only those the password check relies on are filled in.
    /// </summary>
    static MembershipUser User(int rowVersion, string hash, string salt)
    {
        var table = new DataTable();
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
        // The delegates keep the user off the database: the first returns nothing, and the second
        // hands back the value it is given.
        return new MembershipUser(1, "", row, id => null, (id, value, userId, x) => value);
    }
}
