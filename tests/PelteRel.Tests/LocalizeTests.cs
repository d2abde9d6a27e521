/*
 * Checks that CLocalize reads the saved culture and that StrResource gives the resource texts.
 */
using System.Globalization;
using PelteRel.Res;
using Xunit;

namespace PelteRel.Tests
{
    /// <summary>
    /// The saved UI culture that App applies at start, and the texts every window shows.
    /// </summary>
    public class LocalizeTests
    {
        [Fact]
        public void GetCultureGivesTheSavedCultureElseTheSystems()
        {
            try
            {
                Properties.Settings.Default.Culture = "fr-FR";
                Assert.Equal("fr-FR", CLocalize.getInstance().getCulture().Name);

                Properties.Settings.Default.Culture = "";
                Assert.Equal(CultureInfo.CurrentUICulture, CLocalize.getInstance().getCulture());
            }
            finally
            {
                // Settings.Default is shared, so the culture is cleared even when an assertion
                // fails, leaving the system's culture for other tests.
                Properties.Settings.Default.Culture = "";
            }
        }

        [Fact]
        public void StrResourceGivesTheResxTexts()
        {
            Assert.Equal("Ixtelin Viper Ultimate", StrResource.viperultimate);
            Assert.Equal("Attach dongle to the PC", StrResource.conndongle);
            // Line endings are changed to \n first, so the check holds whether the stored text
            // uses CRLF or LF.
            Assert.StartsWith("1. Remove the cable from the mouse.\n2. Remove the dongle", StrResource.mouseenterpairmode.Replace("\r\n", "\n"));
        }
    }
}
