/*
 * Registers an RGB LED matrix that is detected by USB vendor and product IDs, and prepares the
 * files it needs. The static constructor copies an embedded default LED profile and a logo into
 * folders relative to the working directory, skipping any file that already exists. Each instance
 * is a LedModuleDevice built from LEDSimflagSettings. Its LoadDefaults points the matrix driver at
 * the same profile folder and turns built-in profiles on when one is listed there. The profile
 * path is built in two places, and both must name the same folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SimHub.Plugins.Devices;
using SimHub.Plugins.OutputPlugins.GraphicalDash.LedModules;
using SimHub.Plugins.OutputPlugins.GraphicalDash.PSE;

namespace VelvaDor.Devices
{
    /// <summary>
    /// SimHub device registry for the GarraLix LED-Simflag.
    /// Uses the custom firmware USB IDs (VID 0x4488 / PID 0x4477).
    /// </summary>
    public class LEDSimflagDeviceRegistry : IDeviceDescriptorsRegistry
    {
        public const string Brand = "GarraLix";
        public const string DeviceId = "E4A93A41-750D-45E2-A1D5-4637FBB1EF63";
        public const string DeviceName = "GarraLix LED-Simflag";

        // Custom firmware USB IDs.
        public const int VendorId = 0x4488;
        public const int ProductId = 0x4477;

        static LEDSimflagDeviceRegistry()
        {
            ExtractBuiltInProfile();
            ExtractDeviceLogo();
        }

        /// <summary>
        /// Extracts the embedded built-in LED profile to disk so that SimHub
        /// can find it via SetBuiltInProfilesPath.
        /// </summary>
        private static void ExtractBuiltInProfile()
        {
            // LEDSimflagSettings.LoadDefaults builds this same folder path. If the two differ, the
            // copied profile is never loaded.
            string profileDir = Path.Combine("DevicesBuiltInProfiles", DeviceId, "Matrix");
            string outputPath = Path.Combine(profileDir, "default.ledsprofile");
            // An existing profile is kept, so edits to default.ledsprofile survive restarts, but a
            // newer embedded profile is not applied.
            if (File.Exists(outputPath)) return;
            try
            {
                Directory.CreateDirectory(profileDir);
                var asm = Assembly.GetExecutingAssembly();
                string resourceName = asm.GetManifestResourceNames()
                    .FirstOrDefault(n => n.EndsWith(".ledsprofile"));
                if (resourceName == null) return;
                using (Stream stream = asm.GetManifestResourceStream(resourceName))
                using (FileStream file = File.Create(outputPath))
                    stream.CopyTo(file);
            }
            catch { }
        }

        /// <summary>
        /// Extracts the embedded device logo to disk.
        /// </summary>
        private static void ExtractDeviceLogo()
        {
            string outputDir = "DevicesLogos";
            string outputPath = Path.Combine(outputDir, $"{DeviceId}.png");
            if (File.Exists(outputPath)) return;
            try
            {
                Directory.CreateDirectory(outputDir);
                var asm = Assembly.GetExecutingAssembly();
                string resourceName = asm.GetManifestResourceNames()
                    .FirstOrDefault(n => n.EndsWith("GarraLix_LED_Simflag.png") ||
                                         n.EndsWith($"{DeviceId}.png"));
                if (resourceName == null) return;
                using (Stream stream = asm.GetManifestResourceStream(resourceName))
                using (FileStream file = File.Create(outputPath))
                    stream.CopyTo(file);
            }
            catch { }
        }

        public IEnumerable<DeviceDescriptor> GetDevices()
        {
            yield return new DeviceDescriptor
            {
                DeviceTypeID = DeviceId,
                Name = DeviceName,
                Brand = Brand,
                MaximumInstances = 2,
                DetectionDescriptor = new USBRequest(VendorId, ProductId, false),
                Factory = () => new LedModuleDevice(new LEDSimflagSettings())
            };
        }
    }

    /// <summary>
    /// Settings for the GarraLix LED-Simflag device.
    /// Custom firmware identifies as VID 0x4488 / PID 0x4477.
    /// Uses the <see cref="StandardProtocolManager"/> LED driver.
    /// </summary>
    public class LEDSimflagSettings : LedModuleSettings<StandardProtocolManager>
    {
        public LEDSimflagSettings()
            : base(new LedModuleOptions
            {
                DeviceName = LEDSimflagDeviceRegistry.DeviceName,
                RGBMatrix = true,
                EnableSerialNumbers = true,
                LedDriver = new StandardProtocolManager(),
                VID = LEDSimflagDeviceRegistry.VendorId,
                PID = LEDSimflagDeviceRegistry.ProductId
            })
        {
        }

        public override void LoadDefaults()
        {
            // Base defaults run first, so the profile settings below are applied after them.
            base.LoadDefaults();
            // Without a matrix driver or its settings there is nothing to point at the folder, so
            // the base defaults stand.
            if (MatrixDriver?.Settings == null) return;
            string profileDir = Path.Combine("DevicesBuiltInProfiles", LEDSimflagDeviceRegistry.DeviceId, "Matrix");
            MatrixDriver.Settings.SetBuiltInProfilesPath(profileDir, true);
            // Built-in profiles are enabled only when at least one is listed after the path is
            // set, for example the default.ledsprofile written by ExtractBuiltInProfile.
            if (MatrixDriver.Settings.BuiltInProfiles.Count > 0)
                MatrixDriver.Settings.UseBuiltInProfilesEx = true;
        }
    }
}
