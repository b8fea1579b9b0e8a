// Stand-in for BepInEx: plugin attributes, the plugin base class with its info and logger, and
// log sources. Loading plugins from their folders is the host's part (example/).
using System;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public Version Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = new Version(Version);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        [Flags]
        public enum DependencyFlags { HardDependency = 1 }

        /// <summary>
        /// Both arguments are dropped in this stub; BepInEx keeps the GUID and flags, and its
        /// chainloader orders plugins by them and skips one whose hard dependency is missing.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; internal set; }
        /// <summary>The path of the plugin's own assembly.</summary>
        public string Location { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        private Logging.ManualLogSource logger;

        /// <summary>
        /// This stub builds the info afresh from the attribute on every read; BepInEx sets one
        /// PluginInfo when its chainloader loads the plugin.
        /// </summary>
        public PluginInfo Info => new PluginInfo { Metadata = GetType().GetCustomAttribute<BepInPlugin>(), Location = GetType().Assembly.Location };

        protected Logging.ManualLogSource Logger => logger ?? (logger = Logging.Logger.CreateLogSource(Info.Metadata.Name));
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel { Error = 2, Warning = 4 }

    public class LogEventArgs : EventArgs
    {
        public object Data { get; }
        public LogLevel Level { get; }
        public ManualLogSource Source { get; }

        public LogEventArgs(object data, LogLevel level, ManualLogSource source)
        {
            Data = data;
            Level = level;
            Source = source;
        }

        public override string ToString() => $"[{Level,-7}:{Source.SourceName,10}] {Data}";
    }

    public static class Logger
    {
        /// <summary>Every line logged by any source.</summary>
        public static event EventHandler<LogEventArgs> Listeners;

        public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);

        internal static void Publish(LogEventArgs args)
        {
            Console.WriteLine(args);
            Listeners?.Invoke(args.Source, args);
        }
    }

    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName) { SourceName = sourceName; }

        public void Log(LogLevel level, object data) => Logger.Publish(new LogEventArgs(data, level, this));
        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogError(object data) => Log(LogLevel.Error, data);
    }
}
