/*
 * Registers a touch display with an LED strip as a SimHub USB device type and writes its logo to
 * disk. GetDevices yields one descriptor whose factory calls CreateDevice for each new instance,
 * up to two. CreateDevice always builds the screen. When CreateLedModuleDevice succeeds, it wraps
 * screen and LED module in one composite device; otherwise it returns the screen alone. The static
 * constructor writes the logo once, before the type is first used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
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
    public class DDU7MomentumDeviceRegistry : IDeviceDescriptorsRegistry
    {
        public const string Brand = "GarraLix";
        public const string DeviceId = "B2F8A3C1-9D4E-4F6A-8B2C-1E5D7A9F3C8B";
        public const string DeviceName = "GarraLix DDU7 Momentum";

        public IEnumerable<DeviceDescriptor> GetDevices()
        {
            // Detection gives both a USB vendor/product request and a screen request. The factory
            // lambda runs anew for each instance, so instances share no device objects.
            yield return new DeviceDescriptor
            {
                DeviceTypeID = DeviceId,
                Name = DeviceName,
                Brand = Brand,
                MaximumInstances = 2,
                DetectionDescriptor = new USBRequest(0xC872, 0x1004, false),
                ScreenDetectionDescriptor = ScreenUSBRequest.VocoreScreenWithParentHub,
                Factory = () => CreateDevice()
            };
        }

        static DDU7MomentumDeviceRegistry()
        {
            ExtractDeviceLogo();
        }

        private static void ExtractDeviceLogo()
        {
            string outputDir = "DevicesLogos";
            string outputPath = Path.Combine(outputDir, $"{DeviceId}.png");
            // An existing logo is never overwritten, so a changed embedded image does not replace
            // one already on disk. The path is relative to the process's working directory.
            if (File.Exists(outputPath)) return;
            try
            {
                Directory.CreateDirectory(outputDir);
                var asm = Assembly.GetExecutingAssembly();
                string resourceName = asm.GetManifestResourceNames()
                    .FirstOrDefault(n => n.EndsWith("GarraLix_DDU7_Momentum.png"));
                if (resourceName == null) return;
                using (Stream stream = asm.GetManifestResourceStream(resourceName))
                using (FileStream file = File.Create(outputPath))
                    stream.CopyTo(file);
            }
            catch { }
        }

        private static DeviceInstance CreateDevice()
        {
            var bitmapSettings = new DDU7MomentumSettings();
            var displayDevice = new BitmapDisplayDevice<VOCORESettings>(bitmapSettings);

            // The LED count comes from the settings, so with DDU7MomentumSettings defaults the
            // module is built for 18 LEDs.
            var ledModuleDevice = CreateLedModuleDevice(displayDevice, bitmapSettings.HardwareLEDs);
            // Null means the reflective setup failed. The device then works as a screen without
            // LEDs instead of failing to create.
            if (ledModuleDevice != null)
                return new CompositeDeviceInstance(new CompositableDeviceInstance[] { displayDevice, ledModuleDevice });

            return displayDevice;
        }

        private static LedModuleDevice CreateLedModuleDevice(BitmapDisplayDevice<VOCORESettings> displayDevice, int ledCount)
        {
            try
            {
                var ledModuleDeviceAssembly = typeof(LedModuleDevice).Assembly;

                // BitmapDisplayLedsManager is looked up by name via reflection.
                var bitmapLedsManagerType = ledModuleDeviceAssembly.GetType(
                    "SimHub.Plugins.OutputPlugins.GraphicalDash.PSE.BitmapDisplayLedsManager");
                // If the loaded SimHub assembly has no type by this name, the LED part is dropped.
                if (bitmapLedsManagerType == null) return null;

                // The manager is constructed with this instance's display device, which ties the
                // LEDs to that screen.
                var bitmapLedsManager = Activator.CreateInstance(bitmapLedsManagerType, displayDevice);

                var ledModuleSettingsType = typeof(LedModuleSettings<>).MakeGenericType(bitmapLedsManagerType);
                // The constructor is found by its exact parameter list. If the signature differs,
                // the lookup returns null and the LED part is omitted.
                var constructor = ledModuleSettingsType.GetConstructor(new[]
                {
                    typeof(string), typeof(int), typeof(int), typeof(int),
                    typeof(Color[]), typeof(Color[]), bitmapLedsManagerType, typeof(int?)
                });
                if (constructor == null) return null;

                // Only the name, the LED count and the manager are set; the other arguments are
                // zero or null.
                var settings = (LedModuleSettings)constructor.Invoke(new object[]
                {
                    "GarraLix DDU7 Momentum LEDs", ledCount, 0, 0, null, null, bitmapLedsManager, null
                });
                return new LedModuleDevice(settings).DisablePrimary();
            }
            catch { return null; }
        }
    }
}
