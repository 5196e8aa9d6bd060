using Ralvenor.UI.Wpf;
using MileRex.Model.Shared;
using MileRex.Model.Shared.Helpers;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.Model.Shared.UIInteraction.ForAuto;
using MileRex.ViewModels;
using MileRex.ViewModels.ModelInteraction;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Key = System.Windows.Input.Key;

namespace MileRex.UI
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set only by the view model's close request, so Window_Closing can tell a programmatic
        /// close from a user one.
        /// </summary>
        bool _closeRequested;

        public MainWindow()
        {
            InitializeComponent();

            // The window style comes from resources at run time, because the resource data is not
            // ready at compile time.
            Style = (Style)FindResource(typeof(Window)); // Установка стиля окна (период компиляции стиль не мог задаться из-за неподготовленности данных ресурса)

            if (PlatformsHelper.IsRunningUnderWine()) // Окно при смене стиля на Window размер рабочей области изменяется
                Loaded += (_, _) =>
                {
                    // Скачок ширины при отрисовке окна.
                    var w = Width;
                    // Nudging the width by one and restoring it forces a re-layout. Under Wine the
                    // client area changes when the style switches to Window.
                    Width += 1;
                    Width = w;
                };

            Loaded += MainWindow_Loaded;
            PreviewKeyDown += MainWindow_PreviewKeyDown;
        }

        /// <summary>
        /// Обработка горячих клавиш
        /// </summary>
        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey, so Alt+F1
            // and Alt+Esc still match.
            Key keyCode = e.Key == Key.System ? e.SystemKey : e.Key;

            if (keyCode == Key.F1)
            {
                // F1 does nothing while the help button is hidden, so the hotkey follows the
                // visible UI.
                if (DataContext is MainViewModel vm && !vm.HideHelpButton)
                    vm.ShowHelp();
            }
            else if (keyCode == Key.Escape)
            {
                // Escape exits only during a special task. Exit runs off the UI thread so that any
                // dialogs it raises can still be dispatched.
                if (DataContext is MainViewModel vm && vm.IsSpecialTask)
                    Task.Run(vm.Exit);
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Company resources load before the handle is handed to the view model.
            this.LoadCompanyResources();

            var viewModel = DataContext as MainViewModel;

            Activate();
            Focus();

            if (viewModel != null)
            {
                // The view model gets the native handle only after Loaded, once the window exists.
                viewModel.Handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                // The close request may arrive from a worker thread, so Close is marshalled to the
                // dispatcher. The flag is set first so that Window_Closing lets this close
                // through.
                viewModel.OnRequestClose += (s, ee) =>
                {
                    _closeRequested = true;
                    Dispatcher.Invoke(Close);
                };
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Topmost is set in OnInitialized and cleared here once content is drawn, which brings
            // the window to the front once without keeping it above others.
            Topmost = false;            
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Topmost = true;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A user close such as Alt+F4 or the title bar is cancelled and routed through
            // vm.Exit. The window then closes only when the view model raises OnRequestClose.
            if (!_closeRequested)
            {
                if (DataContext is MainViewModel vm)
                {
                    e.Cancel = true;
                    Task.Run(vm.Exit);
                }
            }
        }
    }



    /// <summary>
    /// Entry point that builds the main view model and shows the installer window as a modal
    /// dialog.
    /// </summary>
    public class Starter
    {
        /// <summary>
        /// Точка входа визуального инсталлятора
        /// </summary>
        /// <param name="setupProgramInfo">Информация об устанавливаемой программе</param>
        /// <param name="setupAutoRunDetails">Параметры для автоустановки</param>
        /// <param name="parentWindow">Родительское окно</param>
        /// <param name="ownerHandle">Дескриптор родительского окна (Наследует ParentWindow)</param>
        /// <param name="executionSetupResults">Объект с информацией о результатах установки</param>
        /// <returns>Результат установки</returns>
        public bool Start(
            SetupProgramInfo setupProgramInfo,
            SetupAutoRunDetails setupAutoRunDetails,
            Window parentWindow,
            nint ownerHandle,
            out ExecutionSetupResults executionSetupResults)
        {
            // Overload that uses automatic progress handling and WPF question dialogs.
            return Start(
                setupProgramInfo,
                setupAutoRunDetails,
                new UIInteractionClass(new ProgressInteractionAuto(), new UserQuestionsHandlerWpf()),
                parentWindow,
                ownerHandle,
                out executionSetupResults);
        }        

        /// <summary>
        /// Точка входа визуального инсталлятора
        /// </summary>
        /// <param name="setupProgramInfo">Информация об устанавливаемой программе</param>
        /// <param name="setupAutoRunDetails">Параметры для автоустановки</param>
        /// <param name="uiInteraction">Объект, взаимодействуюший с пользователем</param>
        /// <param name="parentWindow">Родительское окно</param>
        /// <param name="ownerHandle">Дескриптор родительского окна (Наследует ParentWindow)</param>
        /// <param name="executionSetupResults">Объект с информацией о результатах установки</param>
        /// <returns>Результат установки</returns>
        public bool Start(
            SetupProgramInfo setupProgramInfo,
            SetupAutoRunDetails setupAutoRunDetails,
            UIInteractionClass uiInteraction,
            Window parentWindow,
            nint ownerHandle,
            out ExecutionSetupResults executionSetupResults)
        {
            // The help service is disposed when Start returns, which is after the modal dialog has
            // closed.
            using var helpService = new HelpService();
           
            // Создание ModelView и окна, который будут отображать работу установщика
            var viewModel = new MainViewModel(
                setupProgramInfo,
                setupAutoRunDetails,
                uiInteraction,
                new MessageBoxService(uiInteraction),
                helpService);

            // ShowDialog blocks until the window closes, so the results read below are final.
            new WpfDialogHelper<MainViewModel>(viewModel, new MainWindow(), parentWindow, ownerHandle)
                .ShowDialog();

            executionSetupResults = viewModel.ExecutionSetupResults;
            // Success means no error messages were recorded, whatever the results object holds.
            return !uiInteraction.ResultMessagesHandler.ContainsErrors;
        }
    }
}
