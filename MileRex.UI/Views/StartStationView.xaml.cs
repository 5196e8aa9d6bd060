/*
 * Code-behind for the start station view; it only loads XAML markup.
 */
using System.Windows.Controls;

namespace MileRex.UI.Views
{    
    public partial class StartStationView : UserControl
    {
        public StartStationView()
        {
            InitializeComponent();
        }
    }
}
