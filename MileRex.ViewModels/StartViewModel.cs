/*
 * Runs the first setup step, and its behaviour splits on whether the program is already installed.
 * When the program is not installed, it builds an install-settings child and an agreement child.
 * Both children get a callback that raises NextNotAvailable and the two tooltip properties, so the
 * Next button is re-evaluated whenever a child changes. When the program is installed, both
 * children stay null, the step is flagged to be skipped, and Next opens the task selector. On Next
 * in the not-installed case, the chosen folder and group are written into the shared
 * ExecutionSetupParameters with the Install task before the shortcuts step is opened.
 */
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.ProgramSettings;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Abstractions;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.Controls;
using MileRex.ViewModels.ModelInteraction;

using Ralvenor.UI.Common.Abstractions;

using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using Ralvenor.UI.Common.Commands;

namespace MileRex.ViewModels
{
    public class StartViewModel : SetupStepViewModelBase
    {
        public StartViewModel(MainViewActions mainViewActions,
            SetupProgramInfo programInfo, ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService
            ) 
            : base(mainViewActions, programInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            // Prev is hidden on this step, while Next and Cancel are shown.
            ButtonVisiblePrev = false;
            ButtonVisibleNext = true;
            ButtonVisibleCancel = true;

            // The starting group and folder come from ExecutionSetupParameters when those values
            // are non-empty, and otherwise from the program info defaults. For example, an empty
            // TargetGroup here with a program-info TargetGroup of "X" starts the settings child at
            // "X".
            SetupInstallSettingsViewModel = !IsProgramInstalled ? new InstallSettingsViewModel(!string.IsNullOrEmpty(_executionSetupParameters.TargetGroup) ? _executionSetupParameters.TargetGroup : _setupProgramInfo.TargetGroup,
                !string.IsNullOrEmpty(_executionSetupParameters.InstallDirectory) ? _executionSetupParameters.InstallDirectory : _setupProgramInfo.TargetInstallDirectory
                , () => { OnPropertyChanged("NextNotAvailable"); OnPropertyChanged("ShowNextButtonToolTip"); OnPropertyChanged("NextButtonInvalidToolTip");}, _messageBoxService,
                _mainViewActions.GetHandle()
                , _setupProgramInfo.InstallDirectory, _setupProgramInfo.TargetInstallDirectory, _setupProgramInfo.ProgramId) : null;
            // Uses the same refresh callback as the settings child, so a change in either child
            // updates NextNotAvailable and both tooltips.
            CheckAgreementViewModel = !IsProgramInstalled ? new CheckAgreementViewModel(_setupProgramInfo.SetupDirectory, _setupProgramInfo.InstallDirectory, () => { OnPropertyChanged("NextNotAvailable"); OnPropertyChanged("ShowNextButtonToolTip"); OnPropertyChanged("NextButtonInvalidToolTip");}, _messageBoxService,
                _mainViewActions.GetHandle()) : null;

            // Uses the same condition that leaves both children null, so a skipped step never
            // holds them.
            SkipStep = IsProgramInstalled;
        }

        /// <summary>
        /// Null when the program is installed; the properties below check for null before using it.
        /// </summary>
        public InstallSettingsViewModel SetupInstallSettingsViewModel { get; }

        public CheckAgreementViewModel CheckAgreementViewModel { get; }


        public bool IsProgramInstalled => _setupProgramInfo.IsProgramInstalled;

        public string ProgramName => _setupProgramInfo.ProgramName;

        /// <summary>
        /// Each branch hands the next step to OnNext; only the not-installed branch can stop early,
        /// when validation fails.
        /// </summary>
        public override async Task OnClickNext()
        {
            if (!IsProgramInstalled)
            {
                // Stays on this step when the full asynchronous validation fails, leaving the
                // parameters untouched.
                if (!await SetupInstallSettingsViewModel.CheckIfValidTotallyAsync())
                    return;
                // These writes happen before the next step is constructed, because
                // ShortcutsViewModel is given _executionSetupParameters and reads them from there.
                _executionSetupParameters.InstallDirectory = SetupInstallSettingsViewModel.SelectedFolder;
                _executionSetupParameters.TargetGroup = SetupInstallSettingsViewModel.SelectedGroup;
                _executionSetupParameters.SetupTask = SetupTaskEnum.Install;

                // OnNext is invoked inside Task.Run, so both the next step's constructor and the
                // handler run off the calling thread.
                await Task.Run(() =>
                    _mainViewActions.OnNext?.Invoke(new ShortcutsViewModel(_mainViewActions,
                        _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService))
                );
            }
            else
            {
                // The true passed here is showPrevButton, but TaskSelectorViewModel also requires
                // the program to be not installed before it shows Prev, so Prev stays hidden on
                // this path.
                await Task.Run(() =>
                    _mainViewActions.OnNext?.Invoke(new TaskSelectorViewModel(true, _mainViewActions,
                        _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService))
                );
            }
        }

        public override bool NextNotAvailable
        {
            get
            {
                // Next is blocked while navigation is hidden, while an existing settings child is
                // invalid, or while an existing agreement child is unapproved. In the installed
                // case both children are null, so only IsNavigationHided matters.
                return IsNavigationHided || (SetupInstallSettingsViewModel != null && !SetupInstallSettingsViewModel.IsValid) ||
                       (CheckAgreementViewModel != null && !CheckAgreementViewModel.UserApprovedAgreement);
            }
        }
        public override string NextButtonInvalidToolTip
        {
            get
            {
                // The agreement tooltip applies only while the agreement is unapproved; an invalid
                // settings child on its own gets the base tooltip.
                if (CheckAgreementViewModel == null || CheckAgreementViewModel.UserApprovedAgreement)
                {
                    return base.NextButtonInvalidToolTip;
                }

                // The localized template receives CommonInfo.CompanyNameByLang as its {0}
                // argument.
                return string.Format(ViewModelLocalizer.GetValue("NextButtonInvalidToolTip"), CommonInfo.CompanyNameByLang);
            }
        }

        /// <summary>
        /// Builds a fresh step from the same shared objects, then copies the user's choices across.
        /// Each copy runs only when both the old and the new child exist, which requires the
        /// installed flag to be false in both.
        /// </summary>
        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            var result = new StartViewModel(_mainViewActions,
                _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService);
            if (result.CheckAgreementViewModel != null && CheckAgreementViewModel != null)
            {
                result.CheckAgreementViewModel.UserApprovedAgreement = CheckAgreementViewModel.UserApprovedAgreement;
            }

            if (result.SetupInstallSettingsViewModel != null && SetupInstallSettingsViewModel != null)
            {
                // These are assigned after construction, so they replace the defaults the new
                // constructor derived from the parameters and program info.
                result.SetupInstallSettingsViewModel.SelectedGroup = SetupInstallSettingsViewModel.SelectedGroup;
                result.SetupInstallSettingsViewModel.SelectedFolder = SetupInstallSettingsViewModel.SelectedFolder;
            }

            return result;
        }

        /// <summary>
        /// ProgramName fills {0} of the Global-scoped welcome template.
        /// </summary>
        public string WelcomeSetupText => string.Format(ViewModelLocalizer.GetValueByScope("Global", "WelcomeSetupText"), ProgramName);

        public string AlreadyInstalledDescriptionOne => string.Format(ViewModelLocalizer.GetValue("AlreadyInstalledDescriptionOne"), ProgramName);
    }
}
