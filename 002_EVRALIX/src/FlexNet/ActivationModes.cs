/*
 * Chooses client-mode or server-mode trusted storage for activation; the values are implicit, so
 * application is 0 and also the default, and server is 1.
 */
using System.ComponentModel;

namespace FlexNet;

public enum ActivationModes
{
    [Description("Enables activation transactions with client mode trusted storage. Use this mode when creating a handle for an application activation utility.")]
    application,
    [Description("Enables activation transactions with server mode trusted storage. Use this mode when creating a handle for a server activation utility.")]
    server
}
