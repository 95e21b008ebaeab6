// Stand-in for the Android Support v4/v7 bindings and Clans FloatingActionButton: support fragments, the drawer, the app bar and the FAB.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Views.Animations;

namespace Android.Support.V4.App
{
    using View = global::Android.Views.View;

    /// <summary>
    /// Support fragments, the drawer, the app bar and the Clans button keep plain state here
    /// instead of drawing anything. A committed transaction is posted to the UI thread and swaps
    /// fragments through FragmentManager.Replace. Replace pauses and unhooks the old fragment,
    /// inflates the new one into the container and resumes it when the activity is resumed. A back
    /// press pops the saved entry and puts it back the same way.
    /// </summary>
    public class FragmentActivity : global::Android.App.Activity
    {
        FragmentManager supportFragmentManager;

        public FragmentManager SupportFragmentManager
        {
            get { return supportFragmentManager ?? (supportFragmentManager = new FragmentManager(this)); }
        }

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStack())
                base.OnBackPressed();
        }

        internal override void Resume()
        {
            base.Resume();
            SupportFragmentManager.ForEach(f => f.Resume());
        }

        internal override void Pause()
        {
            SupportFragmentManager.ForEach(f => f.Pause());
            base.Pause();
        }
    }

    public class Fragment : Java.Lang.Object
    {
        internal bool Added;
        bool resumed;

        public FragmentActivity Activity { get; internal set; }
        public View View { get; internal set; }

        public bool IsVisible
        {
            get { return Added && View != null && View.Visibility == ViewStates.Visible; }
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnResume() { }

        public void StartActivity(Intent intent)
        {
            Activity.StartActivity(intent);
        }

        internal void Resume()
        {
            if (resumed || !Added)
                return;
            resumed = true;
            OnResume();
        }

        internal void Pause()
        {
            resumed = false;
        }
    }

    /// <summary>Puts fragments into container views of its activity; a popped back stack entry puts the earlier one back.</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity host;
        readonly Dictionary<int, Fragment> shown = new Dictionary<int, Fragment>();
        internal readonly Stack<KeyValuePair<int, Fragment>> BackStack = new Stack<KeyValuePair<int, Fragment>>();

        internal FragmentManager(FragmentActivity host)
        {
            this.host = host;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        internal void ForEach(System.Action<Fragment> action)
        {
            foreach (var fragment in shown.Values.ToList())
                action(fragment);
        }

        internal Fragment Replace(int containerViewId, Fragment fragment)
        {
            var container = host.FindViewById<ViewGroup>(containerViewId);
            Fragment old;
            shown.TryGetValue(containerViewId, out old);
            shown.Remove(containerViewId);
            if (old != null)
            {
                old.Pause();
                container.RemoveView(old.View);
                old.View = null;
                old.Added = false;
            }
            if (fragment != null)
            {
                fragment.Activity = host;
                fragment.Added = true;
                shown[containerViewId] = fragment;
                fragment.View = fragment.OnCreateView(host.LayoutInflater, container, null);
                if (fragment.View != null)
                {
                    fragment.View.Fragment = fragment;
                    container.AddView(fragment.View);
                }
                if (host.IsResumed)
                    fragment.Resume();
            }
            return old;
        }

        internal bool PopBackStack()
        {
            if (BackStack.Count == 0)
                return false;
            var entry = BackStack.Pop();
            Replace(entry.Key, entry.Value);
            return true;
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<KeyValuePair<int, Fragment>> replaced = new List<KeyValuePair<int, Fragment>>();
        bool addToBackStack;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            replaced.Add(new KeyValuePair<int, Fragment>(containerViewId, fragment));
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            addToBackStack = true;
            return this;
        }

        /// <summary>Runs on the UI thread after the current callback, as on Android.</summary>
        public int Commit()
        {
            Instrumentation.Current.Post(() =>
            {
                foreach (var step in replaced)
                {
                    var old = manager.Replace(step.Key, step.Value);
                    if (addToBackStack)
                        manager.BackStack.Push(new KeyValuePair<int, Fragment>(step.Key, old));
                }
            });
            // Commit answers 0 whether or not the transaction went on the back stack, unlike
            // Android, which gives the entry's identifier, or a negative number when none was
            // added.
            return 0;
        }
    }
}

