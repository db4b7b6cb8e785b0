/*
 * The device filter, and the screen settings as the VelvaDor extension saves, restores and
 * publishes them. A VelvaDor instance needs WPF, which Mono lacks, so these go
 * through the settings object that it hands each call on to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using GarraLix;
using Newtonsoft.Json.Linq;
using SimHub.Plugins;
using SimHub.Plugins.Devices;
using VelvaDor.Devices;
using Xunit;

namespace Tests
{
    public class ScreenSettingsTests
    {
        public ScreenSettingsTests()
        {
            Environment.CurrentDirectory = WorkingFolder.Root;
        }

        private static List<Type> ExtensionsFor(IDeviceDescriptorsRegistry registry)
        {
            // This follows the path Program takes: the descriptor is set on the instance before
            // the filter sees it.
            var descriptor = registry.GetDevices().Single();
            var device = descriptor.Factory();
            device.DeviceDescriptor = descriptor;
            return new VelvaDorDeviceFilter().GetExtensionsTypes(device).ToList();
        }

        [Fact]
        public void FilterAttachesTheExtensionToTFTSimflagOnly()
        {
            var console = Console.Out;
            var log = new StringWriter();
            // The filter writes to the console. Output is captured here and restored in finally,
            // so a failed assertion cannot leave Console redirected for later tests.
            Console.SetOut(log);
            try
            {
                Assert.Equal("GarraLix.VelvaDor", ExtensionsFor(new TFTSimflagDeviceRegistry()).Single().FullName);
                Assert.Empty(ExtensionsFor(new LEDSimflagDeviceRegistry()));
            }
            finally
            {
                Console.SetOut(console);
            }
            // The log is checked only after Console is restored. It must show that the LED device
            // was checked even though no extension was attached to it.
            Assert.Contains("Checking device " + LEDSimflagDeviceRegistry.DeviceId, log.ToString());
        }

        [Fact]
        public void SettingsSavedAsJsonAreRestored()
        {
            var defaults = new VelvaDorSettings();
            Assert.True(defaults.Screen1Enabled && defaults.Screen8Enabled);
            Assert.False(defaults.LMUSuppressYellowFlag);
            Assert.Equal("Single", defaults.Position);

            // JToken.FromObject serialises the public properties, including a Version field.
            // Screen3Enabled is never set, so after the round trip it keeps its default of true.
            var saved = JToken.FromObject(new VelvaDorSettings { Screen2Enabled = false, LMUSuppressYellowFlag = true, Position = "Left" });
            Assert.Equal("1.0.3", (string)saved["Version"]);
            var restored = saved.ToObject<VelvaDorSettings>();
            Assert.False(restored.Screen2Enabled);
            Assert.True(restored.Screen3Enabled && restored.LMUSuppressYellowFlag);
            Assert.Equal("Left", restored.Position);
        }

        [Fact]
        public void PublishedPropertiesFollowTheSettingsUntilCleanup()
        {
            var pluginManager = new PluginManager();
            var settings = new VelvaDorSettings();
            // The filter's extension type is passed as the owner of the published properties. Ten
            // properties are expected.
            settings.Initialize(pluginManager, ExtensionsFor(new TFTSimflagDeviceRegistry()).Single());
            Assert.Equal(10, pluginManager.PropertyNames.Count());

            settings.Screen4Enabled = false;
            settings.LMUSuppressYellowFlag = true;
            settings.Position = "Right";
            // No second Initialize call is made. Values change because each read calls the
            // delegate, while Screen5Active, never touched, still reads true.
            Assert.Equal(false, pluginManager.GetPropertyValue("DigiFlag.Screen4Active"));
            Assert.Equal(true, pluginManager.GetPropertyValue("DigiFlag.Screen5Active"));
            Assert.Equal(true, pluginManager.GetPropertyValue("DigiFlag.LMUSuppressYellowFlag"));
            Assert.Equal("Right", pluginManager.GetPropertyValue("DigiFlag.DevicePosition"));

            // Cleanup must detach all ten properties, leaving no names behind.
            settings.Cleanup();
            Assert.Empty(pluginManager.PropertyNames);
        }

        [Fact]
        public void PropertyChangedIsRaisedOnlyOnARealChange()
        {
            var settings = new VelvaDorSettings();
            var changed = new List<string>();
            settings.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            // The trace needs Screen6Enabled to default to true. Setting true then changes
            // nothing, false changes it, and false again changes nothing, so exactly one event is
            // expected.
            settings.Screen6Enabled = true;
            settings.Screen6Enabled = false;
            settings.Screen6Enabled = false;
            Assert.Equal(new[] { "Screen6Enabled" }, changed);
        }

        [Fact]
        public void ScreenSettingsTabBindsEveryToggle()
        {
            // CallerFilePath gives this source file's folder at compile time, so the XAML is read
            // from the source tree, tests/../src/GarraLix, which must exist where the tests run.
            var xaml = XDocument.Load(Path.Combine(SourceFolder(), "..", "src", "GarraLix", "SettingsControl.xaml"));
            // Each IsChecked binding is split on spaces and commas, and item 1 is taken as the
            // path. For example, "{Binding VelvaDorSettings.Screen1Enabled, Mode=TwoWay}" yields
            // "Screen1Enabled".
            var bound = xaml.Descendants().Select(e => (string)e.Attribute("IsChecked")).Where(b => b != null)
                .Select(b => b.Split(' ', ',')[1].Replace("VelvaDorSettings.", "")).ToList();
            // Exactly nine bound toggles are expected in the tab.
            Assert.Equal(9, bound.Count);
            // An unknown name gives a null property, and ?. turns its type into null, so it fails
            // the bool check.
            Assert.All(bound, name => Assert.Equal(typeof(bool), typeof(VelvaDorSettings).GetProperty(name)?.PropertyType));
        }

        [Fact]
        public void SetValueIsTheButtonActionOnPressDown()
        {
            // A new settings object is enough here, with no Initialize call first.
            var action = new VelvaDorSettings().SetValueAction;
            Assert.Equal("SetValue", action.Name);
            Assert.Equal(PressType.Down, action.PressType);
        }

        private static string SourceFolder([CallerFilePath] string file = null) => Path.GetDirectoryName(file);
    }
}
