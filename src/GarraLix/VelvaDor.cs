/*
 * Adds a screen settings tab to matched devices and publishes its toggles as properties. SimHub
 * supplies settings through LoadDefaultSettings or SetSettings, then calls Init, which attaches
 * the properties; End detaches them. The settings control and the button action use the same
 * settings object. Edits therefore reach the properties through their read delegates, and
 * DataUpdate needs no per-frame work.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using GameReaderCommon;
using Newtonsoft.Json.Linq;
using SimHub.Plugins;
using SimHub.Plugins.Devices.DeviceExtensions;

namespace GarraLix
{
    [PluginDescription("GarraLix – Screen & Flag Controller")]
    [PluginAuthor("Sam Example")]
    [PluginName("GarraLix Simhub Plugin")]
    class VelvaDor : DeviceExtension
    {
        public VelvaDorSettings settings;

        public override string ExtentionTabTitle { get { return "Screen Settings"; } }

        public override void DataUpdate(PluginManager pluginManager, ref GameData data) { }

        public override void LoadDefaultSettings()
        {
            settings = new VelvaDorSettings();
        }

        public override JToken GetSettings()
        {
            return JToken.FromObject(settings);
        }

        public override void SetSettings(JToken settings, bool isDefault)
        {
            // Deserialization fills the public members. Version has no setter, so it is never read
            // back from stored settings.
            this.settings = settings.ToObject<VelvaDorSettings>();
        }

        public override Control CreateSettingControl()
        {
            return new SettingsControl { VelvaDorSettings = settings };
        }

        public override IEnumerable<DynamicButtonAction> GetDynamicButtonActions()
        {
            yield return settings.SetValueAction;
        }

        public override void Init(PluginManager pluginManager)
        {
            settings.Initialize(pluginManager, GetType());
        }

        public override void End(PluginManager pluginManager)
        {
            settings.Cleanup();
        }
    }
}
