/*
 * Lets the user pick the setup task, storing the choice in ExecutionSetupParameters.SetupTask
 * where later steps can read it. If no task is set yet, the constructor defaults to Install when a
 * separate distribution folder exists, and to Renew otherwise. Next switches on the task to open
 * the install, renew, exec or shortcuts step; removal first needs a Yes from a confirmation
 * dialog.
 */
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Abstractions;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;

using Ralvenor.UI.Common.Abstractions;

using System.Collections.Generic;
using System.IO;

namespace MileRex.ViewModels
{
    public class TaskSelectorViewModel : SetupStepViewModelBase
    {
        public TaskSelectorViewModel(bool showPrevButton, MainViewActions mainViewActions,
            SetupProgramInfo programInfo, ExecutionSetupParameters executionSetupParameters, UIInteractionClass uIInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, programInfo, executionSetupParameters, uIInteraction, messageBoxService)
        {
            // Prev shows only when the caller asks for it and the program is not installed.
            // StartViewModel passes true only on its installed path, so Prev stays hidden there.
            ButtonVisiblePrev = showPrevButton && !programInfo.IsProgramInstalled;

            if (SelectedTask == SetupTaskEnum.Unset)
            {
                // A task already set in the parameters is kept; only Unset is replaced with a
                // default.
                SelectedTask = IsDistribAvailable ? SetupTaskEnum.Install : SetupTaskEnum.Renew;
            }

            ButtonVisibleNext = ButtonVisibleCancel = true;
        }

        public SetupTaskEnum SelectedTask
        {
            get => _executionSetupParameters.SetupTask;
            set
            {
                // A change notification is raised only when the value actually differs.
                if (_executionSetupParameters.SetupTask != value)
                {
                    _executionSetupParameters.SetupTask = value;
                    OnPropertyChanged("SelectedTask");
                }
            }
        }

        /// <summary>
        /// A distribution is available when SetupDirectory is set and differs from
        /// InstallDirectory, ignoring case. For example, a setup directory of C:\Dist with an
        /// install directory of c:\dist gives false.
        /// </summary>
        public bool IsDistribAvailable => !string.IsNullOrEmpty(_setupProgramInfo.SetupDirectory)
                                                   && !string.Equals(_setupProgramInfo.InstallDirectory,_setupProgramInfo.SetupDirectory, System.StringComparison.OrdinalIgnoreCase);

        public bool IsStationAllowed
        {
            get
            {
                // True only when SetupDirectory is non-empty and holds a file named InstCfg.ini;
                // the file system is checked on every read.
                return !string.IsNullOrEmpty(_setupProgramInfo.SetupDirectory) &&
                       File.Exists(Path.Combine(_setupProgramInfo.SetupDirectory, "InstCfg.ini"));
            }
        }

        public override async Task OnClickNext()
        {
            // Tasks without a case here, including Unset, leave the user on this step.
            switch (SelectedTask)
            {
                case SetupTaskEnum.Install:
                    await Task.Run(() =>
                      _mainViewActions.OnNext?.Invoke(new InstallViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService))
                    );
                    break;
                case SetupTaskEnum.Renew:
                    await Task.Run(() =>
                      _mainViewActions.OnNext?.Invoke(new RenewViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService))
                    );
                    break;
                // Reregister and Patching share the exec step; the task value stays in the
                // parameters for it to read.
                case SetupTaskEnum.Reregister:
                case SetupTaskEnum.Patching:
                    await Task.Run(() =>
                      _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService))
                    );
                    break;
                case SetupTaskEnum.Options:
                    await Task.Run(() =>
                      _mainViewActions.OnNext?.Invoke(new ShortcutsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService))
                    );
                    break;
                case SetupTaskEnum.Remove:
                    // Only a Yes answer moves on to the exec step; any other result leaves the
                    // user on this step with Remove still selected.
                    if (await _uiInteraction.UserQuestionsHandler.AskUserNewAsync(
                            string.Format(ViewModelLocalizer.GetValue("DeleteConfirmMessage"),
                                _setupProgramInfo.ProgramName), ViewModelLocalizer.GetValue("DeleteConfirmTitle"), Ralvenor.Model.Shared.Enums.MessageBoxIcon.Question,
                            new List<MessageBoxButton> { MessageBoxButton.Yes, MessageBoxButton.No }, false, _mainViewActions.GetHandle(), MessageBoxButton.Cancel) ==
                        MessageBoxButton.Yes)
                    {
                        await Task.Run(() =>
                            _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService))
                    );
                    }
                    break;
            }
        }

        /// <summary>
        /// Passes on the already computed Prev flag rather than the original argument. Because that
        /// flag already includes the not-installed check, the result matches as long as the install
        /// state is unchanged.
        /// </summary>
        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            var result = new TaskSelectorViewModel(ButtonVisiblePrev, _mainViewActions, _setupProgramInfo,
                _executionSetupParameters, _uiInteraction, _messageBoxService);
            // Assigned explicitly; the setter raises a change only if the value differs from what
            // is stored.
            result.SelectedTask = SelectedTask;
            return result;
        }
    }
}
