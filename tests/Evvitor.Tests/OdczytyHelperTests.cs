using Evvitor.Model;
using Xunit;

namespace Evvitor.Tests;

public class OdczytyHelperTests
{
    // The higher calibration point is 0 %, whichever of the two is named the 0 % point; the offset
    // is taken off the raw value (its absolute value counts); the result is clamped to the short
    // range; a missing calibration point or reading gives the percent the model already has (42).
    [Theory]
    [InlineData(1000, 200, null, 600, (short)50)]
    [InlineData(200, 1000, null, 300, (short)88)]
    [InlineData(1000, 200, 100, 700, (short)50)]
    [InlineData(1000, 200, null, -600, (short)50)]
    [InlineData(1000, 200, null, 100, (short)113)]
    [InlineData(1001, 1000, null, 5000, short.MinValue)]
    [InlineData(1001, 1000, null, 0, short.MaxValue)]
    [InlineData(1000, null, null, 600, (short)42)]
    [InlineData(1000, 200, null, null, (short)42)]
    public void PercentFromRawValueAndCalibration(int? zeroPercent, int? hundredPercent, int? offset, int? value, short expected)
    {
        var settings = new UstawieniaAgentaMałże
        {
            NazwaKanału = "M01",
            WartośćDlaZeraProcent = zeroPercent,
            WartośćDlaStuProcent = hundredPercent,
            Offset = offset
        };

        Assert.Equal(expected, OdczytyHelper.GetPercentFromSettinsOrModel(settings, value, 42));
    }
}
