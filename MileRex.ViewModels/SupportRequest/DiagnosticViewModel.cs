/*
 * All the work happens in OnClickNext, synchronously. WereErrors records whether the first check
 * found anything, even when the repair then clears every error. The last list of errors goes
 * through the execution parameters to the results step, which gets this request's parameters
 * object.
 */
using MileRex.CheckVersion;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Abstractions;
using MileRex.ViewModels.Base;
using Ralvenor.UI.Common.Abstractions;
using RalvenorTools.Model.SupportRequest;

namespace MileRex.ViewModels.SupportRequest
{
    /// <summary>
    /// Checks the installation as soon as it is shown, repairs the files it lacks and checks again.
    /// </summary>
    public class DiagnosticViewModel : SupportRequestSetupStepBaseViewModel
    {
        private readonly SupportRequestParameters _supportRequestParameters;

        public DiagnosticViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo,
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService,
            SupportRequestParameters supportRequestParameters)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            _supportRequestParameters = supportRequestParameters;
            IsNavigationHided = true;
            SkipStep = true;
        }

        public string ProgramName => _setupProgramInfo.ProgramName;

        public override Task OnClickNext()
        {
            var errors = VersionChecker.Check(_setupProgramInfo);
            // Taken from the first check, so the request reports errors found before the repair.
            _supportRequestParameters.WereErrors = errors.Any();
            if (_supportRequestParameters.WereErrors)
            {
                VersionChecker.Repair(_setupProgramInfo);
                // Checked once more, so the results show only what the repair left.
                errors = VersionChecker.Check(_setupProgramInfo);
            }

            _executionSetupParameters.CheckVerErrors = errors;
            // OnNext is invoked directly here, so it must be set.
            _mainViewActions.OnNext(new DiagnosticResultsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters,
                _uiInteraction, _messageBoxService, _supportRequestParameters));
            // Everything is done before returning, on the calling thread.
            return Task.CompletedTask;
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            return new DiagnosticViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction,
                _messageBoxService, _supportRequestParameters);
        }
    }
}
