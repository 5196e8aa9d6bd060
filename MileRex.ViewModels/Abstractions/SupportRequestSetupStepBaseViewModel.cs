/*
 * Common base of the support-request steps; it adds nothing and hands all its dependencies to
 * SetupStepViewModelBase.
 */
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using Ralvenor.UI.Common.Abstractions;

namespace MileRex.ViewModels.Abstractions
{
    /// <summary>
    /// Base of the steps of a support request (/SUPPORT).
    /// </summary>
    public abstract class SupportRequestSetupStepBaseViewModel : SetupStepViewModelBase
    {
        /// <summary>
        /// Protected, so only derived steps are built; each argument goes to the base unchanged.
        /// </summary>
        protected SupportRequestSetupStepBaseViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo,
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
        }
    }
}
