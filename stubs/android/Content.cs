// Stand-in for Android.Content: contexts, intents with typed extras, dialog click arguments and the app's resources.
using System;
using Android.App;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public Resources Resources
        {
            get { return Instrumentation.Current.Resources; }
        }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public virtual void StartActivity(Intent intent)
        {
            Instrumentation.Current.Start(intent, -1, this as Activity);
        }
    }

    public class Intent : Java.Lang.Object
    {
        readonly Bundle extras = new Bundle();
        internal readonly Type Component;

        public Intent(Context packageContext, Type type)
        {
            // packageContext is ignored and only the target class is kept, while Android builds
            // the component from the context's package and the class.
            Component = type;
        }

        Intent Put(string name, object value)
        {
            extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value) { return Put(name, value); }
        public Intent PutExtra(string name, int value) { return Put(name, value); }
        public Intent PutExtra(string name, bool value) { return Put(name, value); }
        public Intent PutExtra(string name, IParcelable value) { return Put(name, value); }

        public string GetStringExtra(string name) { return extras.Get<string>(name, null); }
        public int GetIntExtra(string name, int defaultValue) { return extras.Get(name, defaultValue); }
        public bool GetBooleanExtra(string name, bool defaultValue) { return extras.Get(name, defaultValue); }
        public IParcelable GetParcelableExtra(string name) { return extras.Get<IParcelable>(name, null); }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Portrait = 1,
        SensorPortrait = 7
    }
}

namespace Android.Content.Res
{
    /// <summary>The strings and string arrays of the app's Resources/values files.</summary>
    public class Resources : Java.Lang.Object
    {
        public string GetString(int id)
        {
            return Instrumentation.Current.Value(Instrumentation.Current.Strings, "String", id);
        }

        public string[] GetStringArray(int id)
        {
            return Instrumentation.Current.Value(Instrumentation.Current.Arrays, "Array", id);
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}
