// Stand-in for Android.OS: bundles of typed values, the device's build facts, the process and parcelables.
using System.Collections.Generic;
using Android.App;

namespace Android.OS
{
    /// <summary>Typed values by key; a getter of another type answers its default, as Android does.</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal void Put(string key, object value)
        {
            values[key] = value;
        }

        internal T Get<T>(string key, T defaultValue)
        {
            object value;
            return key != null && values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public void PutString(string key, string value)
        {
            Put(key, value);
        }

        public string GetString(string key)
        {
            return Get<string>(key, null);
        }
    }

    public interface IParcelable
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21
    }

    /// <summary>The stand-in device's facts.</summary>
    public static class Build
    {
        public static string Brand
        {
            get { return "standin"; }
        }

        public static string Model
        {
            get { return "Console Device"; }
        }

        public static class VERSION
        {
            public static string Sdk
            {
                get { return ((int)SdkInt).ToString(); }
            }

            public static BuildVersionCodes SdkInt
            {
                get { return BuildVersionCodes.Lollipop; }
            }
        }
    }

    public static class Process
    {
        public static int MyPid()
        {
            return System.Environment.ProcessId;
        }

        /// <summary>Killing the app's own process ends the app on the device; the host goes on.</summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
                Instrumentation.Current.End();
        }
    }
}
