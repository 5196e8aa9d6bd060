/*
 * Shows the outcome of the version check as a setup step, deriving every text and button state
 * from the error list held in the shared execution parameters. An empty list counts as success; a
 * user-cancel error hides the Next button and the next-step text. Next routes to the error display
 * step when errors exist and to the start step otherwise, while Cancel forwards to the main view's
 * cancel action. Copying and saving the errors go through one helper, created on first use.
 */
using Ralvenor.UI.Common;
using Ralvenor.UI.Common.Commands;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;
using MileRex.ViewModels.Base;
using System;
using System.Threading.Tasks;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Environment = System.Environment;
using MileRex.CheckVersion.ErrorResults;

namespace MileRex.ViewModels
{
    public class CheckResultsViewModel : SetupStepViewModelBase
    {
        public CheckResultsViewModel(MainViewActions mainViewActions, SetupProgramInfo programInfo, ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService) : base(mainViewActions, programInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            ButtonVisiblePrev = false;
            // Read once at construction, so errors added later do not change Next's visibility;
            // the check compares exact types, so subclasses of the cancel error do not count.
            ButtonVisibleNext = !IsCancelled;
            ButtonVisibleCancel = true;
        }

        private bool IsCancelled => _executionSetupParameters.CheckVerErrors.Any(m=>m.GetType() == typeof(CheckVerErrorUserCancelled));
        public IEnumerable<string> ErrorList => _executionSetupParameters.CheckVerErrors.Select(m=>m.GetMessage());

        public bool ErrorExists => _executionSetupParameters.CheckVerErrors.Any();

        /// <summary>
        /// The key is built by suffix, e.g. "ResultStringError" when any error exists and
        /// "ResultStringSuccess" for an empty list.
        /// </summary>
        public string ResultString => ViewModelLocalizer.GetValue("ResultString" + (ErrorExists ? "Error" : "Success"));

        public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");
        public override string NextButtonText
        {
            get
            {
                if (!ErrorExists) return ViewModelLocalizer.GetValue("Continue");
                return ViewModelLocalizer.GetValue("NextButtonText");
            }
        }

        public string NextStepString => ViewModelLocalizer.GetValue("NextStepString" + (ErrorExists ? "Error" : "Success"));

        public string ProgramName => _setupProgramInfo.ProgramName;

        public override bool IsButtonCancelDefault => !ErrorExists;
        public override bool IsButtonNextDefault => !IsButtonCancelDefault;
        public bool NextStepStringVisible => !IsCancelled;

        public string CopyErrorsTitle => ViewModelLocalizer.GetValue("Global", "Copy");
        public string SaveErrorsTitle => ViewModelLocalizer.GetValue("Global", "SaveToFile");

        public override async Task OnClickNext()
        {
            // SetupTask is set before the next view model is built, so that step is created with
            // ShowErrors already in the shared parameters.
            if (ErrorExists)
            {
                _executionSetupParameters.SetupTask = SetupTaskEnum.ShowErrors;
                // The navigation callback runs on a thread-pool thread via Task.Run, not on the
                // caller's thread; a null OnNext makes the click do nothing.
                await Task.Run(() => _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)));
            }
            else
            {
                await Task.Run(() => _mainViewActions.OnNext?.Invoke(new StartViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)));
            }
        }

        public override async Task OnClickCancelAsync()
        {
            await Task.Run(() => _mainViewActions.OnCancel?.Invoke());
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            return new CheckResultsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService);
        }

        public string FinishSetupText => String.Format(ViewModelLocalizer.GetValue("FinishSetupText"), ProgramName);

        ErrorsTakingHelper? _errorsTakingHelper;
        /// <summary>
        /// Built on first access and reused, so the joined text, with messages separated by a blank
        /// line, reflects the errors present at that moment.
        /// </summary>
        ErrorsTakingHelper ErrorsTakingHelper => _errorsTakingHelper ?? (_errorsTakingHelper = new ErrorsTakingHelper(_messageBoxService, _uiInteraction, String.Join(Environment.NewLine + Environment.NewLine, ErrorList), _mainViewActions.GetHandle()));

        /// <summary>
        /// A new command object is returned on each read of the property.
        /// </summary>
        public ICommand CopyErrorsListCommand => new RelayCommand((m)=>CopyErrorsList());
        /// <summary>
        /// Passed to the helper on each copy and may still be null if the view has not set it.
        /// </summary>
        public Action<string> CopyToClipboard { get; set; }
        private async Task CopyErrorsList()
        {
            await ErrorsTakingHelper.CopyErrorsList(CopyToClipboard);
        }

        public ICommand SaveErrorsListCommand => new RelayCommand((m) => SaveErrorsList());
        private async Task SaveErrorsList()
        {
            await ErrorsTakingHelper.SaveErrorsList();
        }
    }
}
