/*
 * Only the Cancel button is made visible. It is the default button and shows this class's
 * localized CancelButtonText. Pressing it runs OnCancel on a worker thread. The request parameters
 * are exposed for the view and handed unchanged to the copy made by CreateViewModelAndFillProps.
 */
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Abstractions;
using MileRex.ViewModels.Base;
using Ralvenor.UI.Common.Abstractions;
using RalvenorTools.Model.SupportRequest;

namespace MileRex.ViewModels.SupportRequest
{
    /// <summary>
    /// Last step of a support request: the request is sent, and its text can be copied.
    /// </summary>
    public class FinishRequestViewModel : SupportRequestSetupStepBaseViewModel
    {
        public FinishRequestViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo,
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService,
            SupportRequestParameters supportRequestParameters)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            SupportRequestParameters = supportRequestParameters;
            ButtonVisibleCancel = true;
        }

        public SupportRequestParameters SupportRequestParameters { get; }

        public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");

        public override bool IsButtonCancelDefault => true;

        public override async Task OnClickCancelAsync()
        {
            // Without an OnCancel handler pressing the button does nothing.
            await Task.Run(() => _mainViewActions.OnCancel?.Invoke());
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The copy gets the same parameters object, not a new request, so what was entered is
            // kept.
            return new FinishRequestViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction,
                _messageBoxService, SupportRequestParameters);
        }
    }
}
