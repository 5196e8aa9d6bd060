/*
 * Code-behind for the unpack view; its constructor only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace MileRex.UI.Views
{    
    public partial class UnpackView : UserControl
    {
        public UnpackView()
        {
            InitializeComponent();
        }
    }
}
