/*
 * Checks at startup whether the process holds the Windows Administrator role. If it does not, it
 * relaunches the same assembly through the shell with the elevation verb and then shuts the
 * current instance down.
 */
using System;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Diagnostics;

namespace DravilioLite
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private bool IsRunAsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);

            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (!IsRunAsAdministrator())
            {
                // Restart program and run as admin
                var exeName = Assembly.GetExecutingAssembly().CodeBase;

                ProcessStartInfo startInfo = new ProcessStartInfo(exeName);
                startInfo.UseShellExecute = true;
                // Verb is honoured only when UseShellExecute is true, and "runas" asks the shell
                // to prompt for elevation.
                startInfo.Verb = "runas";

                try
                {
                    Process.Start(startInfo);
                }

                catch (Exception)
                {
                    MessageBox.Show("Sorry, this application must be run as Administrator.");
                }

                // Shutdown runs whether or not the relaunch started, so an unelevated instance
                // never carries on past startup.
                App.Current.Shutdown();
            }
        }
    }
}
