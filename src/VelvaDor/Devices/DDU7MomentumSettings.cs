/*
 * Sets defaults for the display-with-LEDs device: 18 hardware LEDs, a flipped fixed orientation,
 * compression, a 60 refresh limit and touch input in mouse mode.
 */
using SimHub.Plugins.OutputPlugins.GraphicalDash;

namespace VelvaDor.Devices
{
    public class DDU7MomentumSettings : LedsVOCORESettings
    {
        public DDU7MomentumSettings()
        {
            HardwareLEDs = 18;
            FlipDisplay = true;
            IsFixedOrientation = true;
            EnableCompression = true;
            RefreshRateLimit = 60;
            EnableTouch = true;
            TouchMode = TouchMode.Mouse;
        }
    }
}
