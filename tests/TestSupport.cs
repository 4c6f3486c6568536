namespace RemoteDesktopManager.AddOn.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;

    using Microsoft.Win32;

    using RemoteDesktopManager.AddOn.SecureCRTAddOn;

    using Xunit;

    /// <summary>
    /// A config folder with saved sessions, the installation path pointed at the SecureCRT
    /// stand-in, and the started SecureCRT processes ended afterwards.
    /// </summary>
    public class AddOnFixture : IDisposable
    {
        public AddOnFixture()
        {
            this.ConfigFolder = Path.Combine(Path.GetTempPath(), "securecrt-tests-" + Guid.NewGuid().ToString("N"));
            this.WriteSession("Lab/router1", "S:\"Hostname\"=router1.example.net");
            this.WriteSession("web", "S:\"Username\"=admin\r\ns:\"hostname\"= web.example.net ");
            this.WriteSession("empty", "S:\"Hostname\"=");
            this.WriteSession("Default", "S:\"Hostname\"=default.example.net");
            this.WriteSession("Lab/__FolderData__", string.Empty);
            this.StandInFolder = FindStandInFolder();
            AddOnServices.SetInstallationPath("SecureCRT", this.StandInFolder);
        }

        public string ConfigFolder { get; private set; }

        public string StandInFolder { get; private set; }

        public static string Xml(string sharedFolder, string sessionName)
        {
            return new SecureCRTConfiguration { SharedSessionsDirectory = sharedFolder, SessionName = sessionName }.ToXml();
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// The arguments that a started process got, read from /proc once it has run its program.
        /// </summary>
        public static string[] Arguments(Process process)
        {
            string[] arguments;
            int tries = 0;
            do
            {
                Thread.Sleep(50);
                arguments = File.ReadAllText("/proc/" + process.Id + "/cmdline").TrimEnd('\0').Split('\0');
            }
            while (!arguments[0].EndsWith("SecureCRT.exe") && ++tries < 100);
            return arguments.Skip(1).ToArray();
        }

        /// <summary>
        /// Runs the steps, one a timer tick, on the dialog of type T while the code under test
        /// shows it, and closes the dialog after the last step if it is still open, so a failing
        /// test never hangs. Disposing the timer ends the steps.
        /// </summary>
        public static IDisposable WhenShown<T>(params Action<T>[] steps) where T : Form
        {
            int step = 0;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    if (step < steps.Length)
                    {
                        steps[step++](form);
                    }
                    else
                    {
                        form.Close();
                    }
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Runs act with the registry's Config Path set to folder, then puts the old value back.
        /// </summary>
        public static void WithLocalConfigPath(string folder, Action act)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\VanDyke\SecureCRT"))
            {
                object old = key.GetValue("Config Path");
                key.SetValue("Config Path", folder);
                try
                {
                    act();
                }
                finally
                {
                    if (old == null)
                    {
                        key.DeleteValue("Config Path");
                    }
                    else
                    {
                        key.SetValue("Config Path", old);
                    }
                }
            }
        }

        public void Dispose()
        {
            foreach (Process process in Process.GetProcessesByName("SecureCRT"))
            {
                process.Kill();
            }
            Directory.Delete(this.ConfigFolder, true);
        }

        private static string FindStandInFolder()
        {
            DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(directory.FullName, "stubs/SecureCRT/SecureCRT.exe")))
            {
                directory = directory.Parent;
            }
            return Path.Combine(directory.FullName, "stubs/SecureCRT");
        }

        private void WriteSession(string name, string content)
        {
            string file = Path.Combine(this.ConfigFolder, "Sessions", name + ".ini");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content + "\r\n");
        }
    }

    [CollectionDefinition("AddOns")]
    public class AddOnCollection : ICollectionFixture<AddOnFixture>
    {
    }
}
