// Stands in for the add-on host's services: installation paths, encryption, messages, waits,
// window look-ups, embedded frames, images and sessions, done plainly so the add-ons can run.
// Messages go to standard error instead of modal boxes, so scripted runs and tests don't block.
namespace RemoteDesktopManager.AddOn
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public static class AddOnServices
    {
        private static readonly Dictionary<string, string> defaultPaths = new Dictionary<string, string>();
        private static readonly Dictionary<string, string[]> executables = new Dictionary<string, string[]>();
        private static readonly Dictionary<string, string> installationPaths = new Dictionary<string, string>();

        static AddOnServices()
        {
            ApplicationVersion = typeof(AddOnServices).Assembly.GetName().Version.ToString();
        }

        public static string ApplicationVersion { get; set; }

        #region Installation paths

        public static void RegisterInstallationPath(string registryKey, string application, string defaultPath, string[] applicationExecutables, string caption, string registryValueName, string downloadUrl, Image smallImage, Image largeImage)
        {
            defaultPaths[application] = defaultPath;
            executables[application] = applicationExecutables;
        }

        /// <summary>
        /// The host's setting for the application's folder; null or empty gives back the default.
        /// </summary>
        public static void SetInstallationPath(string application, string path)
        {
            installationPaths[application] = path;
        }

        public static string GetInstallationPath(string application)
        {
            string path;
            if (installationPaths.TryGetValue(application, out path) && !string.IsNullOrEmpty(path))
            {
                return path;
            }
            return defaultPaths.TryGetValue(application, out path) ? path : null;
        }

        public static bool EnsureConfiguredInstallationPath(string application)
        {
            string path = GetInstallationPath(application);
            string[] names;
            if (path != null && executables.TryGetValue(application, out names) && names.Any(name => File.Exists(Path.Combine(path, name))))
            {
                return true;
            }
            ShowWarningMessage(application + ": no executable in the installation path " + path);
            return false;
        }

        #endregion

        #region Encryption

        public static string Encrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            using (Aes aes = CreateAes(key))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        public static string Decrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            byte[] data = Convert.FromBase64String(text);
            using (Aes aes = CreateAes(key))
            {
                aes.IV = data.Take(16).ToArray();
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return aes;
        }

        #endregion

        #region Messages and waits

        public static void ShowWarningMessage(string message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void ShowValidationMessage(string message)
        {
            Console.Error.WriteLine("Validation: " + message);
        }

        public static void LogSilentError(Exception exception)
        {
            Console.Error.WriteLine("Error: " + exception.Message);
        }

        public static void ShowWaitVPN(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        #endregion

        #region Windows, frames, images and sessions

        /// <summary>
        /// True when an X window whose title holds both windowName and application is up.
        /// </summary>
        public static bool IsWindowPresent(string application, string windowName)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("xwininfo", "-root -tree");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            using (Process xwininfo = Process.Start(startInfo))
            {
                string output = xwininfo.StandardOutput.ReadToEnd();
                xwininfo.WaitForExit();
                foreach (string line in output.Split('\n'))
                {
                    string[] parts = line.Split('"');
                    if (parts.Length > 2 && parts[1].Contains(windowName) && parts[1].Contains(application))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static IEmbeddedSessionUserControl CreateEmbeddedFrameFromProcess(EmbeddedFrameProcessParameter parameter)
        {
            return new EmbeddedFrame(parameter.Process);
        }

        public static Image GetResourceImage(string name)
        {
            return new Bitmap(16, 16);
        }

        public static ISession CreateSession(string name, string host, ConnectionKind kind)
        {
            return new Session(name, host, kind);
        }

        #endregion

        /// <summary>
        /// The frame that holds an embedded application's process, and ends it when closed.
        /// </summary>
        private class EmbeddedFrame : UserControl, IEmbeddedSessionUserControl
        {
            private readonly Process process;

            public EmbeddedFrame(Process process)
            {
                this.process = process;
                Label label = new Label();
                label.Dock = DockStyle.Fill;
                label.Text = "Process " + process.Id + ": " + process.StartInfo.Arguments;
                this.Controls.Add(label);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && !this.process.HasExited)
                {
                    this.process.Kill();
                }
                base.Dispose(disposing);
            }
        }

        private class Session : ISession2
        {
            public Session(string name, string host, ConnectionKind kind)
            {
                this.Name = name;
                this.Host = host;
                this.Kind = kind;
                this.Properties = new Dictionary<string, string>();
            }

            public string Group { get; set; }

            public string Host { get; private set; }

            public ConnectionKind Kind { get; private set; }

            public string Name { get; private set; }

            public IDictionary<string, string> Properties { get; private set; }

            public void SetProperty(string section, string name, string value)
            {
                this.Properties[string.IsNullOrEmpty(section) ? name : section + "." + name] = value;
            }
        }
    }
}
