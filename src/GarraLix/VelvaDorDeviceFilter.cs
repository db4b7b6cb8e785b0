/*
 * Attaches the screen settings extension only to devices whose descriptor name equals one of two
 * strings, one of them TFTSimflagDeviceRegistry.DeviceName. Every checked device is logged by its
 * type ID, and matching is by name, not ID.
 */
using System;
using System.Collections.Generic;
using SimHub.Logging;
using SimHub.Plugins.Devices;
using SimHub.Plugins.Devices.DeviceExtensions;
using VelvaDor.Devices;

namespace GarraLix
{
    public class VelvaDorDeviceFilter : IDeviceExtensionFilter
    {
        public IEnumerable<Type> GetExtensionsTypes(DeviceInstance device)
        {
            Current.Info("VelvaDor: Checking device " + device.DeviceDescriptor.DeviceTypeID);
            if (device.DeviceDescriptor.Name == "GarraLix Garralix Digi-Simflag" ||
                device.DeviceDescriptor.Name == TFTSimflagDeviceRegistry.DeviceName)
            {
                yield return typeof(VelvaDor);
            }
        }
    }
}
