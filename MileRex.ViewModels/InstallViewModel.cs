/*
 * Runs the install options step, which combines a folder and group picker with a license agreement
 * check and allows Next only when the settings are valid and the agreement is approved. Both child
 * view models get a callback that re-raises the Next-related property changes, so the button state
 * follows their edits. On Next the choices are validated again, written into the shared execution
 * parameters with the task set to Installation, and the flow moves to ShortcutsViewModel. When the
 * step is rebuilt, the user's choices are copied onto the new instance.
 */
using Ralvenor.UI.Common.Abstractions;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.Controls;
using MileRex.ViewModels.ModelInteraction;

namespace MileRex.ViewModels
{
    public class InstallViewModel : SetupStepViewModelBase
    {

        public InstallViewModel(MainViewActions mainViewActions, SetupProgramInfo programInfo,
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction,
            IMessageBox messageBoxService)
            : base(mainViewActions, programInfo,
                executionSetupParameters, uiInteraction, messageBoxService)
        {
            ButtonVisibleNext = ButtonVisiblePrev = ButtonVisibleCancel = true;
            SetupInstallSettingsViewModel = new InstallSettingsViewModel(
                _setupProgramInfo.TargetGroup,
                _setupProgramInfo.InstallDirectory,
                () =>
                {
                    // Refreshes button state and tooltip whenever a setting changes in the child.
                    OnPropertyChanged(nameof(NextNotAvailable));
                    OnPropertyChanged(nameof(ShowNextButtonToolTip));
                    OnPropertyChanged(nameof(NextButtonInvalidToolTip));
                }, _messageBoxService, _mainViewActions.GetHandle(), _setupProgramInfo.InstallDirectory,
                _setupProgramInfo.TargetInstallDirectory, _setupProgramInfo.ProgramId);
            CheckAgreementViewModel = new CheckAgreementViewModel(
                _setupProgramInfo.SetupDirectory,
                _setupProgramInfo.InstallDirectory,
                () =>
                {
                    OnPropertyChanged(nameof(NextNotAvailable));
                    OnPropertyChanged(nameof(ShowNextButtonToolTip));
                    OnPropertyChanged(nameof(NextButtonInvalidToolTip));
                }, _messageBoxService, _mainViewActions.GetHandle());

            // Goes through the property so the picker is also reset to the current install folder
            // and group; it must follow the child creation because the setter uses
            // SetupInstallSettingsViewModel.
            SaveUserFiles = true;
        }

        public InstallSettingsViewModel SetupInstallSettingsViewModel { get; }

        public CheckAgreementViewModel CheckAgreementViewModel { get; }

        /// <summary>
        /// Backed by the shared parameters, so the value outlives this step; turning it on forces
        /// folder and group back to the program's current values, while turning it off leaves them
        /// as they are.
        /// </summary>
        public bool SaveUserFiles
        {
            get => _executionSetupParameters.SaveUserFiles;
            set
            {
                _executionSetupParameters.SaveUserFiles = value;
                if (value)
                {
                    SetupInstallSettingsViewModel.SelectedFolder = _setupProgramInfo.InstallDirectory;
                    SetupInstallSettingsViewModel.SelectedGroup = _setupProgramInfo.TargetGroup;
                }

                OnPropertyChanged(nameof(SaveUserFiles));
            }
        }

        /// <summary>
        /// Blocked when navigation is hidden or settings are invalid; otherwise blocked only if an
        /// agreement exists and is not approved. A null settings model counts as valid.
        /// </summary>
        public override bool NextNotAvailable
        {
            get
            {
                if (!IsNavigationHided)
                {
                    if (SetupInstallSettingsViewModel == null ||
                        SetupInstallSettingsViewModel.IsValid)
                    {
                        return CheckAgreementViewModel != null &&
                               !CheckAgreementViewModel.UserApprovedAgreement;
                    }
                }

                return true;
            }
        }

        public override async Task OnClickNext()
        {
            // Fuller async check beyond IsValid; on failure the step stays put and nothing is
            // written.
            if (!await SetupInstallSettingsViewModel.CheckIfValidTotallyAsync())
            {
                return;
            }

            _executionSetupParameters.InstallDirectory = SetupInstallSettingsViewModel.SelectedFolder;
            _executionSetupParameters.TargetGroup = SetupInstallSettingsViewModel.SelectedGroup;
            // Set before moving on so later steps see an Installation task.
            _executionSetupParameters.SetupTask = SetupTaskEnum.Installation;

            await Task.Run(() =>
            {
                _mainViewActions.OnNext(new ShortcutsViewModel(_mainViewActions, _setupProgramInfo,
                    _executionSetupParameters, _uiInteraction, _messageBoxService));
            });
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The SaveUserFiles property resets to deafult value every time when setup step being reloaded
            var oldSaveUserFiles = this.SaveUserFiles;
            // The new instance's constructor sets SaveUserFiles to true, which overwrites folder
            // and group; so SaveUserFiles is restored first and folder and group last, letting the
            // user's picks win.
            var setup = new InstallViewModel(_mainViewActions, _setupProgramInfo,
                _executionSetupParameters, _uiInteraction,
                _messageBoxService);
            setup.SaveUserFiles = oldSaveUserFiles;
            if (setup.CheckAgreementViewModel != null && this.CheckAgreementViewModel != null)
            {
                setup.CheckAgreementViewModel.UserApprovedAgreement = this.CheckAgreementViewModel.UserApprovedAgreement;
            }

            if (setup.SetupInstallSettingsViewModel != null && this.SetupInstallSettingsViewModel != null)
            {
                setup.SetupInstallSettingsViewModel.SelectedGroup = this.SetupInstallSettingsViewModel.SelectedGroup;
                setup.SetupInstallSettingsViewModel.SelectedFolder = this.SetupInstallSettingsViewModel.SelectedFolder;
            }

            return setup;
        }

        /// <summary>
        /// An unapproved agreement takes precedence, giving a localized tooltip with the company
        /// name; otherwise the base tooltip is used.
        /// </summary>
        public override string NextButtonInvalidToolTip => CheckAgreementViewModel != null &&
                                                           !CheckAgreementViewModel.UserApprovedAgreement
            ? string.Format(ViewModelLocalizer.GetValue("NextButtonInvalidToolTip"),
                CommonInfo.CompanyNameByLang)
            : base.NextButtonInvalidToolTip;
    }
}
