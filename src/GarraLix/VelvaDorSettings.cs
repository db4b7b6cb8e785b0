/*
 * Holds the screen tab's toggles and exposes them as SimHub properties. Initialize stores the
 * plugin manager and plugin type, then attaches one read delegate per property under the DigiFlag
 * prefix. Cleanup detaches them using the same stored type. Setters go through SetField, which
 * raises PropertyChanged only on a real change, so bound controls stay in sync. Json.NET skips
 * private fields by default, so a deserialized instance publishes nothing until Initialize runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SimHub.Plugins;

namespace GarraLix
{
    public class VelvaDorSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Because it is get-only, it is written with the settings but never read back, so every
        /// instance reports this compiled value.
        /// </summary>
        public string Version => "1.0.3";

        /// <summary>
        /// This stays null until Initialize runs; while it is null, registering and unregistering
        /// do nothing.
        /// </summary>
        private PluginManager _pluginManager;
        private Type _pluginType;

        public event PropertyChangedEventHandler PropertyChanged;
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // For example, setting Screen1Enabled to true while it is already true returns false
            // and raises no event.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        /// <summary>
        /// A plain field, so changes raise no PropertyChanged. The DevicePosition property still
        /// sees them, because its delegate reads the field on every evaluation.
        /// </summary>
        public string Position = "Single";

        /// <summary>
        /// All eight screens start enabled, and LMUSuppressYellowFlag starts off.
        /// </summary>
        private bool _screen1Enabled = true;
        public bool Screen1Enabled {
            get => _screen1Enabled;
            set => SetField(ref _screen1Enabled, value);
        }

        private bool _screen2Enabled = true;
        public bool Screen2Enabled {
            get => _screen2Enabled;
            set => SetField(ref _screen2Enabled, value);
        }

        private bool _screen3Enabled = true;
        public bool Screen3Enabled {
            get => _screen3Enabled;
            set => SetField(ref _screen3Enabled, value);
        }

        private bool _screen4Enabled = true;
        public bool Screen4Enabled {
            get => _screen4Enabled;
            set => SetField(ref _screen4Enabled, value);
        }

        private bool _screen5Enabled = true;
        public bool Screen5Enabled {
            get => _screen5Enabled;
            set => SetField(ref _screen5Enabled, value);
        }

        private bool _screen6Enabled = true;
        public bool Screen6Enabled {
            get => _screen6Enabled;
            set => SetField(ref _screen6Enabled, value);
        }

        private bool _screen7Enabled = true;
        public bool Screen7Enabled {
            get => _screen7Enabled;
            set => SetField(ref _screen7Enabled, value);
        }

        private bool _screen8Enabled = true;
        public bool Screen8Enabled {
            get => _screen8Enabled;
            set => SetField(ref _screen8Enabled, value);
        }

        private bool _lmuSuppressYellowFlag = false;
        public bool LMUSuppressYellowFlag {
            get => _lmuSuppressYellowFlag;
            set => SetField(ref _lmuSuppressYellowFlag, value);
        }

        /// <summary>
        /// Created once per settings object and offered by VelvaDor as its only dynamic button
        /// action.
        /// </summary>
        public DynamicButtonAction SetValueAction { get; } =
            new DynamicButtonAction("SetValue", PressType.Down, false);

        public void Initialize(PluginManager pluginManager, Type pluginType)
        {
            _pluginManager = pluginManager;
            _pluginType = pluginType;
            // Registration comes after both assignments because every AttachDelegate call uses
            // them.
            RegisterProperties();
        }

        private void RegisterProperties()
        {
            if (_pluginManager == null) return;
            // Each delegate reads the property when it is evaluated, so a toggle changed in the
            // tab shows on the next read without registering again.
            _pluginManager.AttachDelegate<bool>("DigiFlag.Screen1Active", _pluginType, () => Screen1Enabled);
            _pluginManager.AttachDelegate<bool>("DigiFlag.Screen2Active", _pluginType, () => Screen2Enabled);
            _pluginManager.AttachDelegate<bool>("DigiFlag.Screen3Active", _pluginType, () => Screen3Enabled);
            _pluginManager.AttachDelegate<bool>("DigiFlag.Screen4Active", _pluginType, () => Screen4Enabled);
            _pluginManager.AttachDelegate<bool>("DigiFlag.Screen5Active", _pluginType, () => Screen5Enabled);
            _pluginManager.AttachDelegate<bool>("DigiFlag.Screen6Active", _pluginType, () => Screen6Enabled);
            _pluginManager.AttachDelegate<bool>("DigiFlag.Screen7Active", _pluginType, () => Screen7Enabled);
            _pluginManager.AttachDelegate<bool>("DigiFlag.Screen8Active", _pluginType, () => Screen8Enabled);
            _pluginManager.AttachDelegate<bool>("DigiFlag.LMUSuppressYellowFlag", _pluginType, () => LMUSuppressYellowFlag);
            _pluginManager.AttachDelegate<string>("DigiFlag.DevicePosition", _pluginType, () => Position);
        }

        private void UnregisterProperties()
        {
            // Names and plugin type must match those used in RegisterProperties for the detach to
            // find each entry.
            if (_pluginManager == null) return;
            _pluginManager.DetachDelegate("DigiFlag.Screen1Active", _pluginType);
            _pluginManager.DetachDelegate("DigiFlag.Screen2Active", _pluginType);
            _pluginManager.DetachDelegate("DigiFlag.Screen3Active", _pluginType);
            _pluginManager.DetachDelegate("DigiFlag.Screen4Active", _pluginType);
            _pluginManager.DetachDelegate("DigiFlag.Screen5Active", _pluginType);
            _pluginManager.DetachDelegate("DigiFlag.Screen6Active", _pluginType);
            _pluginManager.DetachDelegate("DigiFlag.Screen7Active", _pluginType);
            _pluginManager.DetachDelegate("DigiFlag.Screen8Active", _pluginType);
            _pluginManager.DetachDelegate("DigiFlag.LMUSuppressYellowFlag", _pluginType);
            _pluginManager.DetachDelegate("DigiFlag.DevicePosition", _pluginType);
        }

        public void Cleanup()
        {
            UnregisterProperties();
        }
    }
}
