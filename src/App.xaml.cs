/*
 * Starts the WPF application. It quits at once if another process with the same name is running.
 * Otherwise a background task shows a loading window for two seconds, then replaces it with the
 * main window, whose MainViewModel takes its board and title from Constant.BoardSelected.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Diagnostics;
using QUALEDOR.Utility;

namespace QUALEDOR
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string OutputAsBinary(int input)
        {
            // The value is written in base 2 and padded to eight digits, so 5 becomes "00000101".
            // Longer results are not cut, and a negative int gives all 32 two's-complement digits.
            return Convert.ToString(input, 2).PadLeft(8, '0');
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Check if QUALEDOR process is already running
            string processName = Process.GetCurrentProcess().ProcessName;
            // The current process matches its own name, so more than one match means another
            // instance exists.
            var isAlreadyRunning = Process.GetProcesses().Count(p => p.ProcessName == processName) > 1;
            if (isAlreadyRunning)
            {
                Environment.Exit(0); // QUALEDOR process is already running
            }

            LoadingGUI loadingGUI = null;
            // The two-second wait runs on a pool thread so the UI thread stays free to draw the
            // loading window. Each window is created inside Dispatcher.Invoke because WPF objects
            // must be built on the UI thread.
            Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    loadingGUI = new LoadingGUI();
                    ViewModel.LoadingGUIViewModel viewModel = new ViewModel.LoadingGUIViewModel();
                    loadingGUI.DataContext = viewModel;
                    loadingGUI.Show();
                });
                System.Threading.Thread.Sleep(2000);

                // loadingGUI is already set here because the first Invoke is synchronous and
                // finishes before the sleep.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var mainWindow = new MainWindow();
                    loadingGUI.Close();
                    mainWindow.Show();

                    Utility.SQLliteCommands database = new Utility.SQLliteCommands();
                    var viewModel = new ViewModel.MainViewModel();
                    mainWindow.DataContext = viewModel;
                    viewModel.BoardSelected = Utility.Constant.BoardSelected;
                    viewModel.Title = "OBSARIA GUI " + Utility.Constant.BoardSelected;


                });
            });
        }
    }
}
