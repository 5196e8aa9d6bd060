// Stand-in for the maker's library Ralvenor.UI.Wpf (not available): the company's look.
using System.Windows;
using System.Windows.Media;

namespace Ralvenor.UI.Wpf
{
    public static class CompanyResources
    {
        /// <summary>
        /// Merges the company's resources into the window: CompanyBrush, the colour of its headers.
        /// </summary>
        public static void LoadCompanyResources(this Window window)
        {
            window.Resources.MergedDictionaries.Add(new ResourceDictionary { ["CompanyBrush"] = new SolidColorBrush(Color.FromRgb(0x1F, 0x4E, 0x79)) });
        }
    }
}
