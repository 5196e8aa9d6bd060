/*
 * Prepares the Distrib task: the constructor sets it in the shared parameters and proposes a
 * folder under the downloads location, named from the program id and version. The user can change
 * the folder with a browse dialog, and Next stays disabled while the folder is empty. On Next the
 * folder becomes the install directory, with the program folder name appended unless the path
 * already ends in it, and the exec step opens.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Abstractions;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;

using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;

using System.IO;
using System.Windows.Input;

namespace MileRex.ViewModels
{
    public class UnpackViewModel : SetupStepViewModelBase
    {

        private string _selectedFolder;

        public UnpackViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, ExecutionSetupParameters executionSetupParameters, UIInteractionClass uIInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uIInteraction, messageBoxService)
        {
            // Set on every construction, so rebuilding the step through
            // CreateViewModelAndFillProps sets Distrib again.
            _executionSetupParameters.SetupTask = SetupTaskEnum.Distrib;
            ButtonVisiblePrev = false;
            ButtonVisibleNext = true;
            ButtonVisibleCancel = true;

            // The proposed default always ends in ProgramFolderName, so OnClickNext keeps it as it
            // is.
            SelectedFolder = Path.Combine(IOHelperShared.GetDownloadsRalvenorInstFolder(), ProgramFolderName);
        }

        private string ProgramFolderName
        {
            get
            {
                // Dots in the version become underscores. For example, ProgramId 12 with version
                // 3.1.4 gives "UP_12.3_1_4", and a null version gives "UP_12.".
                return "UP_" + _setupProgramInfo.ProgramId + "." +
                                                      (_setupProgramInfo.ProgramVersion ?? string.Empty).Replace('.', '_');
            }
        }

        public string ProgramName => _setupProgramInfo.ProgramName;

        public string SelectedFolder
        {
            get => _selectedFolder;
            set
            {
                _selectedFolder = value;
                OnPropertyChanged("SelectedFolder");
                OnPropertyChanged("NextNotAvailable");
            }
        }

        /// <summary>
        /// Only an empty path blocks Next; a whitespace-only path still enables it.
        /// </summary>
        public override bool NextNotAvailable => IsNavigationHided || string.IsNullOrEmpty(SelectedFolder);

        public override async Task OnClickNext()
        {
            _executionSetupParameters.InstallDirectory = SelectedFolder;
            
            if (!string.IsNullOrWhiteSpace(_executionSetupParameters.InstallDirectory) && !string.Equals(Path.GetFileName(_executionSetupParameters.InstallDirectory), ProgramFolderName,StringComparison.OrdinalIgnoreCase))
            {
                _executionSetupParameters.InstallDirectory = Path.Combine(_executionSetupParameters.InstallDirectory, ProgramFolderName);
            }

            await Task.Run(() =>
                _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions,
                    _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService))
            );
        }

        public ICommand BrowseFolderCommand => new RelayCommand(m => BrowseFolderAsync());

        public async Task BrowseFolderAsync()
        {
            // Key tells whether a folder was chosen and Value holds it; when Key is false the
            // current folder stays.
            var result = await _messageBoxService.BrowseFolderAsync(SelectedFolder,
                ViewModelLocalizer.GetValue("SelectCatalogCaption"), true);
            if (result.Key)
            {
                SelectedFolder = result.Value;
            }
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The object initializer replaces the constructor's default folder with the user's
            // current choice.
            return new UnpackViewModel(_mainViewActions, _setupProgramInfo,
                _executionSetupParameters, _uiInteraction, _messageBoxService) { SelectedFolder = SelectedFolder };
        }

        /// <summary>
        /// ProgramName fills {0} of the Global-scoped welcome template.
        /// </summary>
        public string WelcomeSetupText => string.Format(ViewModelLocalizer.GetValueByScope("Global","WelcomeSetupText"), ProgramName);
    }
}
