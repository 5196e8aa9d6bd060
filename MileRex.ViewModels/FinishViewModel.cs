/*
 * Drives the final setup step, which reports success or the collected errors from a FinishDetails,
 * offers to launch the installed program's main file, and lets the user copy or save the error
 * list. The constructor picks which buttons show, reloads program info after an installation or
 * upgrade and pushes it to the main view model, then builds the main file path from the install
 * directory. Cancel closes setup, starting the program first if asked, while Next returns to a new
 * StartViewModel. If IsAction is set, there are no errors and the task is not Update, the
 * constructor closes setup at once through OnCancel.
 */
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;
using Ralvenor.UI.Common.ViewModels;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using System.Windows.Input;

namespace MileRex.ViewModels
{
    public class FinishViewModel : SetupStepViewModelBase
    {

        private bool _doStartProgram;
        /// <summary>
        /// Stays null when InstallDirectory is null or empty; File.Exists then returns false, so
        /// the run-program checkbox stays hidden.
        /// </summary>
        private string _programMainFileFullName;

        private FinishDetails _finishDetails;

        /// <summary>
        /// Built lazily on first copy or save, so it captures the error text as it is at that
        /// moment.
        /// </summary>
        private Helpers.ErrorsTakingHelper _errorsTakingHelper;

        public FinishViewModel(MainViewActions mainViewActions, SetupProgramInfo programInfo,
            ExecutionSetupParameters executionSetupParameters, FinishDetails finishDetails,
            UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, programInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            ButtonVisiblePrev = false;
            ButtonVisibleCancel = true;

            // Next shows only if the program is installed or the task is not Installation, and
            // never for RestoreData or LoadMainFileData; e.g. task Installation with
            // IsProgramInstalled false gives no Next.
            ButtonVisibleNext = ((programInfo.IsProgramInstalled ||
                                  _executionSetupParameters.SetupTask != SetupTaskEnum.Installation) &&
                                 _executionSetupParameters.SetupTask != SetupTaskEnum.RestoreData &&
                                 _executionSetupParameters.SetupTask != SetupTaskEnum.LoadMainFileData);

            if (_executionSetupParameters.SetupTask == SetupTaskEnum.Installation ||
                _executionSetupParameters.SetupTask == SetupTaskEnum.Upgrading)
            {
                // After installing or upgrading, program info is read again from the install and
                // setup directories so MainFile and ProgramName reflect the installed copy; the
                // cast requires the main view's ViewModel to be a MainViewModel.
                _setupProgramInfo = new MileRex.InstallationData.InstallData(_executionSetupParameters.InstallDirectory,
                    _executionSetupParameters.SetupDirectory).GetProgramInfo();
                ((MainViewModel)_mainViewActions.ViewModel).UpdateProgramInfo(
                    _setupProgramInfo
                );
            }

            DoStartProgram = true;
            _finishDetails = finishDetails;

            if (!string.IsNullOrEmpty(executionSetupParameters.InstallDirectory))
            {
                // A null MainFile yields the install directory itself, and File.Exists returns
                // false for a directory.
                _programMainFileFullName = Path.Combine(executionSetupParameters.InstallDirectory,
                    _setupProgramInfo.MainFile ?? string.Empty);
            }


            // This check reads ErrorExists, which needs _finishDetails, so it must stay after that
            // assignment; it fires OnCancel before the view is even shown.
            if (_executionSetupParameters.IsAction && !ErrorExists &&
                (_executionSetupParameters.SetupTask != SetupTaskEnum.Update))
            {
                _mainViewActions.OnCancel?.Invoke();
            }
        }

        public IEnumerable<string> ErrorList => _finishDetails.ErrorList.Select(m => m.Message);

        public bool ErrorExists => _finishDetails.ErrorList != null && _finishDetails.ErrorList.Any();

        /// <summary>
        /// True only with no errors, the details allowing it, and the main file present on disk.
        /// </summary>
        public bool ShowExecCheckBox =>
            !ErrorExists && _finishDetails.ShowExecCheckBox && File.Exists(_programMainFileFullName);

        public bool RepairSuccess =>
            _executionSetupParameters.SetupTask == SetupTaskEnum.Repairing && !ErrorExists;

        public string ResultString => ErrorExists
            ? _finishDetails.GetResultStringError()
            // there can be string format for generation install success string with version of installed program
            : ResultStringSuccess;


