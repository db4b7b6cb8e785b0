/*
 * Sets defaults for new screen instances: portrait, fixed orientation, compression, touch, a 60
 * refresh limit, and the registry's default dashboard preselected.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SimHub.Plugins.OutputPlugins.GraphicalDash;

namespace VelvaDor.Devices
{
    public class TFTSimflagSettings : VOCORESettings
    {
        public TFTSimflagSettings() : base(null)
        {
            Portrait = true;
            IsFixedOrientation = true;
            EnableCompression = true;
            RefreshRateLimit = 60;
            EnableTouch = true;
            CurrentDashboard.Dashboard = TFTSimflagDeviceRegistry.DefaultDashboard;
        }

        public override void SetSettings(Dictionary<string, JToken> res, bool isDefault)
        {
            // Stored settings are passed to the base class unchanged.
            base.SetSettings(res, isDefault);
        }
    }
}
