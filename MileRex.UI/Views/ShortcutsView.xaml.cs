/*
 * Code-behind for the shortcuts view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace MileRex.UI.Views
{    
    public partial class ShortcutsView : UserControl
    {
        public ShortcutsView()
        {
            InitializeComponent();
        }
    }
}