        /// <summary>
        /// Messages are joined with a blank line between them, e.g. "A" and "B" become "A", two
        /// newlines, "B".
        /// </summary>
        private Helpers.ErrorsTakingHelper ErrorsTakingHelper => _errorsTakingHelper ??=
            new Helpers.ErrorsTakingHelper(_messageBoxService, _uiInteraction,
                string.Join(Environment.NewLine + Environment.NewLine, ErrorList),
                _mainViewActions.GetHandle());

        private string ResultStringSuccess
        {
            get
            {
                string stringSucces = _finishDetails.GetResultStringSuccess();
                if (_executionSetupParameters.SetupTask == SetupTaskEnum.Upgrading)
                {
                    // For upgrades the success text is a format string whose {0} receives the
                    // installed program version.
                    stringSucces = string.Format(stringSucces, _executionSetupParameters.ProgramVersionInstalled);
                }

                return stringSucces;
            }
        }

        public string AfterErrorActionText => _finishDetails.GetAfterErrorActionText();

        public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");
        public override string NextButtonText => ViewModelLocalizer.GetValue("NextButtonText");

        public override bool IsButtonCancelDefault => true;
        /// <summary>
        /// Cancel is the default button, so Next never is.
        /// </summary>
        public override bool IsButtonNextDefault => !IsButtonCancelDefault;

        public bool DoStartProgram
        {
            get => _doStartProgram;
            set
            {
                _doStartProgram = value;
                OnPropertyChanged(nameof(DoStartProgram));
            }
        }

        public string ProgramName => _setupProgramInfo.ProgramName;


        public override async Task OnClickCancelAsync()
        {
            // Guards against repeated clicks; the flag is set before the await and never cleared,
            // so only the first click acts.
            if (CancelButtonDisabled)
            {
                return;
            }

            CancelButtonDisabled = true;

            // Runs off the UI thread so launching the program and closing do not block the view.
            await Task.Run(() =>
            {
                if (ShowExecCheckBox && DoStartProgram && File.Exists(_programMainFileFullName))
                {
                    CmdHelper.RunCmd(_programMainFileFullName, string.Empty, false, false, false, false, "");
                }

                _mainViewActions.OnCancel?.Invoke();
            });
        }

        public override async Task OnClickNext()
        {
            await Task.Run(() =>
            {
                // Starts over from a fresh StartViewModel that shares the same program info and
                // parameters.
                _mainViewActions.OnNext?.Invoke(new StartViewModel(
                    _mainViewActions, _setupProgramInfo, _executionSetupParameters,
                    _uiInteraction, _messageBoxService));
            });
        }


        public string FinishSetupText => string.Format(ViewModelLocalizer.GetValue("FinishSetupText"), ProgramName);

        public string RunProgramCaption => string.Format(ViewModelLocalizer.GetValue("RunProgramCaption"), ProgramName);

        public string CopyErrorsTitle => ViewModelLocalizer.GetValue("Global", "Copy");
        public string SaveErrorsTitle => ViewModelLocalizer.GetValue("Global", "SaveToFile");

        public ICommand CopyErrorsListCommand => new RelayCommand(m => CopyErrorsList(), null);

        /// <summary>
        /// Supplied from outside and handed to the helper as the clipboard writer.
        /// </summary>
        public Action<string> CopyToClipboard { get; set; }

        // Every method that returns a task is implemented as async (to be awaitable and error handled in runtime trow)
        private async Task CopyErrorsList()
        {
            await ErrorsTakingHelper.CopyErrorsList(CopyToClipboard);
        }

        public ICommand SaveErrorsListCommand => new RelayCommand(m => SaveErrorsList(), null);


        private async Task SaveErrorsList()
        {
            await ErrorsTakingHelper.SaveErrorsList();
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // Rebuilding reruns the whole constructor, including the program info reload and the
            // possible immediate OnCancel.
            return new FinishViewModel(_mainViewActions, _setupProgramInfo,
                _executionSetupParameters, _finishDetails,
                _uiInteraction, _messageBoxService);
        }

        /// <summary>
        /// Holds what the finish screen shows; the result texts are delegates, so they are produced
        /// only when read. ErrorList starts empty, so ErrorExists is false until errors are added.
        /// </summary>
        public class FinishDetails
        {
            public Func<string> GetResultStringSuccess { get; set; }
            public Func<string> GetResultStringError { get; set; }
            public List<ResultMessage> ErrorList { get; set; }
            public bool ShowExecCheckBox { get; set; }
            public Func<string> GetAfterErrorActionText { get; set; }

            public FinishDetails()
            {
                ErrorList = new List<ResultMessage>();
            }
        }
    }
}
