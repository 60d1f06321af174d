/*
 * Stores and reads per-user text settings under HKEY_CURRENT_USER\SOFTWARE, split into product
 * areas (authoring, EDV, Workbench, eXpress) and caller-named subkeys. Each method reaches its key
 * by calling CreateSubKey for the vendor key, then the area key, then the subkey, so even a read
 * creates that key path if it is missing. Writes store REG_SZ, except that WriteWorkbenchKey
 * deletes the value when given null. The string reads turn a null result into an empty string, and
 * their three-argument overloads save the default when the value is missing. The Boolean and Int32
 * reads parse that text and write the default back when parsing fails, so a bad stored value is
 * replaced on its first typed read.
 */
using Microsoft.Win32;
using System;
using System.Linq;

namespace EVRALIX.Utility;

/// <summary>
/// Per-user settings under HKCU\SOFTWARE\EVRALIX International, one subkey per product area. Every
/// stored value is text, and typed reads parse it back.
/// </summary>
public class RegistryHelper
{
    /// <summary>
    /// Writes HKCU\SOFTWARE\EVRALIX International\Run-Time Authoring\&lt;Subkey&gt;, creating any
    /// missing keys, and always stores the value as REG_SZ.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static void WriteAuthoringKey(string Subkey, string ValueName, string Value)
    {
        RegistryKey companyKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\EVRALIX International");
        RegistryKey runTimeAuthoringRegKey = companyKey.CreateSubKey("Run-Time Authoring");
        RegistryKey key = runTimeAuthoringRegKey.CreateSubKey(Subkey);
        key.SetValue(ValueName, Value, RegistryValueKind.String);
        key.Close();
        runTimeAuthoringRegKey.Close();
        companyKey.Close();
    }

    /// <summary>
    /// Same steps as WriteAuthoringKey but in the EDV area; the explicit String kind replaces a
    /// stored value of any other kind with REG_SZ text.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static void WriteEDVKey(string Subkey, string ValueName, string Value)
    {
        RegistryKey companyKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\EVRALIX International");
        RegistryKey areaKey = companyKey.CreateSubKey(@"eXpress Design Viewer");
        RegistryKey key = areaKey.CreateSubKey(Subkey);
        key.SetValue(ValueName, Value, RegistryValueKind.String);
        key.Close();
        areaKey.Close();
        companyKey.Close();
    }
    /// <summary>
    /// Like the other writers for a non-null Value, but a null Value removes the named value
    /// instead of storing anything.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static void WriteWorkbenchKey(string Subkey, string ValueName, string Value)
    {
        RegistryKey companyKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\EVRALIX International");
        RegistryKey areaKey = companyKey.CreateSubKey(@"Workbench");
        RegistryKey key = areaKey.CreateSubKey(Subkey);
        if (Value == null)
        {
            // DeleteValue with only a name throws when the value is absent, so the name is checked
            // first and a missing value is simply left alone.
            if (key.GetValueNames().Contains(ValueName))
            {
                key.DeleteValue(ValueName);
            }
            return;
        }
        else
        {
            key.SetValue(ValueName, Value, RegistryValueKind.String);
            key.Close();
        }
        areaKey.Close();
        companyKey.Close();
    }

    /// <summary>
    /// Passes an empty default with CreateDefault false, so a missing value reads as "" and nothing
    /// is written to the registry.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static string ReadAuthoringKey(string Subkey, string ValueName)
    {
        return ReadAuthoringKey(Subkey, ValueName, "", false);
    }

    /// <summary>
    /// Passes CreateDefault true, so the first read of a missing value also stores DefaultValue for
    /// later reads.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static string ReadAuthoringKey(string Subkey, string ValueName, string DefaultValue)
    {
        return ReadAuthoringKey(Subkey, ValueName, DefaultValue, true);
    }

