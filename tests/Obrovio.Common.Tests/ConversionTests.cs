/*
 * Checks that a 16-bit register converts to bits and back, that a token model survives a JSON
 * round trip, and that word wrapping stops at its line limit.
 */
using Obrovio.Common.WebApi.Model;

namespace Obrovio.Common.Tests;

public class ConversionTests
{
    [Theory]
    [InlineData((ushort)0x8001)]
    public void RegisterBitsRoundTrip(ushort register)
    {
        // Index 0 is the lowest bit; 0x8001 sets only bits 0 and 15, so both ends of the list are
        // checked.
        var bits = register.ToBitArray().ToList();

        Assert.Equal(16, bits.Count);
        Assert.Equal((register & 1) != 0, bits[0]);
        Assert.Equal((register & 0x8000) != 0, bits[15]);
        Assert.Equal(register, bits.ToUInt16());
    }

    [Fact]
    public void JsonRoundTrip()
    {
        var token = new TokenModel { access_token = "abc", token_type = "bearer", expires_in = 3600 };

        var back = JSONHelper.Deserialize<TokenModel>(JSONHelper.Serialize(token));

        // refresh_token is never set, so it must come back null.
        Assert.Equal(("abc", "bearer", (int?)3600, (string)null), (back.access_token, back.token_type, back.expires_in, back.refresh_token));
    }

    [Fact]
    public void WrappedTextKeepsToItsMaximumNumberOfLines()
    {
        Assert.Equal(new[] { "one two", "three" }, TextUtility.LineListWords(8, "one two three four five", false, [], 2));
    }
}
