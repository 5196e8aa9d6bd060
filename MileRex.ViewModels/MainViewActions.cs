/*
 * Bundles the navigation callbacks, main view model and window handle provider that every setup
 * step receives. Steps call OnNext with the next step's view model and OnCancel to close setup.
 */
using Ralvenor.UI.Common.ViewModels;
using MileRex.ViewModels.Base;

namespace MileRex.ViewModels
{
    public class MainViewActions
    {
        public MainViewActions(Action onPrev, Action<ISetupStepViewModel> onNext, Action onCancel,
            ViewModelExt viewModel, Func<nint> getHandleFunc)
        {
            OnPrev = onPrev;
            OnNext = onNext;
            OnCancel = onCancel;
            ViewModel = viewModel;
            GetHandle = getHandleFunc;
        }

        public Action OnPrev { get; private init; }
        public Action<ISetupStepViewModel> OnNext { get; private init; }
        public Action OnCancel { get; private init; }
        public ViewModelExt ViewModel { get; private set; }

        /// <summary>
        /// A function, so each call returns the handle current at that time.
        /// </summary>
        public Func<nint> GetHandle { get; private set; }
    }
}
