/*
 * Lets the user keep an error text. It hands the text to a clipboard action from the view, or
 * writes it to a file in a folder the user picks and then confirms the path.
 */
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using Ralvenor.Model.Shared.Enums;
using Ralvenor.UI.Common.Abstractions;

namespace MileRex.ViewModels.Helpers
{
    /// <summary>
    /// Copies an error list to the clipboard or saves it into a file.
    /// </summary>
    public class ErrorsTakingHelper
    {
        public const string ErrorsFileName = "MileRexErrors.txt";

        private readonly IMessageBox _messageBoxService;
        private readonly string _errorsText;
        private readonly nint _ownerHandle;

        public ErrorsTakingHelper(IMessageBox messageBoxService, UIInteractionClass uiInteraction, string errorsText, nint ownerHandle)
        {
            _messageBoxService = messageBoxService;
            _errorsText = errorsText;
            _ownerHandle = ownerHandle;
        }

        /// <param name="copyToClipboard">The view's clipboard action</param>
        public Task CopyErrorsList(Action<string> copyToClipboard)
        {
            // A null action is skipped and nothing is copied.
            copyToClipboard?.Invoke(_errorsText);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Saves the list into MileRexErrors.txt of a folder the user chooses.
        /// </summary>
        public async Task SaveErrorsList()
        {
            // The picker starts at the desktop; cancelling ends without writing.
            var folder = await _messageBoxService.BrowseFolderAsync(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                "Выберите папку для сохранения списка ошибок", true);
            if (!folder.Key)
                return;

            string fileName = Path.Combine(folder.Value, ErrorsFileName);
            // Overwrites an earlier file of the same name in that folder.
            await File.WriteAllTextAsync(fileName, _errorsText);
            // Shown only after the write succeeds; an exception from writing skips it.
            await _messageBoxService.ShowAsync($"Список ошибок сохранён в файл \"{fileName}\".", "Сохранение списка ошибок",
                MessageBoxIcon.Information, _ownerHandle, MessageBoxButton.OK);
        }
    }
}
