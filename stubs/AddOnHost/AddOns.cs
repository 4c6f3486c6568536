// Stands in for the add-on host's SDK: the base classes, enums, interfaces and result types that
// the add-ons build on. Only the members that the add-ons, the example or the tests use.
namespace RemoteDesktopManager.AddOn
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;

    public enum SessionAddOnConnectionCategory
    {
        General
    }

    public enum SessionAddOnEditMode
    {
        New,
        Edit,
        Import
    }

    public enum ConnectionKind
    {
        SecureCRT
    }

    public interface ISessionEditorParentDialog
    {
    }

    public interface ISessionEditorUserControl
    {
        string DefaultName { get; }

        string Host { get; }

        bool CanSaveFromControls();

        void LoadInControls(string xml, SessionAddOnEditMode sessionMode);

        string SaveFromControls();
    }

    public interface ISessionEditorUserControl2 : ISessionEditorUserControl
    {
        void NotifyCredentialRepositoryModeChanged(bool usingCredential);

        void NotifyEmbeddedModeChanged(bool embeddedMode);
    }

    /// <summary>
    /// A VPN editor is shown and driven by the host as a session editor is.
    /// </summary>
    public interface IVPNEditorUserControl : ISessionEditorUserControl2
    {
    }

    public interface IEmbeddedSessionUserControl
    {
    }

    public interface ISession
    {
        string Group { get; set; }

        string Host { get; }

        ConnectionKind Kind { get; }

        string Name { get; }

        /// <summary>
        /// What SetProperty set, keyed "section.name", or "name" for a null section.
        /// </summary>
        IDictionary<string, string> Properties { get; }

        void SetProperty(string section, string name, string value);
    }

    public interface ISession2 : ISession
    {
    }

    public abstract class BaseAddOn
    {
        public abstract string AddOnDescription { get; }

        public abstract Guid AddOnID { get; }

        public abstract string AddOnVersion { get; }

        public abstract Image LargeImage { get; }

        public abstract string Name { get; }

        public abstract Image SmallImage { get; }
    }

    public abstract class BaseSessionAddOn3 : BaseAddOn
    {
        public abstract SessionAddOnConnectionCategory ConnectionCategory { get; }

        public abstract bool SupportEmbedded { get; }

        public abstract bool SupportPreConnect { get; }

        public abstract Process ConnectExternal(string parameters);

        public abstract ISessionEditorUserControl CreateEditor();

        public abstract IEmbeddedSessionUserControl CreateEmbeddedFrame(string parameters, ISession2 session);

        public abstract string GetHost(string parameters);

        public abstract Process[] GetOpenedConnections();

        public abstract string SetPassword(string parameters, string password);

        public abstract string SetUserName(string parameters, string userName);
    }

    public abstract class BaseSessionImportAddOn : BaseAddOn
    {
        public abstract string MenuText { get; }

        public abstract ISession[] Import(string currentGroup, ImportItem[] items);

        public abstract ImportItem[] ListItem();
    }

    public abstract class BaseVPNAddOn3 : BaseAddOn
    {
        public abstract bool Close(string vpnName, string parameters);

        public abstract IVPNEditorUserControl CreateEditor();

        public abstract VPNOpenResult Open(string parameters);
    }

    public class ImportItem
    {
        public ImportItem(string group, string name, string host, object tag)
        {
            this.Group = group;
            this.Name = name;
            this.Host = host;
            this.Tag = tag;
        }

        public string Group { get; private set; }

        public string Host { get; private set; }

        public string Name { get; private set; }

        public object Tag { get; private set; }
    }

    public class VPNOpenResult
    {
        public VPNOpenResult(bool success, string name, Process process)
        {
            this.Success = success;
            this.Name = name;
            this.Process = process;
        }

        public string Name { get; private set; }

        public Process Process { get; private set; }

        public bool Success { get; private set; }
    }

    public class EmbeddedFrameProcessParameter
    {
        public EmbeddedFrameProcessParameter(Process process)
        {
            this.Process = process;
        }

        public Process Process { get; private set; }
    }
}
