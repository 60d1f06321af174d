/*
 * Reads, writes and deletes single values under HKEY_CLASSES_ROOT, addressed by a
 * backslash-separated key path plus a value name. Each method walks the path one segment at a time
 * with OpenSubKey. Read and Delete stop quietly at the first missing segment, while Write creates
 * it under the previous key. Write picks the stored form from the value's type and, for unsigned
 * or enum numbers, from the kind of value already stored under that name.
 */
using System;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Runtime.Versioning;

namespace EVRALIX.Utility
{
    internal static class RegistryWrapper
    {
        /// <summary>
        /// Returns the raw registry object (string, int, byte array and so on), or null when any
        /// path segment or the value is missing.
        /// </summary>
        public static object Read(string path, string valueName)
        {
            RegistryKey key = Registry.ClassesRoot;
            string[] subkeys = path.Split('\\');            
            if (subkeys == null || subkeys.Length == 0)
            {
                return null;
            }
            for (int i = 0; i < subkeys.Length; ++i)
            {
                key = key.OpenSubKey(subkeys[i]);
                if (key == null)
                {
                    return null;
                }                
                    if (i == subkeys.Length - 1)
                    {
                        // REG_EXPAND_SZ text is returned with its %NAME% tokens left unexpanded.
                        return key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    }
                
            }
            return null;
        }

        public static void Write(string path, string valueName, object value)
        {
            RegistryKey root = Registry.ClassesRoot;
            RegistryKey link = root;
            string[] subkeys = path.Split('\\');            
            if (subkeys == null || subkeys.Length == 0)
            {
                return;
            }
            for (int i = 0; i < subkeys.Length; ++i)
            {                
                // Keys are opened writable because the last one receives SetValue; link still
                // points at the parent, so a missing segment is created in the right place.
                root = root.OpenSubKey(subkeys[i], true);
                if (root == null)
                {
                    root = link.CreateSubKey(subkeys[i]);
                }
                if (i == subkeys.Length - 1)
                {
                    string strVal = value as string;
                    if (strVal != null)
                    {
                        root.SetValue(valueName, strVal);
                    }
                    else if (value is uint || value.GetType().IsEnum)
                    {
                        // With no existing value the number is stored as a DWORD; the unchecked
                        // cast keeps the bits, so uint 0xFFFFFFFF goes through Int64 4294967295 to
                        // int -1.
                        if (root.GetValue(valueName, null) == null)
                        {
                            root.SetValue(valueName, unchecked((int)Convert.ToInt64(value)), RegistryValueKind.DWord);
                        }
                        else
                        {
                            RegistryValueKind kind = root.GetValueKind(valueName);
                            if (kind == RegistryValueKind.DWord)
                            {
                                root.SetValue(valueName, unchecked((int)Convert.ToInt64(value)), RegistryValueKind.DWord);
                            }
                            else if (kind == RegistryValueKind.Binary)
                            {
                                // For an existing binary value the number is written as four
                                // bytes, lowest first.
                                uint newvalue = unchecked((uint)Convert.ToInt64(value));
                                byte[] bytes = {
                                         (byte)((newvalue & 0x000000FF)),
                                         (byte)((newvalue & 0x0000FF00) >> 1),
                                         (byte)((newvalue & 0x00FF0000) >> 2),
                                         (byte)((newvalue & 0xFF000000) >> 3)};

                                // These assignments set the final bytes: 0x12345678 becomes {0x78,
                                // 0x56, 0x34, 0x12}.
                                bytes[0] = (byte)((newvalue & 0x000000FF));
                                bytes[1] = (byte)((newvalue & 0x0000FF00) >> 8);
                                bytes[2] = (byte)((newvalue & 0x00FF0000) >> 16);
                                bytes[3] = (byte)((newvalue & 0xFF000000) >> 24);
                                root.SetValue(valueName, bytes, RegistryValueKind.Binary);

                            }
                            else if (kind == RegistryValueKind.String)
                            {
                                // For an existing string value the number becomes "x" plus eight
                                // uppercase hex digits, e.g. 255 gives "x000000FF"; other existing
                                // kinds are left unchanged.
                                root.SetValue(valueName, "x" + unchecked((uint)Convert.ToInt64(value)).ToString("X8"));
                            }
                        }
                    }
                    else if (value is Guid)
                    {
                        Guid guid = (Guid)value;
                        // The "B" format writes the GUID in braces, e.g.
                        // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
                        root.SetValue(valueName, guid.ToString("B"));
                    }
                }
                // The key just opened or created becomes the parent for the next segment.
                link = root;
            }
            root?.Close();
        }

        /// <summary>
        /// Removes one value; keys are never created or deleted, and a missing path segment ends
        /// the call without error.
        /// </summary>
        public static void Delete(string path, string valueName)
        {
            RegistryKey key = Registry.ClassesRoot;
            string[] subkeys = path.Split('\\');            
            if (subkeys == null || subkeys.Length == 0)
            {
                return;
            }
            for (int i = 0; i < subkeys.Length; ++i)
            {                
                key = key.OpenSubKey(subkeys[i], true);
                if (key == null)
                {
                    return;
                }
                if (i == subkeys.Length - 1)
                {
                    // Passing false makes an already absent value a no-op instead of an exception.
                    key.DeleteValue(valueName, false);
                    break;
                }
            }
        }
    }
}
