// Stand-in for the ASCOM Platform (ASCOM.Exceptions, ASCOM.DeviceInterfaces and ASCOM.Utilities),
// which no package registry here serves. It holds only the members the driver and the example
// call. The Profile keeps its values in the Mono registry of the current user, the TraceLogger
// writes to ~/ASCOM/Logs/ASCOM.<type>.txt.
using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;

namespace ASCOM
{
    /// <summary>
    /// These exceptions derive straight from Exception in this stub; in the ASCOM Platform they
    /// derive from DriverException, so catching DriverException would not catch them here.
    /// </summary>
    public class ActionNotImplementedException : Exception
    {
        public ActionNotImplementedException(string message) : base(message) { }
    }

    public class MethodNotImplementedException : Exception
    {
        public MethodNotImplementedException(string method) : base(method + " is not implemented") { }
    }

    public class PropertyNotImplementedException : Exception
    {
        public PropertyNotImplementedException(string property, bool accessorSet)
            : base(property + (accessorSet ? " Set" : " Get") + " is not implemented") { }
    }

    public class InvalidOperationException : Exception
    {
        public InvalidOperationException(string message) : base(message) { }
    }

    public class NotConnectedException : Exception
    {
        public NotConnectedException(string message) : base(message) { }
    }
}

namespace ASCOM.DeviceInterface
{
    /// <summary>
    /// This stub lacks cameraError (5), which the platform's enum has.
    /// </summary>
    public enum CameraStates
    {
        cameraIdle = 0,
        cameraWaiting = 1,
        cameraExposing = 2,
        cameraReading = 3,
        cameraDownload = 4
    }

    /// <summary>
    /// Empty here, while the platform defines guideNorth, guideSouth, guideEast and guideWest.
    /// </summary>
    public enum GuideDirections { }

    /// <summary>
    /// Empty here, while the platform defines the sensor types such as Monochrome and Color.
    /// </summary>
    public enum SensorType { }

    // The members an ASCOM client (here the example) calls.
    public interface ICameraV2 : IDisposable
    {
        bool Connected { get; set; }
        string Description { get; }
        short BinX { get; set; }
        short BinY { get; set; }
        int CameraXSize { get; }
        int CameraYSize { get; }
        int NumX { get; set; }
        int NumY { get; set; }
        int StartX { get; set; }
        int StartY { get; set; }
        double SetCCDTemperature { get; set; }
        double CCDTemperature { get; }
        bool CoolerOn { get; set; }
        double CoolerPower { get; }
        void StartExposure(double Duration, bool Light);
        bool ImageReady { get; }
        object ImageArray { get; }
    }
}

namespace ASCOM.Utilities
{
    /// <summary>
    /// Driver settings, one registry key per driver under Software\ASCOM\(DeviceType) Drivers.
    /// </summary>
    public class Profile : IDisposable
    {
        public string DeviceType { get; set; }

        private string DriverKey(string driverId)
        {
            return @"Software\ASCOM\" + DeviceType + @" Drivers\" + driverId;
        }

        public string GetValue(string driverId, string name, string subKey)
        {
            return GetValue(driverId, name, subKey, "");
        }

        public string GetValue(string driverId, string name, string subKey, string defaultValue)
        {
            string path = DriverKey(driverId) + (subKey == "" ? "" : @"\" + subKey);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
            {
                object value = key == null ? null : key.GetValue(name);
                return value == null ? defaultValue : value.ToString();
            }
        }

        public void WriteValue(string driverId, string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(DriverKey(driverId)))
                key.SetValue(name, value);
        }

        public void Register(string driverId, string description)
        {
            WriteValue(driverId, "", description);
        }

        public void Unregister(string driverId)
        {
            Registry.CurrentUser.DeleteSubKeyTree(DriverKey(driverId), false);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Appends one line per message to ~/ASCOM/Logs/ASCOM.(type).txt while Enabled.
    /// </summary>
    public class TraceLogger : IDisposable
    {
        private readonly string logFile;

        public bool Enabled { get; set; }

        public TraceLogger(string file, string type)
        {
            logFile = file != "" ? file : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                "ASCOM", "Logs", "ASCOM." + type + ".txt");
        }

        public void LogMessage(string identifier, string message)
        {
            if (!Enabled)
                return;
            lock (this)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(logFile));
                File.AppendAllText(logFile, DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture)
                    + " " + identifier + " " + message + Environment.NewLine);
            }
        }

        public void Dispose()
        {
            Enabled = false;
        }
    }

    public class Util : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
