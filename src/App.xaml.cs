/*
 * Starts the application: crash handling is set up first, then the dispatcher scheduler, then the
 * main window with its keyboard view model. The window's dispatcher and dialog host are handed to
 * UiHelper before the window is shown.
 */
using System.Windows;
using ObvaTia.Frameworks;
using ObvaTia.Helpers;
using ObvaTia.ViewModels;

namespace ObvaTia
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            CrashHelper.Instance.Initialize();
            // Runs on the UI thread, so the scheduler posts to it.
            DispatcherUtil.Initialize();
            var window = new MainWindow { DataContext = new KeyLayersViewModel() };
            UiHelper.Instance.SetDispatcher(window.Dispatcher);
            UiHelper.Instance.SetDialogControl(window.Dialog);
            MainWindow = window;
            window.Show();
        }
    }
}
