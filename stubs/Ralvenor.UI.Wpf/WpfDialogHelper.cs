// Stand-in for the maker's library Ralvenor.UI.Wpf (not available): shows a window as a dialog.
using System.Windows;
using System.Windows.Interop;

namespace Ralvenor.UI.Wpf
{
    /// <summary>
    /// Shows a window with its view model as a modal dialog, owned by a WPF window or by a native
    /// window handle.
    /// </summary>
    public class WpfDialogHelper<T>
    {
        private readonly T _viewModel;
        private readonly Window _window;
        private readonly Window _parentWindow;
        private readonly nint _ownerHandle;

        public WpfDialogHelper(T viewModel, Window window, Window parentWindow, nint ownerHandle)
        {
            _viewModel = viewModel;
            _window = window;
            _parentWindow = parentWindow;
            _ownerHandle = ownerHandle;
        }

        public bool? ShowDialog()
        {
            _window.DataContext = _viewModel;
            _window.Owner = _parentWindow;
            if (_parentWindow == null && _ownerHandle != 0)
                new WindowInteropHelper(_window).Owner = _ownerHandle;
            return _window.ShowDialog();
        }
    }
}
