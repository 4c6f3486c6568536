/*
 * Enumerates SecureCRT connection kinds: generic session, SSH, Telnet, rLogin, TAPI, serial, raw.
 */
using System.Security;

namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
    public enum SecureCRTType
    {
        Session,
        SSH1,
        SSH2,
        Telnet,
        TelnetSSL,
        rLogin,
        TAPI,
        Serial,
        Raw
    }
}
