/*
 * Shows a single error message as a setup step with only Cancel visible, using empty program info
 * and no execution parameters. The message comes from a supplied function, called on each read.
 */
using Ralvenor.UI.Common;
using Ralvenor.UI.Common.Abstractions;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using System;

namespace MileRex.ViewModels
{
    public class ErrorViewModel : SetupStepViewModelBase
    {
        private readonly Func<string> _getErrorMessageFunc;

        public ErrorViewModel(MainViewActions mainViewActions, Func<string> getErrorMessageFunc, UIInteractionClass uiInteraction, IMessageBox messageBoxService) : base(mainViewActions, new SetupProgramInfo(), null, uiInteraction, messageBoxService)
        {
            ButtonVisibleCancel = true;
            _getErrorMessageFunc = getErrorMessageFunc;
        }

        public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");

        public string ErrorMessage => _getErrorMessageFunc.Invoke();


        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The copy shares the same message function, so both instances show the same current
            // message.
            return new ErrorViewModel(_mainViewActions, _getErrorMessageFunc, _uiInteraction, _messageBoxService);
        }

    }
}
