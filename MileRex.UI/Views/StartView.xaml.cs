/*
 * Code-behind for the start view; it only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace MileRex.UI.Views
{    
    public partial class StartView : UserControl
    {
        public StartView()
        {
            InitializeComponent();
        }
    }
}
