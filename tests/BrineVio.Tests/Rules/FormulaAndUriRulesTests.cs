/*
 * Pins down the string and decimal helpers used to store measurement formulas, and the URL shapes
 * built by SeldenorUriBuilder. Normalizing pads the numbers in a formula and reverting strips the
 * padding again. Decimal parsing, rounding and padding rules are checked on fixed values. The URI
 * cases check how the base URL, domain, function and arguments join, and how the licence flag maps
 * to 1 or 0.
 */
using System;
using BrineVio.Core.Helpers;
using BrineVio.Core.Services.API;
using Xunit;

namespace BrineVio.Tests.Rules
{
    /// <summary>
    /// The formula helpers the measurement rows store their formulas with, and the API's URL shapes.
    /// </summary>
    public class FormulaAndUriRulesTests
    {
        /// <summary>
        /// Each number is padded to at least three decimals, and longer fractions and a minus sign
        /// are kept. "" and null pass through unchanged.
        /// </summary>
        [Theory]
        [InlineData("2.5*3", "2.500*3.000")]
        [InlineData("1.23456*2", "1.23456*2.000")]
        [InlineData("-2.50*3", "-2.500*3.000")]
        [InlineData("", "")]
        [InlineData(null, null)]
        public void ToNormalizedFormula(string formula, string expected)
        {
            Assert.Equal(expected, formula.ToNormalizedFormula());
        }

        [Fact]
        public void RevertNormalizedFormulaDropsTrailingZeros()
        {
            // Trailing zeros go, and a number left with no fraction, such as "3.000", loses its
            // point as well.
            Assert.Equal("2.5*3", "2.500*3.000".RevertNormalizedFormula());
        }

        [Fact]
        public void DecimalRules()
        {
            // The comma is read as a thousands separator, so "1,5" parses as 15, while the point
            // is the decimal separator.
            Assert.True(DecimalExtensions.TryParse("1,5", out var thousands));
            Assert.Equal(15m, thousands);
            Assert.True(DecimalExtensions.TryParse("2.25", out var point));
            Assert.Equal(2.25m, point);
            Assert.False(DecimalExtensions.TryParse("abc", out _));
            // Humanizing rounds to three places, 1.23456 → 1.235. ToDecimalNormalizedString only
            // pads short fractions and keeps longer ones whole.
            Assert.Equal("1.235", 1.23456m.ToHumanizedString());
            Assert.Equal("1.500", 1.5m.ToDecimalNormalizedString(3));
            Assert.Equal("1.23456", 1.23456m.ToDecimalNormalizedString(3));
        }

        [Fact]
        public void UriForFunctionAppendsDomainFunctionAndArgs()
        {
            var builder = new SeldenorUriBuilder();

            // The base URL's trailing slash is dropped before "/webapi/<domain>/" is added. The
            // function comes first in the query and each argument follows after "&"; null adds no
            // argument.
            Assert.Equal("https://host/base/webapi/dom/?sFunction=F&a=1&b=2",
                builder.UriForFunction("F", "https://host/base", "dom", "a=1", "b=2"));
            Assert.Equal("https://host/webapi/dom/?sFunction=F",
                builder.UriForFunction("F", "https://host/", "dom", null));
        }

        [Fact]
        public void UriForLicenseInfo()
        {
            var builder = new SeldenorUriBuilder();
            var guid = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");

            // The boolean becomes LicRequestFilter=1 or 0, and a null customer number throws
            // ArgumentNullException.
            Assert.Equal("https://info.service.example/workspace/4711/0f8fad5b-d9cb-469f-a165-70867728950e/Licenseinfos?LicRequestFilter=1",
                builder.UriForLicenseInfo("4711", guid, true));
            Assert.EndsWith("LicRequestFilter=0", builder.UriForLicenseInfo("4711", guid, false));
            Assert.Throws<ArgumentNullException>(() => builder.UriForLicenseInfo(null, guid, true));
            Assert.Equal("https://gps.service.example/GPSWebService/Sys/rest/pos", builder.UriForGPSWebservice("pos"));
        }
    }
}
