/*
 * Session add-on that starts SecureCRT for a stored session, can embed the started window in the
 * host, and finds a session's host name by reading SecureCRT's session files. Settings travel as
 * XML: each entry point parses them with SecureCRTConfiguration.FromXml, and the setters write
 * them back with ToXml. Launching builds a command line from the configuration and runs the
 * executable found under the registered installation path. Embedding reuses that launch and then
 * waits for the window to appear. Host lookup uses the shared sessions directory when one is set,
 * otherwise the folder named in the current user's SecureCRT registry settings.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;

namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
    public class SecureCRTAddOn : BaseSessionAddOn3
    {
        #region Constants
        public const string ADDON_ID = "{7B177B79-1C21-453c-A7B8-64C523C21CDE}";
        private const string APPLICATION_NAME = "SecureCRT";
        private const string APPLICATION_EXECUTABLE = "SecureCRT.exe";
        private const string DEFAULT_PATH = @"VanDyke Software\SecureCRT\";
        #endregion

        #region Constructor
        public SecureCRTAddOn()
            : base()
        {
            // The default is a guess under Program Files, e.g. "C:\Program Files\VanDyke
            // Software\SecureCRT\". It is registered with the services so the user can change it,
            // and ConnectExternal reads the configured path back by APPLICATION_NAME.
            string defaultPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), DEFAULT_PATH);
            AddOnServices.RegisterInstallationPath(string.Empty, APPLICATION_NAME, defaultPath, new string[] { APPLICATION_EXECUTABLE }, "SecureCRT (SecureCRT.exe) Installation Path", string.Empty, "http://www.vandyke.com/download/index.html", Resources.SecureCRTSmall, Resources.SecureCRTLarge);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Static form of the GetHost override, for callers that hold the two values rather than
        /// XML. A null or empty shared directory falls back to LocalSessionFolder.
        /// </summary>
        public static string GetHost(string sharedSessionsDirectory, string sessionName)
        {
            if (string.IsNullOrEmpty(sharedSessionsDirectory))
            {
                return GetHostName(LocalSessionFolder, sessionName);
            }
            else
            {
                return GetHostName(sharedSessionsDirectory, sessionName);
            }
        }
        #endregion

        #region Static Methods
        public static string LocalSessionFolder
        {
            get
            {
                // Null when the key or value is missing, when the value is not a string, or when
                // reading fails.
                return GetStringValue(Microsoft.Win32.Registry.CurrentUser, @"Software\VanDyke\SecureCRT", "Config Path");
            }
        }

        public static string GetStringValue(RegistryKey registryKey, string subKey, string name)
        {
            return GetValue(registryKey, subKey, name) as string;
        }
        /// <summary>
        /// Opens the subkey read-only and closes it in finally on every path. A null root, a
        /// missing subkey or a missing value all give null, and any exception is also turned into
        /// null.
        /// </summary>
        public static Object GetValue(RegistryKey registryKey, string subKey, string name)
        {
            if (registryKey == null)
            {
                return null;
            }

            RegistryKey regKey = null;
            try
            {
                regKey = registryKey.OpenSubKey(subKey);
                if (regKey == null)
                {
                    return null;
                }

                return regKey.GetValue(name, null);
            }
            catch
            {
                return null;
            }
            finally
            {
                if (regKey != null)
                    regKey.Close();
            }
        }
        #endregion

        #region BaseSessionAddOn3 [Abstract or Virtual]
        public override string SetPassword(string parameters, string password)
        {
            // Round-trips the XML so that every other setting is kept and only the password
            // changes; SetUserName works the same way.
            SecureCRTConfiguration configuration = SecureCRTConfiguration.FromXml(parameters);
            configuration.Password = password;
            return configuration.ToXml();
        }

        public override string SetUserName(string parameters, string userName)
        {
            SecureCRTConfiguration configuration = SecureCRTConfiguration.FromXml(parameters);
            configuration.UserName = userName;
            return configuration.ToXml();
        }

        public override bool SupportEmbedded
        {
            get
            {
                return new Version(AddOnServices.ApplicationVersion) >= new Version("8.9.0.0");
            }
        }

        public override bool SupportPreConnect
        {
            get
            {
                return true;
            }
        }

        public override Image LargeImage
        {
            get { return Resources.SecureCRTLarge; }
        }

        public override Image SmallImage
        {
            get { return Resources.SecureCRTSmall; }
        }

        public override string AddOnDescription
        {
            get { return "SecureCRT AddOn"; }
        }

        public override Guid AddOnID
        {
            get { return new Guid(ADDON_ID); }
        }

        public override string AddOnVersion
        {
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }

        public override string Name
        {
            get { return APPLICATION_NAME; }
        }

        public override SessionAddOnConnectionCategory ConnectionCategory
        {
            get { return SessionAddOnConnectionCategory.General; }
        }

        public override System.Diagnostics.Process ConnectExternal(string parameters)
        {
            // Returns null before any parsing when no installation path is configured.
            if (!AddOnServices.EnsureConfiguredInstallationPath(APPLICATION_NAME))
            {
                return null;
            }

            SecureCRTConfiguration configuration = SecureCRTConfiguration.FromXml(parameters);
            
            // Switches are added in a fixed order: T for a new tab, F for the shared folder, S for
            // the session, then L and PASSWORD only when non-empty. Each value goes through
            // QuoteString.
            ProcessArgumentBuilder pab = new ProcessArgumentBuilder("/");
            if (configuration.NewTab)
            {
                pab.AddSwitch("T");
            }

            if (!String.IsNullOrEmpty(configuration.SharedSessionsDirectory))
            {
                // Drops one trailing backslash, e.g. "D:\Shared\" becomes "D:\Shared". This keeps
                // the quoted value from ending with a backslash right before its closing quote,
                // which Windows command-line parsing reads as an escaped quote.
                if (configuration.SharedSessionsDirectory.EndsWith(@"\"))
                {
                    configuration.SharedSessionsDirectory = configuration.SharedSessionsDirectory.Remove(configuration.SharedSessionsDirectory.Length - 1);
                }
                pab.AddSwitchAndValue("F", ProcessArgumentBuilder.QuoteString(configuration.SharedSessionsDirectory));
            }
            pab.AddSwitchAndValue("S", ProcessArgumentBuilder.QuoteString(configuration.SessionName));

            if (!String.IsNullOrEmpty(configuration.UserName))
            {
                pab.AddSwitchAndValue("L", ProcessArgumentBuilder.QuoteString(configuration.UserName));
            }
            if (!String.IsNullOrEmpty(configuration.Password))
            {
                pab.AddSwitchAndValue("PASSWORD", ProcessArgumentBuilder.QuoteString(configuration.Password));
            }

            string path = AddOnServices.GetInstallationPath(APPLICATION_NAME);
            path = System.IO.Path.Combine(path, APPLICATION_EXECUTABLE);

            // Checked after the command line is built. A missing executable shows a warning and
            // returns null, the same result as an unconfigured path.
            if (!System.IO.File.Exists(path))
            {
                AddOnServices.ShowWarningMessage(Resources.MsgUnableToFindExecutable);
                return null;
            }

            // OtherParameters is appended after a space exactly as typed and unquoted, so it can
            // carry any further SecureCRT options.
            return Process.Start(path, pab.ToString() + " " + configuration.OtherParameters);
        }

        public override ISessionEditorUserControl CreateEditor()
        {
            return new SecureCRTEditor();
        }

        public override IEmbeddedSessionUserControl CreateEmbeddedFrame(string parameters, ISession2 session)
        {
            Process process = ConnectExternal(parameters);
            if (process == null)
            {
                return null;
            }

            // Parsed again only for the session name, whose file part is the window title searched
            // for below (e.g. "web01" from "Servers\web01"). Polling runs every 50 ms for at most
            // 60*1000/50 = 1200 rounds, about 60 seconds, and stops early if the process exits.
            SecureCRTConfiguration configuration = SecureCRTConfiguration.FromXml(parameters);

            // We wait until the SecureCRT window is displayed
            int i = 0;
            // We wait 60 seconds max
            while (process.HasExited == false && i < (60 * 1000 / 50) && !AddOnServices.IsWindowPresent(APPLICATION_NAME, System.IO.Path.GetFileNameWithoutExtension(configuration.SessionName)))
            {
                System.Threading.Thread.Sleep(50);
                i++;
            }

            // Either the 1200 rounds ran out or SecureCRT exited. A process that is still running
            // is killed so no stray window is left, and null means no frame is created.
            if (i == (60 * 1000 / 50) || process.HasExited)
            {
                if (!process.HasExited)
                {
                    process.Kill();
                }
                return null;    
            }

            EmbeddedFrameProcessParameter procParam = new EmbeddedFrameProcessParameter(process);
            return AddOnServices.CreateEmbeddedFrameFromProcess(procParam);
        }

        public override string GetHost(string parameters)
        {
            SecureCRTConfiguration data = SecureCRTConfiguration.FromXml(parameters);
            if (string.IsNullOrEmpty(data.SharedSessionsDirectory))
            {
                return GetHostName(LocalSessionFolder, data.SessionName);
            }
            return GetHostName(data.SharedSessionsDirectory, data.SessionName);
        }

        public override System.Diagnostics.Process[] GetOpenedConnections()
        {
            List<Process> processList = new List<Process>();
            // Matches by the process name "SecureCRT", so every running SecureCRT instance is
            // returned, including ones this add-on did not start.
            Process[] processes = System.Diagnostics.Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(APPLICATION_EXECUTABLE));
            if (processes.Length > 0)
            {
                processList.AddRange(processes);
            }

            return processList.ToArray();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Looks for &lt;profilePath&gt;\Sessions\&lt;profileName&gt;.ini. It returns the text
        /// after the first "=" on the first line that contains both "S:" and "HOSTNAME" in quotes,
        /// compared in upper case. For example, S:"Hostname"=server01 gives "server01". Empty
        /// inputs, a missing folder or file, an empty value, no matching line, or any exception all
        /// give null.
        /// </summary>
        private static string GetHostName(string profilePath, string profileName)
        {
            try
            {
                if (string.IsNullOrEmpty(profilePath))
                {
                    return null;
                }

                if (string.IsNullOrEmpty(profileName))
                {
                    return null;
                }

                profilePath = System.IO.Path.Combine(profilePath, "Sessions");
                if (!System.IO.Directory.Exists(profilePath))
                {
                    return null;
                }

                // profileName may include subfolders, e.g. "Servers\web01" resolves to
                // Sessions\Servers\web01.ini.
                profilePath = System.IO.Path.Combine(profilePath, profileName + ".ini");
                if (!System.IO.File.Exists(profilePath))
                {
                    return null;
                }

                string[] lines = System.IO.File.ReadAllLines(profilePath);
                foreach (string line in lines)
                {
                    if (line.ToUpper().Contains("S:") && line.ToUpper().Contains("\"HOSTNAME\""))
                    {
                        string hostName = line.Substring(line.IndexOf("=") + 1).Trim();
                        if (string.IsNullOrEmpty(hostName))
                        {
                            return null;
                        }
                        return hostName;
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
