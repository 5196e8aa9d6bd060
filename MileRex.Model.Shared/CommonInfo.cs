using System.Globalization;

namespace MileRex.Model.Shared
{
    public static class CommonInfo
    {
        /// <summary>
        /// True when the UI language is English; any other language shows the Russian texts.
        /// </summary>
        public static bool IsEnglishUI => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en";

        /// <summary>
        /// Название компании на языке интерфейса
        /// </summary>
        public static string CompanyNameByLang => IsEnglishUI ? "Ralvenor" : "Ралвенор";
    }
}
