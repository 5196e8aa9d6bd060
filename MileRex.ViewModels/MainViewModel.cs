/*
 * Drives the wizard. The constructor picks the first step from the start task and the distribution
 * folder. OnNext, OnPrev and ShowStep move between steps, keeping a stack of earlier steps for
 * going back. Steps reach these methods through MainViewActions, which also carries the close
 * request and the window handle. A step marked SkipStep runs its Next as soon as it is shown,
 * blocking until done, and is never pushed, so Prev returns to the last step that asked something.
 * The results of the executed task are stored here for later steps.
 */
using MileRex.CheckVersion;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.ModelInteraction;
using MileRex.ViewModels.SupportRequest;
using Ralvenor.Model.Shared.Enums;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;
using Ralvenor.UI.Common.ViewModels;
using System.Windows.Input;

namespace MileRex.ViewModels
{
    /// <summary>
    /// The main window: the current step, the steps behind it, and the window's buttons.
    /// </summary>
    public class MainViewModel : ViewModelExt
    {
        private readonly SetupAutoRunDetails _setupAutoRunDetails;
        private readonly UIInteractionClass _uiInteraction;
        private readonly HelpService _helpService;
        private readonly MainViewActions _mainViewActions;
        /// <summary>
        /// Steps the user can return to, newest on top; they are rebuilt through CreateViewModel
        /// rather than shown again.
        /// </summary>
        private readonly Stack<ISetupStepViewModel> _history = new Stack<ISetupStepViewModel>();
        private SetupProgramInfo _setupProgramInfo;
        private ISetupStepViewModel _currentStep;

        public MainViewModel(SetupProgramInfo setupProgramInfo, SetupAutoRunDetails setupAutoRunDetails,
            UIInteractionClass uiInteraction, IMessageBox messageBoxService, HelpService helpService)
        {
            _setupProgramInfo = setupProgramInfo;
            _setupAutoRunDetails = setupAutoRunDetails;
            _uiInteraction = uiInteraction;
            _helpService = helpService;
            // Handle is read through a lambda, so steps get the value set after construction.
            _mainViewActions = new MainViewActions(OnPrev, OnNext, () => OnRequestClose?.Invoke(this, EventArgs.Empty), this, () => Handle);

            // The single parameters object handed to the first step.
            var parameters = new ExecutionSetupParameters
            {
                SetupTask = setupAutoRunDetails.SetupTask,
                SetupDirectory = setupProgramInfo.SetupDirectory,
                RenewFile = setupAutoRunDetails.RenewFile
            };
            SetupTaskEnum task = setupAutoRunDetails.SetupTask;
            // Order matters: a support request needs no distribution, and no folder means the
            // distribution must be unpacked first. A folder without setup.ini is an error, and
            // only after these checks do Upgrading, Check and the normal start apply.
            if (task == SetupTaskEnum.SupportRequest)
                OnNext(new SelectProgramViewModel(_mainViewActions, setupProgramInfo, parameters, uiInteraction, messageBoxService));
            else if (string.IsNullOrEmpty(setupProgramInfo.SetupDirectory))
                OnNext(new UnpackViewModel(_mainViewActions, setupProgramInfo, parameters, uiInteraction, messageBoxService));
            else if (!File.Exists(Path.Combine(setupProgramInfo.SetupDirectory, "setup.ini")))
                OnNext(new ErrorViewModel(_mainViewActions, () => string.Format(ViewModelLocalizer.GetValue("SetupIniNotFound"), setupProgramInfo.SetupDirectory),
                    uiInteraction, messageBoxService));
            else if (task == SetupTaskEnum.Upgrading)
                OnNext(new ExecViewModel(_mainViewActions, setupProgramInfo, parameters, uiInteraction, messageBoxService));
            else if (task == SetupTaskEnum.Check)
            {
                // The version is checked before the results step is shown, since that step reads
                // the errors from the parameters.
                parameters.CheckVerErrors = VersionChecker.Check(setupProgramInfo);
                OnNext(new CheckResultsViewModel(_mainViewActions, setupProgramInfo, parameters, uiInteraction, messageBoxService));
            }
            else
                OnNext(new StartViewModel(_mainViewActions, setupProgramInfo, parameters, uiInteraction, messageBoxService));
        }

