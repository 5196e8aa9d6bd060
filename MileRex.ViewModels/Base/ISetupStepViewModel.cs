namespace MileRex.ViewModels.Base
{
    /// <summary>
    /// A step of the wizard as the main view model drives it.
    /// </summary>
    public interface ISetupStepViewModel
    {
        /// <summary>
        /// The step has nothing to ask: its Next runs as soon as it is shown.
        /// </summary>
        bool SkipStep { get; }

        Task OnClickNext();

        Task OnClickCancelAsync();

        /// <summary>
        /// A new instance of the step that keeps the user's choices, for going back to it.
        /// </summary>
        ISetupStepViewModel CreateViewModel();
    }
}
