using System.Globalization;

namespace PelteRel
{
    /// <summary>
    /// The UI culture saved in the program's settings.
    /// </summary>
    public class CLocalize
    {
        private static readonly CLocalize instance = new CLocalize();

        private CLocalize()
        {
        }

        public static CLocalize getInstance()
        {
            return instance;
        }

        /// <summary>
        /// The saved culture, or the system's UI culture while none is saved.
        /// </summary>
        public CultureInfo getCulture()
        {
            string name = Properties.Settings.Default.Culture;
            return string.IsNullOrEmpty(name) ? CultureInfo.CurrentUICulture : new CultureInfo(name);
        }
    }
}
