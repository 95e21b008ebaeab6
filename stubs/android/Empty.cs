// Stand-in for namespaces of Mono.Android and the Support bindings that the screens only import: one type each, without members.
namespace Android.App.Job
{
    public class JobInfo
    {
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
    }
}

namespace Android.InputMethodServices
{
    public class KeyboardView
    {
    }
}

namespace Android.Media
{
    public class MediaPlayer
    {
    }
}

namespace Android.Net
{
    public class Uri
    {
    }
}

namespace Android.OS
{
    public class Environment
    {
    }
}

namespace Android.Preferences
{
    public class PreferenceManager
    {
    }
}

namespace Android.Provider
{
    public class Settings
    {
    }
}

namespace Android.Support.V4.View
{
    public class ViewCompat
    {
    }
}

namespace Android.Util
{
    public class Log
    {
    }
}

namespace Android.Webkit
{
    public class WebView
    {
    }
}
