/*
 * Registers a standalone touch screen device type whose instances are bitmap displays using
 * TFTSimflagSettings, and copies its logo to disk on first use of the type. Unlike the other
 * registries, it gives no USB detection request, only a screen detection request.
 * TFTSimflagSettings reads DefaultDashboard to preselect a dashboard. The extension filter matches
 * DeviceName to attach the screen settings tab, so renaming it changes which devices get the tab.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SimHub.Logging;
using SimHub.Plugins.Devices;
using SimHub.Plugins.OutputPlugins.GraphicalDash;
using SimHub.Plugins.OutputPlugins.GraphicalDash.BitmapDisplay;
using SimHub.Plugins.OutputPlugins.GraphicalDash.LedModules;

namespace VelvaDor.Devices
{
    public class TFTSimflagDeviceRegistry : IDeviceDescriptorsRegistry
    {
        public const string Brand = "GarraLix";
        public const string DeviceId = "6932755C-C525-4B07-9665-3F7DC0143797";
        public const string DeviceName = "GarraLix TFT-Simflag";
        public const string DefaultDashboard = "GarraLix DigiFlag";

        public IEnumerable<DeviceDescriptor> GetDevices()
        {
            yield return new DeviceDescriptor
            {
                DeviceTypeID = DeviceId,
                Name = DeviceName,
                Brand = Brand,
                MaximumInstances = 2,
                Factory = () => new BitmapDisplayDevice<TFTSimflagSettings>(new TFTSimflagSettings()),
                ScreenDetectionDescriptor = ScreenUSBRequest.VocoreScreenStandalone
            };
        }

        static TFTSimflagDeviceRegistry()
        {
            ExtractDeviceLogo();
        }

        private static void ExtractDeviceLogo()
        {
            string outputDir = "DevicesLogos";
            string outputPath = Path.Combine(outputDir, $"{DeviceId}.png");
            // A logo already on disk is kept; otherwise whichever of the two resource names is
            // found first is copied. Any failure is swallowed and leaves no logo.
            if (File.Exists(outputPath)) return;
            try
            {
                Directory.CreateDirectory(outputDir);
                var asm = Assembly.GetExecutingAssembly();
                string resourceName = asm.GetManifestResourceNames()
                    .FirstOrDefault(n => n.EndsWith("GarraLix_TFT_Simflag.png") ||
                                         n.EndsWith($"{DeviceId}.png"));
                if (resourceName == null) return;
                using (Stream stream = asm.GetManifestResourceStream(resourceName))
                using (FileStream file = File.Create(outputPath))
                    stream.CopyTo(file);
            }
            catch { }
        }
    }
}
