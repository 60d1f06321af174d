/*
 * Builds the version text from a fixed Version value, not read from assembly metadata.
 */
using System;

namespace DesignViewer.HelpResources;

public static class AboutDesignViewer
{
public static string AssemblyVersion
    {
        get
        {
            Version version = new Version(3, 0, 0, 0);
            return $"{version.Major}.{version.Minor}.{version.Build}";
        }
    }
}
