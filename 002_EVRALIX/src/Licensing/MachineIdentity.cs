using System;

namespace EVRALIX.Licensing
{
    /// <summary>
    /// This machine's identifiers as the FlexNet licensing library reports them, for licence
    /// requests. Where the native library is not installed they are empty.
    /// </summary>
    public static class MachineIdentity
    {
        public static string GetHostId()
        {
            try
            {
                return LicenseManager.HostId;
            }
            catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or BadImageFormatException)
            {
                return string.Empty;
            }
        }

        public static string GetDiskSerialNumber()
        {
            try
            {
                return FlexNet.Feature.GeVolumnInfo()?.DiskSerialNumber ?? string.Empty;
            }
            catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or BadImageFormatException)
            {
                return string.Empty;
            }
        }
    }
}