    /// <summary>
    /// Returns the stored value as text, or DefaultValue when the name is absent, optionally saving
    /// that default; a null result becomes an empty string.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static string ReadAuthoringKey(string Subkey, string ValueName, string DefaultValue, bool CreateDefault)
    {
        string rt = null;

        RegistryKey companyKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\EVRALIX International");
        RegistryKey areaKey = companyKey.CreateSubKey("Run-Time Authoring");
        RegistryKey key = areaKey.CreateSubKey(Subkey);
        // GetValue gives null only when the name is absent; a value of any registry kind is later
        // turned to text by ToString, so a DWORD 5 reads as "5".
        object o = key.GetValue(ValueName);
        if (o == null)
        {
            o = DefaultValue;
            if (CreateDefault)
            {
                // SetValue without a kind stores a string default as REG_SZ; a null default here
                // would make SetValue throw.
                key.SetValue(ValueName, DefaultValue);
            }
        }
        key.Close();
        areaKey.Close();
        companyKey.Close();
        rt = o != null ? o.ToString() : null;
        // Reached with null only when DefaultValue is null and the value is missing, so callers
        // never receive null.
        rt ??= string.Empty;
        return rt;
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static string ReadEDVKey(string Subkey, string ValueName)
    {
        return ReadEDVKey(Subkey, ValueName, "", false);
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static string ReadEDVKey(string Subkey, string ValueName, string DefaultValue)
    {
        return ReadEDVKey(Subkey, ValueName, DefaultValue, true);
    }

    /// <summary>
    /// Same read-with-default steps as the four-argument ReadAuthoringKey, in the EDV area.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static string ReadEDVKey(string Subkey, string ValueName, string DefaultValue, bool CreateDefault)
    {
        string rt = null;

        RegistryKey companyKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\EVRALIX International");
        RegistryKey areaKey = companyKey.CreateSubKey(@"eXpress Design Viewer");
        RegistryKey key = areaKey.CreateSubKey(Subkey);
        object o = key.GetValue(ValueName);
        if (o == null)
        {
            o = DefaultValue;
            if (CreateDefault)
            {
                key.SetValue(ValueName, DefaultValue);
            }
        }
        key.Close();
        areaKey.Close();
        companyKey.Close();
        rt = o != null ? o.ToString() : null;
        rt ??= string.Empty;
        return rt;
    }
    /// <summary>
    /// Reads from the eXpress area with no default and no write of the value itself; a missing name
    /// yields an empty string.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static string ReadeXpressKey(string Subkey, string ValueName)
    {
        string rt = null;

        RegistryKey companyKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\EVRALIX International");
        RegistryKey areaKey = companyKey.CreateSubKey(@"eXpress");
        RegistryKey key = areaKey.CreateSubKey(Subkey);
        object o = key.GetValue(ValueName) ?? string.Empty;
        key.Close();
        areaKey.Close();
        companyKey.Close();
        rt = o != null ? o.ToString() : null;
        rt ??= string.Empty;
        return rt;
    }
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static bool ReadAuthoringKeyBoolean(string Subkey, string ValueName, bool DefaultValue)
    {
        // The default goes in as "True" or "False" and is saved if the value is missing, so a
        // first read stores it and parses back to DefaultValue.
        string s = ReadAuthoringKey(Subkey, ValueName, DefaultValue.ToString());
        // bool.TryParse ignores case and surrounding spaces; any other text, e.g. "yes", fails and
        // is overwritten with the default's text.
        if (!bool.TryParse(s, out bool rt))
        {
            rt = DefaultValue;
            RegistryHelper.WriteAuthoringKey(Subkey, ValueName, DefaultValue.ToString());
        }
        return rt;
    }
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static int ReadAuthoringKeyInt32(string Subkey, string ValueName, int DefaultValue)
    {
        // With DefaultValue 5: a missing value stores "5" and returns 5; a stored "abc" fails
        // parsing, returns 5 and is rewritten as "5".
        string s = ReadAuthoringKey(Subkey, ValueName, DefaultValue.ToString());
        if (!int.TryParse(s, out int rt))
        {
            rt = DefaultValue;
            RegistryHelper.WriteAuthoringKey(Subkey, ValueName, DefaultValue.ToString());
        }
        return rt;
    }
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static bool ReadEDVKeyBoolean(string Subkey, string ValueName, bool DefaultValue)
    {
        // Same parse-and-repair steps as ReadAuthoringKeyBoolean, reading and repairing through
        // the EDV methods.
        string s = ReadEDVKey(Subkey, ValueName, DefaultValue.ToString());
        if (!bool.TryParse(s, out bool rt))
        {
            rt = DefaultValue;
            RegistryHelper.WriteEDVKey(Subkey, ValueName, DefaultValue.ToString());
        }
        return rt;
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static int ReadEDVKeyInt32(string Subkey, string ValueName, int DefaultValue)
    {
        // Same as ReadAuthoringKeyInt32 but in the EDV area; text beyond the int range, e.g.
        // "3000000000", also fails and is replaced.
        string s = ReadEDVKey(Subkey, ValueName, DefaultValue.ToString());
        if (!int.TryParse(s, out int rt))
        {
            rt = DefaultValue;
            RegistryHelper.WriteEDVKey(Subkey, ValueName, DefaultValue.ToString());
        }
        return rt;
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static string ReadWorkbenchKey(string Subkey, string ValueName)
    {
        return ReadWorkbenchKey(Subkey, ValueName, "", false);
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static string ReadWorkbenchKey(string Subkey, string ValueName, string DefaultValue)
    {
        return ReadWorkbenchKey(Subkey, ValueName, DefaultValue, true);
    }

    /// <summary>
    /// Same read-with-default steps as the four-argument ReadAuthoringKey, in the Workbench area.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static string ReadWorkbenchKey(string Subkey, string ValueName, string DefaultValue, bool CreateDefault)
    {
        string rt = null;

        RegistryKey companyKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\EVRALIX International");
        RegistryKey areaKey = companyKey.CreateSubKey("Workbench");
        RegistryKey key = areaKey.CreateSubKey(Subkey);
        object o = key.GetValue(ValueName);
        if (o == null)
        {
            o = DefaultValue;
            if (CreateDefault)
            {
                key.SetValue(ValueName, DefaultValue);
            }
        }
        key.Close();
        areaKey.Close();
        companyKey.Close();
        rt = o != null ? o.ToString() : null;
        rt ??= string.Empty;
        return rt;
    }
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static bool ReadWorkbenchKeyBoolean(string Subkey, string ValueName, bool DefaultValue)
    {
        string s = ReadWorkbenchKey(Subkey, ValueName, DefaultValue.ToString());
        if (!bool.TryParse(s, out bool rt))
        {
            rt = DefaultValue;
            // The default's text is never null, so WriteWorkbenchKey stores it rather than
            // deleting the value.
            RegistryHelper.WriteWorkbenchKey(Subkey, ValueName, DefaultValue.ToString());
        }
        return rt;
    }
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static int ReadWorkbenchKeyInt32(string Subkey, string ValueName, int DefaultValue)
    {
        string s = ReadWorkbenchKey(Subkey, ValueName, DefaultValue.ToString());
        if (!int.TryParse(s, out int rt))
        {
            rt = DefaultValue;
            // Same repair as the Boolean version: unparsable text is overwritten with the
            // default's decimal text.
            RegistryHelper.WriteWorkbenchKey(Subkey, ValueName, DefaultValue.ToString());
        }
        return rt;
    }
}
