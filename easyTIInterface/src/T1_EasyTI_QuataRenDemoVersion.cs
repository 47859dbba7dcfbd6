/*
 * Logs in with a fixed server URL, user name and password.
 */
namespace easyTIInterface
{
    internal class T1_EasyTI_QuataRenDemoVersion
    {
        internal static void InitAndLogin()
        {
            etiTools.InitAndLogin("https://203.0.113.75:8443", "<BENUTZER>", "<PASSWORT>");
        }
    }
}
