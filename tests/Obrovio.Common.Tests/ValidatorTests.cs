/*
 * Table tests for the IBAN, e-mail, Polish mobile number and identity document validators, and for
 * country lookup by code.
 */
using Obrovio.Common.Globalization;
using Obrovio.Common.Validation;

namespace Obrovio.Common.Tests;

public class ValidatorTests
{
    /// <summary>
    /// Spaces and a missing country prefix are accepted. A changed last digit fails the check, and
    /// so does a number one digit short.
    /// </summary>
    [Theory]
    [InlineData("PL61 1090 1014 0000 0712 1981 2874", true)]
    [InlineData("61109010140000071219812874", true)]
    [InlineData("PL61 1090 1014 0000 0712 1981 2875", false)]
    [InlineData("PL61 1090 1014 0000 0712 1981 287", false)]
    public void Iban(string iban, bool valid) => Assert.Equal(valid, IBANValidator.EvaluateIsValid(iban));

    [Theory]
    [InlineData("jan.kowalski@example.com", true)]
    [InlineData("jan@example", false)]
    [InlineData("jan kowalski@example.com", false)]
    public void EMail(string email, bool valid) => Assert.Equal(valid, EMailValidator.IsValidEmail(email));

    /// <summary>
    /// Nine digits, optionally with +48, pass. A leading 1 fails, and so do eight digits.
    /// </summary>
    [Theory]
    [InlineData("600123456", true)]
    [InlineData("+48600123456", true)]
    [InlineData("100123456", false)]
    [InlineData("60012345", false)]
    public void PolishMobileNumber(string number, bool valid) => Assert.Equal(valid, PolishMobilePhoneNumberValidator.IsValid(number));

    /// <summary>
    /// Case does not matter; one changed letter or digit makes the number invalid.
    /// </summary>
    [Theory]
    [InlineData("ABA300000", true)]
    [InlineData("aba300000", true)]
    [InlineData("ABA400000", false)]
    [InlineData("ABA30000X", false)]
    public void IdentityDocument(string id, bool valid) => Assert.Equal(valid, IdentityDocumentsValidation.EvaluateIsValid(id));

    [Theory]
    [InlineData("pl", "Poland", "POL")]
    public void CountryFoundByCode(string code, string englishName, string iso3)
    {
        var country = new CountryCode(code).Country;

        Assert.Equal((englishName, iso3), (country.EnglishName, country.Iso3));
    }

    /// <summary>
    /// An unknown code fails in the constructor, before `Country` is read.
    /// </summary>
    [Fact]
    public void UnknownCountryCodeIsRefused() => Assert.Throws<ArgumentException>(() => new CountryCode("XX"));
}
