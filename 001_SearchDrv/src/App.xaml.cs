/*
 * Shows the main window once the base startup has run, and on exit saves the user settings before
 * the base exit handling.
 */
using System.Windows;
using SearchDrv.Properties;

namespace SearchDrv
{
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Settings.Default.Save();
            base.OnExit(e);
        }
    }
}
