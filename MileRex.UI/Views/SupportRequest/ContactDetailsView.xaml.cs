/*
 * Code-behind for the support request contact details view; it only loads its XAML markup.
 */
using MileRex.ViewModels;
using MileRex.ViewModels.SupportRequest;
using System.Windows.Controls;

namespace MileRex.UI.Views.SupportRequest
{    
    public partial class ContactDetailsView : UserControl
    {
        public ContactDetailsView()
        {
            InitializeComponent();
        }
    }
}
