/*
 * Runs the chosen setup task as a step that is shown with hidden buttons and left out of the
 * history. It stores the results on the main view model and moves on to a finish step built from
 * them.
 */
using MileRex.InstallationData;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.MessagesHandler;
using MileRex.ViewModels.Base;
using Ralvenor.UI.Common.Abstractions;

namespace MileRex.ViewModels
{
    /// <summary>
    /// Runs the task of the execution parameters as soon as it is shown, then goes on to the
    /// finish step.
    /// </summary>
    public class ExecViewModel : SetupStepViewModelBase
    {
        public ExecViewModel(MainViewActions mainViewActions, SetupProgramInfo programInfo,
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, programInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            // SkipStep makes MainViewModel run OnClickNext as soon as the step is shown, and keeps
            // the step out of the Prev history.
            IsNavigationHided = true;
            SkipStep = true;
        }

        public string ProgramName => _setupProgramInfo.ProgramName;

        public override Task OnClickNext()
        {
            // Cleared first, because Execute decides success from whether these messages contain
            // errors.
            _uiInteraction.ResultMessagesHandler.Messages.Clear();
            ExecutionSetupResults results = InstallOperations.Execute(_setupProgramInfo, _executionSetupParameters, _uiInteraction);
            ((MainViewModel)_mainViewActions.ViewModel).ExecutionSetupResults = results;

            SetupTaskEnum task = _executionSetupParameters.SetupTask;
            // The texts are lambdas, read when the finish step asks for them; the local task is
            // captured so they see the task of this run.
            var finishDetails = new FinishViewModel.FinishDetails
            {
                GetResultStringSuccess = () => ViewModelLocalizer.GetValue(task == SetupTaskEnum.Upgrading ? "ResultStringUpgraded" : "ResultStringSuccess"),
                GetResultStringError = () => ViewModelLocalizer.GetValue("ResultStringError"),
                GetAfterErrorActionText = () => ViewModelLocalizer.GetValue("AfterErrorActionText"),
                // The errors of the task, and those of the version check that ShowErrors shows.
                ErrorList = _uiInteraction.ResultMessagesHandler.Messages.Where(m => m.IsError)
                    .Concat(_executionSetupParameters.CheckVerErrors.Select(m => new ResultMessage(m.GetMessage(), true))).ToList(),
                ShowExecCheckBox = task is SetupTaskEnum.Install or SetupTaskEnum.Installation
            };
            // Going to the finish step does not push this step, so Prev from there skips it.
            _mainViewActions.OnNext(new FinishViewModel(_mainViewActions, results.ResultProgramInfo, _executionSetupParameters, finishDetails,
                _uiInteraction, _messageBoxService));
            return Task.CompletedTask;
        }

        /// <summary>
        /// A rebuilt copy runs the task again when shown, since its constructor sets SkipStep.
        /// </summary>
        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            return new ExecViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService);
        }
    }
}