namespace Android.Support.V4.Widget
{
    using View = global::Android.Views.View;

    /// <summary>Its children with a layout_gravity are drawers, hidden until opened.</summary>
    public class DrawerLayout : ViewGroup
    {
        readonly HashSet<View> open = new HashSet<View>();
        IDrawerListener listener;

        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
        }

        public void SetDrawerListener(IDrawerListener listener)
        {
            this.listener = listener;
        }

        public void CloseDrawer(View drawerView)
        {
            if (open.Remove(drawerView) && listener != null)
                listener.OnDrawerClosed(drawerView);
        }

        internal void OpenDrawer(View drawerView)
        {
            if (open.Add(drawerView) && listener != null)
                listener.OnDrawerOpened(drawerView);
        }

        internal bool IsClosedDrawer(View child)
        {
            return child.Gravity != null && !open.Contains(child);
        }

        internal View Drawer
        {
            get { return Children.FirstOrDefault(c => c.Gravity != null); }
        }

        internal override string Describe()
        {
            return "drawer " + (open.Count > 0 ? "open" : "closed");
        }
    }
}

namespace Android.Support.V7.App
{
    using View = global::Android.Views.View;

    public class AppCompatActivity : global::Android.Support.V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        /// <summary>The toolbar becomes the app bar; one without a title shows the activity's label.</summary>
        public void SetSupportActionBar(global::Android.Support.V7.Widget.Toolbar toolbar)
        {
            if (toolbar != null && toolbar.Title == null)
                toolbar.Title = Label;
            SupportActionBar = toolbar == null ? null : new ActionBar(this, toolbar);
        }

        internal override string CurrentTitle
        {
            get { return SupportActionBar == null ? Label : SupportActionBar.ShowTitle ? SupportActionBar.Title : ""; }
        }
    }

    public class ActionBarActivity : AppCompatActivity
    {
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Context context;
        readonly global::Android.Support.V7.Widget.Toolbar toolbar;
        internal bool HomeEnabled;
        internal bool ShowTitle = true;

        internal ActionBar(Context context, global::Android.Support.V7.Widget.Toolbar toolbar)
        {
            this.context = context;
            this.toolbar = toolbar;
        }

        public string Title
        {
            get { return toolbar.Title; }
            set { toolbar.Title = value; }
        }

        public void SetTitle(int resId)
        {
            Title = context.GetString(resId);
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
            HomeEnabled = enabled;
        }

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
            ShowTitle = showTitle;
        }
    }

    /// <summary>The app bar's home button opens and closes the drawer.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        readonly DrawerLayout drawerLayout;

        /// <summary>
        /// Both description resources are ignored here, and SyncState below does nothing, so no
        /// drawer indicator is drawn or updated as in the support library.
        /// </summary>
        public ActionBarDrawerToggle(global::Android.App.Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            this.drawerLayout = drawerLayout;
        }

        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerOpened(View drawerView) { }

        public void SyncState()
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            var drawer = drawerLayout.Drawer;
            if (item == null || item.ItemId != Instrumentation.HomeId || drawer == null)
                return false;
            if (drawerLayout.IsClosedDrawer(drawer))
                drawerLayout.OpenDrawer(drawer);
            else
                drawerLayout.CloseDrawer(drawer);
            return true;
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public string Title { get; set; }

        internal override string Describe()
        {
            return "toolbar \"" + Title + "\"";
        }
    }
}

namespace Clans.Fab
{
    public class FloatingActionButton : global::Android.Widget.ImageView
    {
        /// <summary>
        /// The animate flag and any animation set below are ignored, so the button only turns
        /// invisible or visible at once, while the library plays the hide or show animation.
        /// </summary>
        public void Hide(bool animate)
        {
            Visibility = ViewStates.Invisible;
        }

        public void Show(bool animate)
        {
            Visibility = ViewStates.Visible;
        }

        public void SetShowAnimation(Animation showAnimation) { }
        public void SetHideAnimation(Animation hideAnimation) { }

        internal override string Describe()
        {
            return "button";
        }
    }
}
