/*
 * Plays SimHub's part for the plug-in, since SimHub itself is not to be had here: loads the
 * plug-in DLLs beside this program, creates their device registries and extension filters, adds
 * the devices named (or given by type ID) on the command line, prints each with its settings, and
 * runs each extension that a filter attaches once through its life cycle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SimHub.Plugins;
using SimHub.Plugins.Devices;
using SimHub.Plugins.Devices.DeviceExtensions;
using SimHub.Plugins.OutputPlugins.GraphicalDash.LedModules;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The plug-in DLLs must sit in the folder this program runs from. Every *.dll there is
            // scanned, libraries included, and a registry or filter is recognised only by the
            // interface it implements.
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            // Interfaces, structs and abstract classes are dropped here so that Create can
            // instantiate every type that reaches it.
            var types = Directory.GetFiles(folder, "*.dll").SelectMany(LoadTypes)
                .Where(t => t.IsClass && !t.IsAbstract).ToList();
            // Each registry class found needs a public parameterless constructor for
            // Activator.CreateInstance. The descriptors of all registries are merged into one list
            // that is searched in load order.
            var descriptors = Create<IDeviceDescriptorsRegistry>(types).SelectMany(r => r.GetDevices()).ToList();
            var filters = Create<IDeviceExtensionFilter>(types).ToList();
            var pluginManager = new PluginManager();
            var devices = new List<DeviceInstance>();

            foreach (string name in args)
            {
                // A descriptor matches on either its display name or its type ID. If two
                // descriptors share a name, the first one loaded wins.
                var descriptor = descriptors.FirstOrDefault(d => d.Name == name || d.DeviceTypeID == name);
                if (descriptor == null)
                {
                    Console.WriteLine($"{name}: no such device type");
                    continue;
                }
                // This counts devices already added from this same descriptor object. For example,
                // with MaximumInstances 2, the third argument naming one type finds a count of 2
                // (2 >= 2) and is refused. A limit of 0 refuses every instance.
                if (devices.Count(d => d.DeviceDescriptor == descriptor) >= descriptor.MaximumInstances)
                {
                    Console.WriteLine($"{name}: refused, at most {descriptor.MaximumInstances} instances");
                    continue;
                }
                var device = descriptor.Factory();
                // The factory leaves DeviceDescriptor unset, and filters may read it, so it is
                // assigned before the filters are queried below.
                device.DeviceDescriptor = descriptor;
                devices.Add(device);
                Console.WriteLine($"Added {descriptor.Name} ({descriptor.Brand}, {descriptor.DeviceTypeID})");
                Print(device);

                // The type lists of all filters are concatenated without removing duplicates. A
                // type returned by two filters is therefore run twice.
                var extensions = filters.SelectMany(f => f.GetExtensionsTypes(device)).ToList();
                Console.WriteLine("  extensions: " + (extensions.Count == 0 ? "none" : string.Join(", ", extensions.Select(t => t.Name))));
                // All extensions share one PluginManager, so any DigiFlag property an earlier
                // extension leaves attached after End is listed again in later runs.
                foreach (var type in extensions)
                    Run(type, pluginManager);
            }
        }

        /// <summary>
        /// Only ReflectionTypeLoadException is caught. Any other load failure, such as a DLL that
        /// is not a .NET assembly, ends the program.
        /// </summary>
        private static IEnumerable<Type> LoadTypes(string file)
        {
            try
            {
                return Assembly.LoadFrom(file).GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types that need what this machine lacks (WPF under Mono) are left out.
                return e.Types.Where(t => t != null);
            }
        }

        private static IEnumerable<T> Create<T>(IEnumerable<Type> types)
        {
            // The sequence is lazy and creates new instances each time it is enumerated, which is
            // why both callers materialise it with ToList.
            return types.Where(typeof(T).IsAssignableFrom).Select(t => (T)Activator.CreateInstance(t));
        }

        /// <summary>
        /// For a composite, only its parts are printed, in array order, and never the composite
        /// itself. Any other device that is not an LED module must expose a public property named
        /// Settings, or the reflection lookup below gets null and throws.
        /// </summary>
        private static void Print(DeviceInstance device)
        {
            if (device is CompositeDeviceInstance composite)
            {
                foreach (var part in composite.Instances)
                    Print(part);
                return;
            }
            Console.WriteLine("  " + device.GetType().Name);
            if (device is LedModuleDevice leds)
            {
                var options = leds.Settings.Options;
                // X4 prints four hex digits, so a VID of 0x4488 shows as 4488. A missing driver
                // prints an empty name.
                Console.WriteLine($"    {options.DeviceName}: {options.LedCount} LEDs, driver {options.LedDriver?.GetType().Name}, " +
                                  $"RGB matrix {options.RGBMatrix}, VID/PID {options.VID:X4}:{options.PID:X4}, primary {leds.IsPrimary}");
                // The matrix driver is null for a module without one, and the profile line is then
                // skipped.
                var matrix = leds.Settings.MatrixDriver?.Settings;
                if (matrix != null)
                    Console.WriteLine($"    built-in profiles: {matrix.BuiltInProfiles.Count}, in use {matrix.UseBuiltInProfilesEx}");
                return;
            }
            object settings = device.GetType().GetProperty("Settings").GetValue(device);
            // StringEnumConverter writes enum values by name, so TouchMode.Mouse appears as
            // "Mouse" rather than 1.
            Console.WriteLine($"    {settings.GetType().Name} {JsonConvert.SerializeObject(settings, new StringEnumConverter())}");
        }

        /// <summary>
        /// The calls follow a fixed order. Defaults load before Init, so Init publishes values from
        /// them. Properties are read between Init and End, and settings are read only after End.
        /// </summary>
        private static void Run(Type type, PluginManager pluginManager)
        {
            DeviceExtension extension;
            try
            {
                extension = (DeviceExtension)Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                // Constructor failures reach here wrapped in TargetInvocationException.
                // GetBaseException unwraps them to the innermost cause, such as a missing WPF
                // assembly.
                Console.WriteLine($"  {type.Name} cannot be created here: {e.GetBaseException().Message}");
                return;
            }
            extension.LoadDefaultSettings();
            extension.Init(pluginManager);
            Console.WriteLine($"  {type.Name} tab: {extension.ExtentionTabTitle}");
            foreach (var action in extension.GetDynamicButtonActions())
                Console.WriteLine($"    button action {action.Name} ({action.PressType})");
            foreach (string name in pluginManager.PropertyNames.Where(n => n.StartsWith("DigiFlag.")))
                Console.WriteLine($"    {name} = {pluginManager.GetPropertyValue(name)}");
            extension.End(pluginManager);
            // Formatting.None keeps the saved JSON on one line.
            Console.WriteLine("    saved settings: " + extension.GetSettings().ToString(Formatting.None));
        }
    }
}
