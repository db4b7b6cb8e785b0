/*
 * Stand-in for the SimHub SDK: screen settings and bitmap display devices, LED modules with their
 * settings and matrix driver, and the LED drivers they use.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Newtonsoft.Json.Linq;
using SimHub.Plugins.Devices;
using SimHub.Plugins.OutputPlugins.GraphicalDash.BitmapDisplay;

namespace SimHub.Plugins.OutputPlugins.GraphicalDash
{
    public enum TouchMode
    {
        Touch,
        Mouse
    }

    public class DashboardSelection
    {
        public string Dashboard { get; set; }
    }

    public class VOCORESettings
    {
        public VOCORESettings(string dashboard)
        {
            CurrentDashboard = new DashboardSelection { Dashboard = dashboard };
        }

        public bool Portrait { get; set; }
        public bool FlipDisplay { get; set; }
        public bool IsFixedOrientation { get; set; }
        public bool EnableCompression { get; set; }
        public int RefreshRateLimit { get; set; }
        public bool EnableTouch { get; set; }
        public TouchMode TouchMode { get; set; }
        public DashboardSelection CurrentDashboard { get; set; }

        /// <summary>
        /// Applies each stored value to the settings property of that name; unknown names are
        /// skipped.
        /// </summary>
        public virtual void SetSettings(Dictionary<string, JToken> res, bool isDefault)
        {
            foreach (var stored in res)
            {
                var property = GetType().GetProperty(stored.Key);
                if (property != null && property.CanWrite)
                    property.SetValue(this, stored.Value.ToObject(property.PropertyType));
            }
        }
    }

    public class LedsVOCORESettings : VOCORESettings
    {
        public LedsVOCORESettings() : base(null) { }

        public int HardwareLEDs { get; set; }
    }
}

namespace SimHub.Plugins.OutputPlugins.GraphicalDash.BitmapDisplay
{
    public class BitmapDisplayDevice<T> : CompositableDeviceInstance where T : VOCORESettings
    {
        public BitmapDisplayDevice(T settings)
        {
            Settings = settings;
        }

        public T Settings { get; }
    }
}

namespace SimHub.Plugins.OutputPlugins.GraphicalDash.LedModules
{
    public class LedModuleOptions
    {
        public string DeviceName { get; set; }
        public int LedCount { get; set; }
        public bool RGBMatrix { get; set; }
        public bool EnableSerialNumbers { get; set; }
        public object LedDriver { get; set; }
        public int VID { get; set; }
        public int PID { get; set; }
    }

    public class MatrixDriverSettings
    {
        public List<string> BuiltInProfiles { get; } = new List<string>();
        public bool UseBuiltInProfilesEx { get; set; }

        /// <summary>
        /// Lists the *.ledsprofile files of the folder; a missing folder lists none.
        /// </summary>
        public void SetBuiltInProfilesPath(string path, bool readOnly)
        {
            BuiltInProfiles.Clear();
            if (Directory.Exists(path))
                BuiltInProfiles.AddRange(Directory.GetFiles(path, "*.ledsprofile"));
        }
    }

    public class MatrixDriver
    {
        public MatrixDriverSettings Settings { get; set; } = new MatrixDriverSettings();
    }

    public abstract class LedModuleSettings
    {
        protected LedModuleSettings(LedModuleOptions options)
        {
            Options = options;
            if (options.RGBMatrix)
                MatrixDriver = new MatrixDriver();
        }

        public LedModuleOptions Options { get; }
        public MatrixDriver MatrixDriver { get; }

        public virtual void LoadDefaults()
        {
            if (MatrixDriver != null)
                MatrixDriver.Settings = new MatrixDriverSettings();
        }
    }

    public class LedModuleSettings<T> : LedModuleSettings
    {
        public LedModuleSettings(LedModuleOptions options) : base(options) { }

        /// <summary>
        /// Keeps the name, the LED count and the driver; the other arguments are not used here.
        /// </summary>
        public LedModuleSettings(string deviceName, int ledCount, int buttonCount, int encoderCount,
            Color[] defaultColors, Color[] buttonColors, T ledDriver, int? serialNumber)
            : base(new LedModuleOptions { DeviceName = deviceName, LedCount = ledCount, LedDriver = ledDriver })
        {
        }

        public T LedDriver => (T)Options.LedDriver;
    }

    /// <summary>
    /// A new device starts from its settings' defaults, as a newly added device does in SimHub.
    /// </summary>
    public class LedModuleDevice : CompositableDeviceInstance
    {
        public LedModuleDevice(LedModuleSettings settings)
        {
            Settings = settings;
            settings.LoadDefaults();
        }

        public LedModuleSettings Settings { get; }
        public bool IsPrimary { get; private set; } = true;

        public LedModuleDevice DisablePrimary()
        {
            IsPrimary = false;
            return this;
        }
    }
}

namespace SimHub.Plugins.OutputPlugins.GraphicalDash.PSE
{
    public class StandardProtocolManager { }

    public class BitmapDisplayLedsManager
    {
        public BitmapDisplayLedsManager(BitmapDisplayDevice<VOCORESettings> display)
        {
            Display = display;
        }

        public BitmapDisplayDevice<VOCORESettings> Display { get; }
    }
}
