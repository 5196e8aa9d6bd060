/*
 * Holds the install folder and Start-menu group the user edits and calls the step back after each
 * edit. The choice is checked in two stages: IsValid checks the form, then
 * CheckIfValidTotallyAsync also asks before using a non-empty folder that is not the program's
 * own. Browsing appends the program id as a subfolder unless the chosen folder already ends in it.
 */
using MileRex.Model.Shared.MessageBox;
using Ralvenor.Model.Shared.Enums;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;
using Ralvenor.UI.Common.ViewModels;
using System.Windows.Input;

namespace MileRex.ViewModels.Controls
{
    /// <summary>
    /// The install folder and the Start-menu group; each change is passed on to the step.
    /// </summary>
    public class InstallSettingsViewModel : ViewModelExt
    {
        private readonly Action _onChanged;
        private readonly IMessageBox _messageBoxService;
        private readonly nint _ownerHandle;
        /// <summary>
        /// This and _targetInstallDirectory count as the program's own folders, which may hold
        /// files without a question.
        /// </summary>
        private readonly string _installDirectory;
        private readonly string _targetInstallDirectory;
        /// <summary>
        /// Name of the subfolder that browsing appends.
        /// </summary>
        private readonly string _programId;
        private string _selectedGroup;
        private string _selectedFolder;

        public InstallSettingsViewModel(string selectedGroup, string selectedFolder, Action onChanged, IMessageBox messageBoxService,
            nint ownerHandle, string installDirectory, string targetInstallDirectory, string programId)
        {
            _selectedGroup = selectedGroup;
            _selectedFolder = selectedFolder;
            _onChanged = onChanged;
            _messageBoxService = messageBoxService;
            _ownerHandle = ownerHandle;
            _installDirectory = installDirectory;
            _targetInstallDirectory = targetInstallDirectory;
            _programId = programId;
        }

        public string SelectedFolder
        {
            get => _selectedFolder;
            set
            {
                _selectedFolder = value;
                OnPropertyChanged(nameof(SelectedFolder));
                // Each edit notifies the owning step so it can refresh Next.
                _onChanged?.Invoke();
            }
        }

        public string SelectedGroup
        {
            get => _selectedGroup;
            set
            {
                _selectedGroup = value;
                OnPropertyChanged(nameof(SelectedGroup));
                _onChanged?.Invoke();
            }
        }

        /// <summary>
        /// A full folder path, and a group that a folder can be named.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(SelectedFolder) && Path.IsPathFullyQualified(SelectedFolder) &&
                               !string.IsNullOrWhiteSpace(SelectedGroup) && SelectedGroup.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;

        /// <summary>
        /// A new command is built on each read; the task it starts is not awaited.
        /// </summary>
        public ICommand BrowseFolderCommand => new RelayCommand(m => BrowseFolderAsync());

        /// <summary>
        /// The program gets a folder of its own inside the chosen one.
        /// </summary>
        public async Task BrowseFolderAsync()
        {
            var result = await _messageBoxService.BrowseFolderAsync(SelectedFolder, ViewModelLocalizer.GetValue("SelectFolderCaption"), true);
            // On cancel, the folder is left as it was.
            if (result.Key)
            {
                // E.g. with id P, choosing C:\Apps gives C:\Apps\P, while choosing C:\Apps\p is
                // kept as is because the name comparison ignores case.
                SelectedFolder = string.Equals(Path.GetFileName(result.Value), _programId, StringComparison.OrdinalIgnoreCase)
                    ? result.Value
                    : Path.Combine(result.Value, _programId);
            }
        }

        /// <summary>
        /// Valid settings; a folder that already holds files and is not the program's own one is
        /// used only when the user agrees.
        /// </summary>
        public async Task<bool> CheckIfValidTotallyAsync()
        {
            if (!IsValid)
                return false;

            // Full paths are compared ignoring case, so a relative or differently cased spelling
            // of the same folder still matches.
            bool isOwnFolder = new[] { _installDirectory, _targetInstallDirectory }.Any(m => !string.IsNullOrEmpty(m) &&
                string.Equals(Path.GetFullPath(m), Path.GetFullPath(SelectedFolder), StringComparison.OrdinalIgnoreCase));
            // A missing folder or an empty one needs no question.
            if (isOwnFolder || !Directory.Exists(SelectedFolder) || !Directory.EnumerateFileSystemEntries(SelectedFolder).Any())
                return true;

            // Only an explicit Yes accepts; any other answer rejects the folder.
            return await _messageBoxService.ShowAsync(string.Format(ViewModelLocalizer.GetValue("FolderNotEmptyMessage"), SelectedFolder),
                ViewModelLocalizer.GetValue("FolderNotEmptyTitle"), MessageBoxIcon.Question, _ownerHandle, MessageBoxButton.Yes, MessageBoxButton.No) == MessageBoxButton.Yes;
        }
    }
}
