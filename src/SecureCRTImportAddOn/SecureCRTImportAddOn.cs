/*
 * Imports SecureCRT sessions in two steps. ListItem shows FrmSecureCRTImportSettings and turns
 * each chosen configuration into an ImportItem, split into folder and name. Import then turns the
 * items the user keeps into host sessions of kind SecureCRT. The configuration travels in each
 * item's Tag, and Import stores its XML as the add-on properties so the SecureCRT session add-on
 * can read it back.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using RemoteDesktopManager.AddOn.SecureCRTAddOn;

namespace RemoteDesktopManager.AddOn.SecureCRTImportAddOn
{
    public class SecureCRTImportAddOn : BaseSessionImportAddOn
    {
        #region Constants
        public const string ADDON_ID = "{CDF432BD-63AD-421D-9B8B-F8FD424832CE}";
        #endregion

        #region BaseSessionImportAddOn [Abstract or Virtual]
        public override ISession[] Import(string currentGroup, ImportItem[] items)
        {
            List<ISession> sessions = new List<ISession>();
            foreach (ImportItem item in items)
            {
                // Items whose Tag is not a SecureCRTConfiguration are skipped without error.
                SecureCRTConfiguration configuration = item.Tag as SecureCRTConfiguration;
                if (configuration != null)
                {
                    ISession session = AddOnServices.CreateSession(item.Name, item.Host, ConnectionKind.SecureCRT);
                    // This is the same GUID as SecureCRTAddOn.ADDON_ID without braces, which ties
                    // the new session to that add-on.
                    session.SetProperty(null, "ConnectionSubType", "7B177B79-1C21-453c-A7B8-64C523C21CDE");

                    session.SetProperty("AddOn", "AddOnDescription", "SecureCRT AddOn");
                    session.SetProperty("AddOn", "AddOnVersion", this.GetType().Assembly.GetName().Version.ToString());
                    session.SetProperty("AddOn", "Properties", configuration.ToXml());

                    // The item group is placed under the current group: item "Servers" under
                    // current "Imported" becomes "Imported\Servers". An empty item group gives the
                    // current group, and an empty current group gives the item group.
                    if (String.IsNullOrEmpty(item.Group))
                    {
                        session.Group = currentGroup;
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(currentGroup))
                        {
                            session.Group = item.Group;
                        }
                        else
                        {
                            session.Group = System.IO.Path.Combine(currentGroup, item.Group);
                        }
                    }
                    sessions.Add(session);
                }
            }
            return sessions.ToArray();
        }

        public override ImportItem[] ListItem()
        {
            using (FrmSecureCRTImportSettings frm = new FrmSecureCRTImportSettings())
            {
                if (frm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    // Cancel gives null, not an empty array.
                    return null;
                }

                List<ImportItem> items = new List<ImportItem>();

                List<SecureCRTConfiguration> configurations = frm.SessionList;
                if (configurations == null)
                {
                    return new ImportItem[] { };
                }

                foreach (SecureCRTConfiguration configuration in configurations)
                {
                    string name;
                    string group;

                    try
                    {
                        // A session name such as "Servers\web01" gives group "Servers" and name
                        // "web01", and a name without a folder gives an empty group. A path error,
                        // such as invalid characters, skips only that session.
                        group = System.IO.Path.GetDirectoryName(configuration.SessionName);
                        name = System.IO.Path.GetFileName(configuration.SessionName);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    items.Add(new ImportItem(group, name, string.Empty, configuration));
                }

                return items.ToArray();
            }
        }

        public override string AddOnDescription
        {
            get { return "Import From SecureCRT AddOn"; }
        }

        public override Guid AddOnID
        {
            get { return new Guid(ADDON_ID); }
        }

        public override string AddOnVersion
        {
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }

        public override Image LargeImage
        {
            get { return Resources.SecureCRTLarge; }
        }

        public override Image SmallImage
        {
            get { return Resources.SecureCRTSmall; }
        }

        public override string MenuText
        {
            get { return "SecureCRT..."; }
        }

        public override string Name
        {
            get { return "SecureCRT Import"; }
        }
        #endregion
    }
}
