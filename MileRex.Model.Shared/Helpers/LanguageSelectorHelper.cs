using System.Globalization;

namespace MileRex.Model.Shared.Helpers
{
    public static class LanguageSelectorHelper
    {
        /// <summary>
        /// Sets the UI language of the process: the culture named by /LANGUAGE= (such as "ru" or
        /// "en"), else the system's.
        /// </summary>
        /// <param name="ignoreCommandLine">True takes the system's language whatever /LANGUAGE says</param>
        public static void SelectLanguage(bool ignoreCommandLine)
        {
            string language = ignoreCommandLine ? null : Environment.GetCommandLineArgs()
                .Where(m => m.StartsWith("/LANGUAGE=", StringComparison.OrdinalIgnoreCase))
                .Select(m => CmdHelper.CorrectParamFromDelphi(m["/LANGUAGE=".Length..]))
                .LastOrDefault(m => m.Length > 0);
            CultureInfo culture = language == null ? CultureInfo.InstalledUICulture : new CultureInfo(language);
            CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
