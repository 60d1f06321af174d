/*
 * Installs and uninstalls the activation service through a native installer library, passing the
 * company and product names from CommonLibrary. Each method calls the native routine, treats the
 * byte result as success only when it equals Success, then reads the library's last error code as
 * an InstallationCodes value. A failure raises InstallError with that code's description, and
 * certain other codes are written to the event log.
 */
using System.Runtime.InteropServices;
namespace FlexNet
{
    /// <summary>
    /// Helper class for installing/uninstalling Activation Service
    /// </summary>
    internal class ActivationServiceInstaller
    {
        #region Libraries
        [DllImport("FNP_Act_Installer", ExactSpelling=true)]
        private static extern uint fnpActSvcGetLastErrorWin();

        [DllImport("FNP_Act_Installer", CallingConvention = CallingConvention.Cdecl, ExactSpelling=true)]
        private static extern byte fnpActSvcInstallWin(
            [MarshalAs(UnmanagedType.LPUTF8Str)] string publisher,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string product);

        [DllImport("FNP_Act_Installer", ExactSpelling=true)]
        private static extern byte fnpActSvcUninstallWin(
            [MarshalAs(UnmanagedType.LPUTF8Str)] string publisher,
            [MarshalAs(UnmanagedType.LPUTF8Str)] string product);
        #endregion Libraries
        #region Constants
        /// <summary>
        ///     Return code meaning "sucess." 
        /// </summary>
        const uint Success = 1;

        /// <summary>
        ///     Return code meaning "failure."
        /// </summary>
        const uint Failure = 2;
        #endregion Constants
        #region Methods
        /// <summary>
        /// Installs the Activation Service
        /// </summary>
        public static void Install()
        {
            
            // Any result other than Success (1) counts as failure, not only Failure (2).
            bool returnCode = fnpActSvcInstallWin(CommonLibrary.CompanyName(), CommonLibrary.ProductName()) == Success;
            // The last error is read right after the native call and cast through int into the
            // enum.
            InstallationCodes err = (InstallationCodes)(int)fnpActSvcGetLastErrorWin();

            // A failed install throws only for codes below 2001; a failure reporting 2001 or above
            // does not throw and goes on to the logging switch.
            if (!returnCode && (int)err < 2001)
            {
                throw new InstallError(CommonLibrary.GetDescriptionForEnum(err));
            }
            else
            {
                // Reached on success, or on failure with a code of 2001 or more.
                switch (err)
                {
                    // These three codes are not logged; every other code is written to the event
                    // log with its description.
                    case InstallationCodes.noExtendedInfo:
                    case InstallationCodes.noUpgradeRequired:
                    case InstallationCodes.acceptableVersionInstalled:
                        //These are cases that aren't worth wriitng to the windows event
                        break;

                    default:
                        CommonLibrary.WriteToEventLog("Activation Service Installation: " + CommonLibrary.GetDescriptionForEnum(err));
                        break;
                }
            }
        }

        /// <summary>
        /// Uninstalls the Activation Service
        /// </summary>
        public static void UnInstall()
        {
            bool returnCode = fnpActSvcUninstallWin(CommonLibrary.CompanyName(), CommonLibrary.ProductName()) == Success;
            InstallationCodes err = (InstallationCodes)(int)fnpActSvcGetLastErrorWin();

            // Unlike Install, any failed uninstall throws, whatever the code.
            if (!returnCode)
            {
                throw new InstallError(CommonLibrary.GetDescriptionForEnum(err));
            }

            // After a successful uninstall, a code of zero logs nothing and any other code is
            // logged.
            if ((int)err != 0)
            {
                CommonLibrary.WriteToEventLog("Activation Service UnInstallation: " + CommonLibrary.GetDescriptionForEnum(err));
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Exceptions when installing the Activation Service
    /// </summary>
    public class InstallError : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public InstallError()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message"></param>
        public InstallError(string message)
            : base(message)
        {
        }
    }
}
