/*
 * Each device type's descriptor and a new instance from its factory, as SimHub creates it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SimHub.Plugins.Devices;
using SimHub.Plugins.OutputPlugins.GraphicalDash;
using SimHub.Plugins.OutputPlugins.GraphicalDash.BitmapDisplay;
using SimHub.Plugins.OutputPlugins.GraphicalDash.LedModules;
using SimHub.Plugins.OutputPlugins.GraphicalDash.PSE;
using VelvaDor.Devices;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the constructor runs before every test.
    /// </summary>
    public class DeviceTypeTests
    {
        public DeviceTypeTests()
        {
            // One test moves into an "empty" subfolder. Resetting to Root here means the next test
            // starts from the shared folder regardless of order.
            Environment.CurrentDirectory = WorkingFolder.Root;
        }

        private static void AssertLogoWritten(string deviceId)
        {
            // Logos are expected under DevicesLogos in Root, named after the device ID.
            Assert.True(File.Exists(Path.Combine(WorkingFolder.Root, "DevicesLogos", deviceId + ".png")));
        }

        [Fact]
        public void DDU7MomentumIsATouchDisplayWithLedsDrivenByThatDisplay()
        {
            // Single also asserts that the registry offers exactly one device type.
            var descriptor = new DDU7MomentumDeviceRegistry().GetDevices().Single();
            Assert.Equal("GarraLix", descriptor.Brand);
            Assert.Equal(2, descriptor.MaximumInstances);
            Assert.Equal(0xC872, descriptor.DetectionDescriptor.VendorId);
            Assert.Equal(0x1004, descriptor.DetectionDescriptor.ProductId);
            Assert.Equal(ScreenUSBRequest.VocoreScreenWithParentHub, descriptor.ScreenDetectionDescriptor);

            // The indices assume a fixed part order: part 0 is the display and part 1 is the LED
            // module.
            var composite = Assert.IsType<CompositeDeviceInstance>(descriptor.Factory());
            var display = Assert.IsType<BitmapDisplayDevice<VOCORESettings>>(composite.Instances[0]);
            var screen = Assert.IsType<DDU7MomentumSettings>(display.Settings);
            Assert.Equal(18, screen.HardwareLEDs);
            Assert.True(screen.FlipDisplay && screen.IsFixedOrientation && screen.EnableCompression && screen.EnableTouch);
            Assert.Equal(60, screen.RefreshRateLimit);
            Assert.Equal(TouchMode.Mouse, screen.TouchMode);

            var leds = Assert.IsType<LedModuleDevice>(composite.Instances[1]);
            var ledSettings = Assert.IsType<LedModuleSettings<BitmapDisplayLedsManager>>(leds.Settings);
            Assert.Equal(18, ledSettings.Options.LedCount);
            // Assert.Same requires the LED driver to wrap the very display instance held by the
            // composite, not an equal copy.
            Assert.Same(display, ledSettings.LedDriver.Display);
            // IsPrimary starts true, so false here shows that DisablePrimary was called on the LED
            // part.
            Assert.False(leds.IsPrimary);
            AssertLogoWritten(DDU7MomentumDeviceRegistry.DeviceId);
        }

        [Fact]
        public void LEDSimflagIsAnRgbMatrixOnTheStandardProtocol()
        {
            var descriptor = new LEDSimflagDeviceRegistry().GetDevices().Single();
            Assert.Equal(2, descriptor.MaximumInstances);
            Assert.Equal(0x4488, descriptor.DetectionDescriptor.VendorId);
            Assert.Equal(0x4477, descriptor.DetectionDescriptor.ProductId);

            var device = Assert.IsType<LedModuleDevice>(descriptor.Factory());
            var settings = Assert.IsType<LEDSimflagSettings>(device.Settings);
            // RGBMatrix being true is what gives the settings a MatrixDriver; the profile
            // assertion below dereferences it.
            Assert.True(settings.Options.RGBMatrix && settings.Options.EnableSerialNumbers);
            Assert.IsType<StandardProtocolManager>(settings.LedDriver);
            Assert.Equal(0x4488, settings.Options.VID);
            Assert.Equal(0x4477, settings.Options.PID);
            AssertLogoWritten(LEDSimflagDeviceRegistry.DeviceId);
            // The built-in matrix profile is expected under DevicesBuiltInProfiles, then the
            // device ID, then Matrix, relative to Root.
            Assert.True(File.Exists(Path.Combine(WorkingFolder.Root, "DevicesBuiltInProfiles",
                LEDSimflagDeviceRegistry.DeviceId, "Matrix", "default.ledsprofile")));
            // The flag is expected to be true here, where the profile folder lists a profile, and
            // false in the next test, where it lists none.
            Assert.True(settings.MatrixDriver.Settings.UseBuiltInProfilesEx);
        }

        [Fact]
        public void LEDSimflagLeavesBuiltInProfilesOffWhenItsFolderListsNone()
        {
            // The working folder moves to an empty subfolder before the settings are built, so the
            // profile folder they look up lists nothing.
            WorkingFolder.Enter(Path.Combine(WorkingFolder.Root, "empty"));
            // The LedModuleDevice constructor calls LoadDefaults, so the flag is read after the
            // defaults have been applied.
            var device = new LedModuleDevice(new LEDSimflagSettings());
            Assert.False(device.Settings.MatrixDriver.Settings.UseBuiltInProfilesEx);
        }

        [Fact]
        public void TFTSimflagIsAStandaloneScreenWithTheDigiFlagDashboard()
        {
            var descriptor = new TFTSimflagDeviceRegistry().GetDevices().Single();
            Assert.Equal(2, descriptor.MaximumInstances);
            // This type has no USB detection request and is found through its standalone screen
            // request only.
            Assert.Null(descriptor.DetectionDescriptor);
            Assert.Equal(ScreenUSBRequest.VocoreScreenStandalone, descriptor.ScreenDetectionDescriptor);

            var device = Assert.IsType<BitmapDisplayDevice<TFTSimflagSettings>>(descriptor.Factory());
            var settings = device.Settings;
            Assert.True(settings.Portrait && settings.IsFixedOrientation && settings.EnableCompression && settings.EnableTouch);
            Assert.Equal(60, settings.RefreshRateLimit);
            Assert.Equal("GarraLix DigiFlag", settings.CurrentDashboard.Dashboard);

            // The bool and the JObject convert to JToken implicitly. The JObject is turned into a
            // new DashboardSelection that replaces CurrentDashboard as a whole.
            settings.SetSettings(new Dictionary<string, JToken>
            {
                ["Portrait"] = false,
                ["CurrentDashboard"] = new JObject { ["Dashboard"] = "Other" }
            }, false);
            Assert.False(settings.Portrait);
            Assert.Equal("Other", settings.CurrentDashboard.Dashboard);
            AssertLogoWritten(TFTSimflagDeviceRegistry.DeviceId);
        }
    }
}
