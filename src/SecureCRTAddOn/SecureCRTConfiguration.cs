/*
 * Holds the settings for one SecureCRT entry and converts them to and from XML through one
 * XmlSerializer shared by all instances. The password lives in XML only as SafePassword, the
 * encrypted form; Password is ignored by the serializer and encrypts or decrypts through
 * AddOnServices on each access. The constructor values match the DefaultValue attributes, so
 * properties left at those values are omitted from the XML and come back from the constructor on
 * load.
 */
namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;

    public class SecureCRTConfiguration
    {
        private static XmlSerializer serializer;

        /// <summary>
        /// FromXml returns these same values for empty input, and a deserialized object starts from
        /// them before reading its elements.
        /// </summary>
        public SecureCRTConfiguration()
        {
            this.OtherParameters = string.Empty;
            this.SessionName = string.Empty;
            this.NewTab = true;
            this.SharedSessionsDirectory = string.Empty;
            this.UserName = string.Empty;
            this.Password = string.Empty;
            this.WaitDelay = 15;
        }

        [DefaultValue(true)]
        public bool NewTab { get; set; }

        [DefaultValue(@"")]
        public string OtherParameters { get; set; }

        [XmlIgnore]
        public string Password
        {
            // Decrypts on every read. Both directions use the same Key(), so a value set here
            // reads back unchanged.
            get
            {
                return AddOnServices.Decrypt(this.SafePassword, Key());
            }
            set
            {
                this.SafePassword = AddOnServices.Encrypt(value, Key());
            }
        }

        [DefaultValue(@"")]
        public string SafePassword { get; set; }

        [DefaultValue(@"")]
        public string SharedSessionsDirectory { get; set; }

        [DefaultValue(SecureCRTType.Session)]
        public SecureCRTType SecureCRTType { get; set; }

        [DefaultValue(@"")]
        public string SessionName { get; set; }

        [DefaultValue(@"")]
        public string UserName { get; set; }

        [DefaultValue(15)]
        public int WaitDelay { get; set; }

        /// <summary>
        /// Created on first use and reused, since building an XmlSerializer for a type is costly.
        /// </summary>
        private static XmlSerializer Serializer
        {
            get { return serializer ?? (serializer = new XmlSerializer(typeof(SecureCRTConfiguration))); }
        }

        #region public static SecureCRTConfiguration FromXml(string parameters)

        public static SecureCRTConfiguration FromXml(string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
            {
                return new SecureCRTConfiguration();
            }
            // The string is turned into UTF-8 bytes because the serializer reads from a stream.
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(parameters)))
            {
                return (SecureCRTConfiguration) Serializer.Deserialize(memoryStream);
            } 
        }

        #endregion

        #region public string ToXml()

        public string ToXml()
        {
            using (var memoryStream = new MemoryStream())
            {
                Serializer.Serialize(memoryStream, this);
                // Serializes to memory and then decodes the bytes as UTF-8, so the result is the
                // same XML that FromXml expects.
                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }

        #endregion

        #region private static string Key()

        private static string Key()
        {
            return "ENCRYPTION-KEY-PLACEHOLDER";
        }

        #endregion
    }
}
