/*
 * Stand-in for the SimHub SDK: device descriptors with their detection requests, device
 * instances and the device extensions that add a tab to a device.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using GameReaderCommon;
using Newtonsoft.Json.Linq;

namespace SimHub.Plugins.Devices
{
    public interface IDeviceDescriptorsRegistry
    {
        IEnumerable<DeviceDescriptor> GetDevices();
    }

    public class DeviceDescriptor
    {
        public string DeviceTypeID { get; set; }
        public string Name { get; set; }
        public string Brand { get; set; }
        public int MaximumInstances { get; set; }
        public USBRequest DetectionDescriptor { get; set; }
        public ScreenUSBRequest? ScreenDetectionDescriptor { get; set; }
        public Func<DeviceInstance> Factory { get; set; }
    }

    public class USBRequest
    {
        public USBRequest(int vendorId, int productId, bool withSerialNumber)
        {
            VendorId = vendorId;
            ProductId = productId;
        }

        public int VendorId { get; }
        public int ProductId { get; }
    }

    public enum ScreenUSBRequest
    {
        VocoreScreenStandalone,
        VocoreScreenWithParentHub
    }

    /// <summary>
    /// DeviceDescriptor is set by whoever creates the instance from a descriptor.
    /// </summary>
    public abstract class DeviceInstance
    {
        public DeviceDescriptor DeviceDescriptor { get; set; }
    }

    public abstract class CompositableDeviceInstance : DeviceInstance { }

    public class CompositeDeviceInstance : DeviceInstance
    {
        public CompositeDeviceInstance(CompositableDeviceInstance[] instances)
        {
            Instances = instances;
        }

        public CompositableDeviceInstance[] Instances { get; }
    }
}

namespace SimHub.Plugins.Devices.DeviceExtensions
{
    public interface IDeviceExtensionFilter
    {
        IEnumerable<Type> GetExtensionsTypes(DeviceInstance device);
    }

    public abstract class DeviceExtension
    {
        public abstract string ExtentionTabTitle { get; }
        public abstract void DataUpdate(PluginManager pluginManager, ref GameData data);
        public abstract void LoadDefaultSettings();
        public abstract JToken GetSettings();
        public abstract void SetSettings(JToken settings, bool isDefault);
        public abstract Control CreateSettingControl();
        public abstract IEnumerable<DynamicButtonAction> GetDynamicButtonActions();
        public abstract void Init(PluginManager pluginManager);
        public abstract void End(PluginManager pluginManager);
    }
}
