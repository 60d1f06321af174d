using System.ComponentModel;

namespace FlexNet;

/// <summary>
/// Last error of the activation service installer. Codes below 2001 describe a failure; 2001 and
/// above are information only (ActivationServiceInstaller does not throw for them).
/// </summary>
public enum InstallationCodes
{
    [Description("No extended information.")]
    noExtendedInfo = 0,
    [Description("The activation service could not be installed.")]
    installFailed = 1,
    [Description("The activation service could not be uninstalled.")]
    uninstallFailed = 2,
    [Description("The installed activation service is current; no upgrade is required.")]
    noUpgradeRequired = 2001,
    [Description("An acceptable version of the activation service is already installed.")]
    acceptableVersionInstalled = 2002
}
