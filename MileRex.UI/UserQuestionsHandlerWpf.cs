/*
 * Shows message boxes and a folder picker through WPF. Each call is marshalled onto the dispatcher
 * of the thread that created the handler, and its outcome is returned as a task.
 */
using Microsoft.Win32;
using MileRex.Model.Shared.UIInteraction;
using Ralvenor.Model.Shared.Enums;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Button = MileRex.Model.Shared.MessageBox.MessageBoxButton;

namespace MileRex.UI
{
    /// <summary>
    /// Questions and folder choice in WPF dialogs, shown on the thread that created the handler:
    /// the wizard's.
    /// </summary>
    public class UserQuestionsHandlerWpf : IUserQuestionsHandler
    {
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public Task<Button> AskUserNewAsync(string text, string caption, MessageBoxIcon icon, List<Button> buttons, bool topmost, nint ownerHandle, Button defaultButton)
        {
            return _dispatcher.InvokeAsync(() =>
            {
                // The dialog's buttons come from the list: Yes gives YesNo or YesNoCancel,
                // otherwise OK or OKCancel, so a No without Yes is not shown.
                MessageBoxButton messageBoxButton = buttons.Contains(Button.Yes)
                    ? buttons.Contains(Button.Cancel) ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo
                    : buttons.Contains(Button.Cancel) ? MessageBoxButton.OKCancel : MessageBoxButton.OK;
                // The icon is matched by name, so both enums need a member of that name;
                // Enum.Parse throws otherwise.
                MessageBoxImage image = Enum.Parse<MessageBoxImage>(icon.ToString());
                // An owner is found only for a handle of a WPF window in this process; otherwise
                // the box is shown without one.
                Window owner = ownerHandle == 0 ? null : HwndSource.FromHwnd(ownerHandle)?.RootVisual as Window;
                MessageBoxResult result = owner == null || topmost
                    ? MessageBox.Show(text, caption, messageBoxButton, image, MessageBoxResult.None, topmost ? MessageBoxOptions.DefaultDesktopOnly : MessageBoxOptions.None)
                    : MessageBox.Show(owner, text, caption, messageBoxButton, image);
                // Cancel counts only when it was offered; any other result becomes defaultButton.
                return result switch
                {
                    MessageBoxResult.OK => Button.OK,
                    MessageBoxResult.Yes => Button.Yes,
                    MessageBoxResult.No => Button.No,
                    MessageBoxResult.Cancel when buttons.Contains(Button.Cancel) => Button.Cancel,
                    _ => defaultButton
                };
            }).Task;
        }

        public Task<KeyValuePair<bool, string>> BrowseFolderAsync(string selectedPath, string description, bool showNewFolderButton, nint ownerHandle)
        {
            return _dispatcher.InvokeAsync(() =>
            {
                var dialog = new OpenFolderDialog { Title = description, InitialDirectory = selectedPath };
                // On cancel, the given path comes back with false.
                return dialog.ShowDialog() == true
                    ? new KeyValuePair<bool, string>(true, dialog.FolderName)
                    : new KeyValuePair<bool, string>(false, selectedPath);
            }).Task;
        }
    }
}
