/*
 * Allows one running copy: at startup the app finds processes sharing its name and shuts down if
 * another exists.
 */
using System.Windows;
using System.Diagnostics;

namespace torriVan
{
    /// <summary>
    /// Logique d'interaction pour App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            var curProcess = Process.GetCurrentProcess();
            var allProcesses = Process.GetProcessesByName(curProcess.ProcessName);
            // The list includes this process, so more than one means another copy runs.
            if (allProcesses.Length > 1)
            {
                Application.Current.Shutdown();
            } else
            {
                base.OnStartup(e);
            }
        }
    }
}
