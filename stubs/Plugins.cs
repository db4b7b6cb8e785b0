/*
 * Stand-in for the SimHub SDK: the plugin manager that holds published properties, the button
 * action and plug-in attributes, and the game data handed to extensions each frame.
 */
using System;
using System.Collections.Generic;

namespace SimHub.Plugins
{
    public class PluginManager
    {
        private readonly Dictionary<string, KeyValuePair<Type, Func<object>>> properties =
            new Dictionary<string, KeyValuePair<Type, Func<object>>>();

        public IEnumerable<string> PropertyNames => properties.Keys;

        public void AttachDelegate<T>(string propertyName, Type pluginType, Func<T> valueProvider)
        {
            properties[propertyName] = new KeyValuePair<Type, Func<object>>(pluginType, () => valueProvider());
        }

        public void DetachDelegate(string propertyName, Type pluginType)
        {
            if (properties.TryGetValue(propertyName, out var entry) && entry.Key == pluginType)
                properties.Remove(propertyName);
        }

        /// <summary>
        /// Evaluates the attached delegate at each call; null when nothing is attached.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            return properties.TryGetValue(propertyName, out var entry) ? entry.Value() : null;
        }
    }

    public enum PressType
    {
        Down
    }

    public class DynamicButtonAction
    {
        public DynamicButtonAction(string name, PressType pressType, bool repeat)
        {
            Name = name;
            PressType = pressType;
        }

        public string Name { get; }
        public PressType PressType { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginDescriptionAttribute : Attribute
    {
        public PluginDescriptionAttribute(string description) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAuthorAttribute : Attribute
    {
        public PluginAuthorAttribute(string author) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginNameAttribute : Attribute
    {
        public PluginNameAttribute(string name) { }
    }
}

namespace GameReaderCommon
{
    public class GameData { }
}
