// Stand-in for Android.Views: views that hold state and fire their events, the layout inflater, windows, menus and animations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Views
{
    /// <summary>
    /// Views keep their state in fields and read layouts, menus and animations from the app's
    /// resource files through Instrumentation.Current, which also runs posted work and names
    /// resources. LayoutInflater.Build turns each XML element into a view of the matching type,
    /// reads a handful of attributes by local name and nests the element's children.
    /// </summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum SoftInput
    {
        StateVisible = 4
    }

    [Flags]
    public enum GravityFlags
    {
        CenterVertical = 16
    }

    public class MotionEvent : Java.Lang.Object
    {
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    public class View : Java.Lang.Object
    {
        internal readonly List<View> Children = new List<View>();
        internal View Parent;
        internal object MenuOwner;
        internal object Fragment;
        internal string Gravity;
        internal string Background;
        IOnTouchListener touchListener;

        public int Id { get; set; } = -1;
        internal Context Context;
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Focusable { get; set; } = true;
        public bool FocusableInTouchMode { get; set; } = true;

        public event EventHandler Click;

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public View FindViewById(int id)
        {
            return All().FirstOrDefault(v => v.Id == id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public bool RequestFocus()
        {
            // This only answers whether the view could take focus, and FocusableInTouchMode is not
            // consulted; no view holds focus afterwards, unlike Android, where the view takes
            // focus.
            return Focusable && Visibility == ViewStates.Visible;
        }

        public void SetOnTouchListener(IOnTouchListener l)
        {
            touchListener = l;
        }

        public void SetBackgroundResource(int resid)
        {
            Background = Instrumentation.Current.Name("Drawable", resid);
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Instrumentation.Current.PostDelayed(action, delayMillis);
            return true;
        }

        internal IEnumerable<View> All()
        {
            yield return this;
            foreach (var child in Children.ToList())
                foreach (var v in child.All())
                    yield return v;
        }

        internal bool Clickable
        {
            get { return Click != null; }
        }

        /// <summary>A finger on the view: the touch listener first, then the click unless the listener took it.</summary>
        internal void Tap()
        {
            if (touchListener != null && touchListener.OnTouch(this, new MotionEvent()))
                return;
            PerformClick();
        }

        internal virtual void PerformClick()
        {
            if (Enabled && Click != null)
                Click(this, EventArgs.Empty);
        }

        internal virtual string Describe()
        {
            return GetType().Name;
        }
    }

    public class ViewGroup : View
    {
        internal void AddView(View child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        internal void RemoveView(View view)
        {
            Children.Remove(view);
            view.Parent = null;
        }
    }

    public class Window
    {
        internal SoftInput Mode;

        public void SetSoftInputMode(SoftInput mode)
        {
            Mode = mode;
        }
    }

    /// <summary>Builds views from the app's Resources/layout files.</summary>
    public class LayoutInflater
    {
        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Build(XDocument.Load(Instrumentation.Current.File("layout", "Layout", resource)).Root);
            if (root == null || !attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }

        View Build(XElement e)
        {
            Func<string, string> attr = name => (string)e.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
            var device = Instrumentation.Current;
            View view;
            if (e.Name.LocalName == "include")
                view = Inflate(device.Id("Layout", attr("layout").Split('/')[1]), null);
            else
            {
                var type = device.ViewType(e.Name.LocalName);
                if (type == null)
                    throw new InflateException("Binary XML file: Error inflating class " + e.Name.LocalName);
                view = (View)Activator.CreateInstance(type);
                view.Context = context;
            }
            if (attr("id") != null)
                view.Id = device.Id("Id", attr("id").Split('/')[1]);
            view.Gravity = attr("layout_gravity");
            view.Visibility = attr("visibility") == "gone" ? ViewStates.Gone : attr("visibility") == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            view.Enabled = attr("enabled") != "false";
            view.Focusable = attr("focusable") != "false";
            var text = view as Widget.TextView;
            if (text != null)
            {
                text.Text = device.Text(attr("text"));
                text.Hint = device.Text(attr("hint"));
            }
            if (view is Widget.CompoundButton)
                ((Widget.CompoundButton)view).Checked = attr("checked") == "true";
            if (view is Widget.ImageView && attr("src") != null)
                ((Widget.ImageView)view).Image = attr("src").Split('/')[1];
            foreach (var child in e.Elements())
                ((ViewGroup)view).AddView(Build(child));
            return view;
        }
    }

    public interface IMenu
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
    }

    public interface IContextMenu : IMenu
    {
        IContextMenu SetHeaderTitle(string title);
    }

    public interface IContextMenuContextMenuInfo
    {
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IContextMenuContextMenuInfo MenuInfo { get; }
        bool IsEnabled { get; }
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetTitle(Java.Lang.ICharSequence title);
    }

    /// <summary>An options or context menu; a context menu shows as a window over its activity.</summary>
    class Menu : IContextMenu
    {
        internal readonly List<Item> Items = new List<Item>();
        internal string Header;
        internal object Owner;
        internal IContextMenuContextMenuInfo Info;

        internal class Item : IMenuItem
        {
            internal string Title;
            internal bool Visible = true;
            public int ItemId { get; internal set; }
            public IContextMenuContextMenuInfo MenuInfo { get; internal set; }
            public bool IsEnabled { get; private set; } = true;

            public IMenuItem SetEnabled(bool enabled)
            {
                IsEnabled = enabled;
                return this;
            }

            public IMenuItem SetVisible(bool visible)
            {
                Visible = visible;
                return this;
            }

            public IMenuItem SetTitle(Java.Lang.ICharSequence title)
            {
                Title = title.ToString();
                return this;
            }

            public override string ToString()
            {
                return Title;
            }
        }

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new Item { ItemId = itemId, Title = title };
            Items.Add(item);
            return item;
        }

        public IMenuItem FindItem(int id)
        {
            return Items.FirstOrDefault(i => i.ItemId == id);
        }

        public IMenuItem GetItem(int index)
        {
            return Items[index];
        }

        public IContextMenu SetHeaderTitle(string title)
        {
            Header = title;
            return this;
        }
    }

    /// <summary>Fills a menu from the app's Resources/menu files.</summary>
    public class MenuInflater
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            var device = Instrumentation.Current;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            // Items inside a submenu are added to this menu too, and group and order are always 0,
            // unlike Android, which builds a submenu and keeps both.
            foreach (var e in XDocument.Load(device.File("menu", "Menu", menuRes)).Descendants("item"))
            {
                var item = (Menu.Item)menu.Add(0, device.Id("Id", ((string)e.Attribute(android + "id")).Split('/')[1]), 0, device.Text((string)e.Attribute(android + "title")));
                item.Visible = (string)e.Attribute(android + "visible") != "false";
                item.SetEnabled((string)e.Attribute(android + "enabled") != "false");
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Search = 3
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        internal string Name;
    }

    public class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            var device = Instrumentation.Current;
            // The file is loaded only so that a missing or broken one fails; the returned
            // animation holds just the resource name and never runs, unlike Android's, which is
            // built from the file.
            XDocument.Load(device.File("anim", "Animation", id));
            return new Animation { Name = device.Name("Animation", id) };
        }
    }
}
