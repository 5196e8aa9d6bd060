/*
 * Base of every wizard step: it holds the objects shared with the main view model and exposes the
 * button state the main window binds to. IsNavigationHided hides all buttons and by default makes
 * NextNotAvailable true. The tooltip flag is shown only when Next is blocked while the buttons are
 * visible. Next does nothing unless overridden, and Cancel asks the main view model to exit.
 */
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.ViewModels;

namespace MileRex.ViewModels.Base
{
    /// <summary>
    /// A wizard step: the state of the main window's buttons while it is shown, and what its
    /// buttons do.
    /// </summary>
    public abstract class SetupStepViewModelBase : ViewModelExt, ISetupStepViewModel
    {
        protected readonly MainViewActions _mainViewActions;
        protected SetupProgramInfo _setupProgramInfo;
        /// <summary>
        /// One instance is passed from step to step, so a choice stored here by one step is seen by
        /// the steps that follow.
        /// </summary>
        protected readonly ExecutionSetupParameters _executionSetupParameters;
        protected readonly UIInteractionClass _uiInteraction;
        protected readonly IMessageBox _messageBoxService;

        private bool _isNavigationHided;
        private bool _cancelButtonDisabled;

        protected SetupStepViewModelBase(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo,
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
        {
            _mainViewActions = mainViewActions;
            _setupProgramInfo = setupProgramInfo;
            _executionSetupParameters = executionSetupParameters;
            _uiInteraction = uiInteraction;
            _messageBoxService = messageBoxService;
            // ShowNextButtonToolTip is computed, so it is announced here whenever NextNotAvailable
            // is, including by overrides that raise NextNotAvailable themselves.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(NextNotAvailable))
                    OnPropertyChanged(nameof(ShowNextButtonToolTip));
            };
        }

        public bool ButtonVisiblePrev { get; protected set; }
        public bool ButtonVisibleNext { get; protected set; }
        public bool ButtonVisibleCancel { get; protected set; }

        public virtual string NextButtonText => ViewModelLocalizer.GetValue("Global", "NextButtonText");
        public virtual string CancelButtonText => ViewModelLocalizer.GetValue("Global", "CancelButtonText");

        public virtual bool IsButtonNextDefault => true;
        public virtual bool IsButtonCancelDefault => false;

        /// <summary>
        /// By default Next is blocked only while navigation is hidden; steps override this with
        /// their own checks.
        /// </summary>
        public virtual bool NextNotAvailable => IsNavigationHided;

        /// <summary>
        /// Why Next is not available; shown as the button's tooltip.
        /// </summary>
        public virtual string NextButtonInvalidToolTip => ViewModelLocalizer.GetValue("Global", "NextButtonInvalidToolTip");

        /// <summary>
        /// E.g. a step with hidden buttons gives false, while a visible step whose check fails
        /// gives true.
        /// </summary>
        public bool ShowNextButtonToolTip => NextNotAvailable && !IsNavigationHided;

        /// <summary>
        /// All buttons are hidden while the step works by itself.
        /// </summary>
        public bool IsNavigationHided
        {
            get => _isNavigationHided;
            protected set
            {
                _isNavigationHided = value;
                OnPropertyChanged(nameof(IsNavigationHided));
                // NextNotAvailable depends on this by default, so it is raised too.
                OnPropertyChanged(nameof(NextNotAvailable));
            }
        }

        public bool SkipStep { get; protected set; }

        public bool CancelButtonDisabled
        {
            get => _cancelButtonDisabled;
            protected set
            {
                _cancelButtonDisabled = value;
                OnPropertyChanged(nameof(CancelButtonDisabled));
            }
        }

        public virtual Task OnClickNext() => Task.CompletedTask;

        /// <summary>
        /// Leaves the wizard after asking the user.
        /// </summary>
        public virtual Task OnClickCancelAsync() => ((MainViewModel)_mainViewActions.ViewModel).Exit();

        /// <summary>
        /// Builds a fresh copy of the step carrying over its choices; MainViewModel calls it
        /// through CreateViewModel when going back.
        /// </summary>
        protected abstract ISetupStepViewModel CreateViewModelAndFillProps();

        public ISetupStepViewModel CreateViewModel() => CreateViewModelAndFillProps();
    }
}
