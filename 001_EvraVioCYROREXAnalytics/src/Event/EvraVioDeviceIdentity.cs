using System;
using System.IO;

namespace EvraVio.CYROREX.Analytics.Event
{
    /// <summary>
    /// Identifies this install to the web panel: an id made once and kept in the user's
    /// application data, and the machine name.
    /// </summary>
    public static class EvraVioDeviceIdentity
    {
        private static readonly object Lock = new object();
        private static string _deviceId;

        private static string DeviceIdFile => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvraVio CYROREX", "device-id");

        /// <summary>
        /// The stored id, or a new one written to the file when none is stored. If the file
        /// can't be read or written, the new id lasts for this session only.
        /// </summary>
        public static string GetDeviceId()
        {
            lock (Lock)
            {
                if (_deviceId != null)
                    return _deviceId;

                try
                {
                    if (File.Exists(DeviceIdFile) && Guid.TryParse(File.ReadAllText(DeviceIdFile).Trim(), out var stored))
                        return _deviceId = stored.ToString();
                }
                catch (Exception)
                {
                }

                _deviceId = Guid.NewGuid().ToString();
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(DeviceIdFile));
                    File.WriteAllText(DeviceIdFile, _deviceId);
                }
                catch (Exception)
                {
                }
                return _deviceId;
            }
        }

        public static string GetDeviceName()
        {
            try
            {
                return Environment.MachineName ?? string.Empty;
            }
            catch (InvalidOperationException)
            {
                return string.Empty;
            }
        }
    }
}