        public ISetupStepViewModel CurrentStep
        {
            get => _currentStep;
            private set
            {
                _currentStep = value;
                OnPropertyChanged(nameof(CurrentStep));
            }
        }

        /// <summary>
        /// Дескриптор окна мастера
        /// </summary>
        public nint Handle { get; set; }

        public event EventHandler OnRequestClose;

        /// <summary>
        /// The results of the last task run; unsuccessful until a task has run.
        /// </summary>
        public ExecutionSetupResults ExecutionSetupResults { get; set; } = new ExecutionSetupResults();

        public string Title => string.Format(ViewModelLocalizer.GetValue("Title"), _setupProgramInfo.ProgramName);

        /// <summary>
        /// Checking the version and the support request run in the window of their own task.
        /// </summary>
        public bool IsSpecialTask => _setupAutoRunDetails.SetupTask is SetupTaskEnum.Check or SetupTaskEnum.SupportRequest;

        public bool HideHelpButton => HelpService.FindHelpFile(_setupProgramInfo.SetupDirectory) == null;

        /// <summary>
        /// Each read builds a new command bound to whatever step is current when it runs.
        /// </summary>
        public ICommand NextCommand => new RelayCommand(m => CurrentStep.OnClickNext());
        public ICommand PrevCommand => new RelayCommand(m => OnPrev());
        public ICommand CancelCommand => new RelayCommand(m => CurrentStep.OnClickCancelAsync());
        public ICommand HelpCommand => new RelayCommand(m => ShowHelp());

        public void ShowHelp() => _helpService.ShowHelp(_setupProgramInfo.SetupDirectory);

        public void UpdateProgramInfo(SetupProgramInfo setupProgramInfo)
        {
            _setupProgramInfo = setupProgramInfo;
            OnPropertyChanged(nameof(Title));
        }

        /// <summary>
        /// Closes the wizard once the user agrees.
        /// </summary>
        public async Task Exit()
        {
            // No is the default, so a dismissed question does not close; only Yes calls OnCancel,
            // which raises OnRequestClose.
            if (await _uiInteraction.UserQuestionsHandler.AskUserNewAsync(ViewModelLocalizer.GetValue("ExitMessage"), ViewModelLocalizer.GetValue("ExitTitle"),
                    MessageBoxIcon.Question, new List<MessageBoxButton> { MessageBoxButton.Yes, MessageBoxButton.No }, false, Handle, MessageBoxButton.No) == MessageBoxButton.Yes)
                _mainViewActions.OnCancel();
        }

        /// <summary>
        /// Shows the step; a step that asks nothing goes on at once and is not returned to by Prev.
        /// </summary>
        private void OnNext(ISetupStepViewModel step)
        {
            // E.g. Start, then Exec (skipped), then Finish: the stack holds only Start, so Prev
            // from Finish rebuilds Start.
            if (_currentStep != null && !_currentStep.SkipStep)
                _history.Push(_currentStep);
            ShowStep(step);
        }

        private void OnPrev()
        {
            // Prev at the first step does nothing; the current step is dropped, not pushed.
            if (_history.Count > 0)
                ShowStep(_history.Pop().CreateViewModel());
        }

        private void ShowStep(ISetupStepViewModel step)
        {
            // CurrentStep is set before the skipped step runs, so the view shows it while it
            // works; its own OnNext then nests inside this call.
            CurrentStep = step;
            // Run on the thread pool, so waiting here never blocks a continuation of the UI thread.
            if (step.SkipStep)
                Task.Run(step.OnClickNext).Wait();
        }
    }
}
