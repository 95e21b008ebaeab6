// Stand-in for Android.Widget: text fields, buttons, switches, images, layouts, toasts and lists drawn through adapters with Android's recycling.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    /// <summary>
    /// Widgets keep text, checks, images and errors as fields that Describe reports, and list views
    /// draw rows through adapters. An adapter change or NotifyDataSetChanged posts one Layout.
    /// Layout keeps the views of positions still on the screen, moves the rest to scrap and asks
    /// the adapter for each shown position, reusing scrap first. ScrollTo runs that layout at once,
    /// between two scroll-state events.
    /// </summary>
    public class TextView : View
    {
        string text = "";
        internal string Error;

        /// <summary>Setting the text fires TextChanged-style watchers every time, as Android does.</summary>
        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                if (AfterTextChanged != null)
                    AfterTextChanged(this, new AfterTextChangedEventArgs(new Editable(text)));
            }
        }

        internal string Hint;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetError(string error, Drawable icon)
        {
            // The icon is dropped and only the message is kept, unlike Android, which shows the
            // given icon.
            Error = error;
        }

        /// <summary>A key of the soft keyboard's action button; unhandled actions do nothing more here.</summary>
        internal void OnEditorAction(ImeAction action)
        {
            if (EditorAction != null)
                EditorAction(this, new EditorActionEventArgs(true, action));
        }

        internal override string Describe()
        {
            return "\"" + Text.Replace("\n", "\\n") + "\"" + (Text == "" && Hint != null ? " hint \"" + Hint + "\"" : "") + (Error != null ? " error \"" + Error + "\"" : "");
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId)
            {
                Handled = handled;
                ActionId = actionId;
            }

            public bool Handled { get; set; }
            public ImeAction ActionId { get; private set; }
        }
    }

    public class EditText : TextView
    {
        public void SetSelection(int start, int stop)
        {
            // The selection is never stored, and only a negative start or a stop past the end
            // throws; Android keeps the selection.
            if (start < 0 || stop > Text.Length)
                throw new IndexOutOfRangeException("setSelection " + start + "..." + stop + " out of bounds for length " + Text.Length);
        }
    }

    public class Button : TextView
    {
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                if (CheckedChange != null)
                    CheckedChange(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        internal override void PerformClick()
        {
            if (!Enabled)
                return;
            Checked = !Checked;
            base.PerformClick();
        }

        internal override string Describe()
        {
            return base.Describe() + (Checked ? " on" : " off");
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; private set; }
        }
    }

    public class CheckBox : CompoundButton
    {
    }

    public class Switch : CompoundButton
    {
    }

    public class ImageView : View
    {
        internal string Image;

        public void SetImageResource(int resId)
        {
            Image = Instrumentation.Current.Name("Drawable", resId);
        }

        public void SetImageBitmap(Bitmap bm)
        {
            Image = bm == null ? null : "bitmap " + bm.Width + "x" + bm.Height;
        }

        internal override string Describe()
        {
            return "image " + (Image ?? "none");
        }
    }

    public class LinearLayout : ViewGroup
    {
    }

    public class FrameLayout : ViewGroup
    {
    }

    public class DatePicker : FrameLayout
    {
        /// <summary>
        /// Date is never moved to MinDate or later here, unlike Android's picker, which clamps its
        /// date to the minimum.
        /// </summary>
        internal DateTime Date;

        /// <summary>The earliest date that can be picked, in milliseconds since 1970 (UTC); 0 for none.</summary>
        public long MinDate { get; set; }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            // Duration and context are dropped, and SetGravity below does nothing; Show writes the
            // text once as a note instead of showing a timed overlay.
            return new Toast { text = text };
        }

        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset)
        {
        }

        public void Show()
        {
            Instrumentation.Current.Note("[toast] " + text);
        }
    }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal readonly List<AdapterView> Observers = new List<AdapterView>();

        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged()
        {
            foreach (var list in Observers)
                list.RequestLayout();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1
    }

    /// <summary>
    /// Shows a phone screen of rows (Screenful) from its adapter. Rows are its children; a row that
    /// leaves the screen is kept as scrap and handed to the adapter for a row coming in, and a redraw
    /// after NotifyDataSetChanged hands each shown position its own view back. A new adapter starts
    /// without scrap.
    /// </summary>
    public abstract class AdapterView : ViewGroup
    {
        /// <summary>
        /// Ten rows always fill the screen here, whatever their height, unlike Android, where the
        /// view's height decides. Layout keeps the last screen full, so with 25 rows, scrolling to
        /// 20 shows rows 15-24.
        /// </summary>
        internal const int Screenful = 10;
        readonly List<View> scrap = new List<View>();
        IListAdapter adapter;
        int first, drawnFirst;
        bool layoutPending;

        public IListAdapter Adapter
        {
            get { return adapter; }
            set
            {
                if (adapter is BaseAdapter)
                    ((BaseAdapter)adapter).Observers.Remove(this);
                adapter = value;
                if (adapter is BaseAdapter)
                    ((BaseAdapter)adapter).Observers.Add(this);
                Children.Clear();
                scrap.Clear();
                first = 0;
                RequestLayout();
            }
        }

        public int FirstVisiblePosition
        {
            get { return first; }
        }

        public int LastVisiblePosition
        {
            get { return first + Children.Count - 1; }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        internal void RequestLayout()
        {
            if (layoutPending)
                return;
            layoutPending = true;
            Instrumentation.Current.Post(Layout);
        }

        internal void Layout()
        {
            layoutPending = false;
            int count = adapter == null ? 0 : adapter.Count;
            first = Math.Max(0, Math.Min(first, count - Screenful));
            int end = Math.Min(first + Screenful, count);
            var shown = new Dictionary<int, View>();
            for (int i = 0; i < Children.Count; i++)
            {
                if (drawnFirst + i >= first && drawnFirst + i < end)
                    shown[drawnFirst + i] = Children[i];
                else
                    scrap.Add(Children[i]);
            }
            Children.Clear();
            for (int p = first; p < end; p++)
            {
                View convert;
                if (!shown.TryGetValue(p, out convert) && scrap.Count > 0)
                {
                    convert = scrap[0];
                    scrap.RemoveAt(0);
                }
                var row = adapter.GetView(p, convert, this);
                row.Parent = this;
                Children.Add(row);
            }
            drawnFirst = first;
        }

        internal string Row(int position, out View row)
        {
            row = null;
            int count = adapter == null ? 0 : adapter.Count;
            if (position < 0 || position >= count)
                return "the list has no row " + position + " (it has " + count + ")";
            if (position < first || position > LastVisiblePosition)
                return "row " + position + " is not on the screen (rows " + first + "-" + LastVisiblePosition + " are); scroll first";
            row = Children[position - first];
            return null;
        }

        internal void PerformItemClick(View row, int position)
        {
            row.Tap();
            if (ItemClick != null)
                ItemClick(this, new ItemClickEventArgs(position));
        }

        internal void PerformLongPress(View row, int position)
        {
            if (ItemLongClick != null)
            {
                var e = new ItemLongClickEventArgs(true, position);
                ItemLongClick(this, e);
                if (e.Handled)
                    return;
            }
            if (MenuOwner != null)
                Instrumentation.Current.ShowContextMenu(this, new AdapterContextMenuInfo(position));
        }

        /// <summary>A finger drags the list until the row is at the top (or the list's end is shown), then lets go.</summary>
        internal string ScrollTo(int position)
        {
            int count = adapter == null ? 0 : adapter.Count;
            if (position < 0 || position >= count)
                return "the list has no row " + position + " (it has " + count + ")";
            if (layoutPending)
                Layout();
            OnScrollStateChanged(ScrollState.TouchScroll);
            first = position;
            Layout();
            OnScrollStateChanged(ScrollState.Idle);
            return null;
        }

        internal virtual void OnScrollStateChanged(ScrollState state)
        {
        }

        internal override string Describe()
        {
            int count = adapter == null ? 0 : adapter.Count;
            return "list of " + count + (Children.Count > 0 ? ", rows " + first + "-" + LastVisiblePosition : "");
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; private set; }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(bool handled, int position) : base(position)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(int position)
            {
                Position = position;
            }

            public int Position { get; private set; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        internal override void OnScrollStateChanged(ScrollState state)
        {
            if (ScrollStateChanged != null)
                ScrollStateChanged(this, new ScrollStateChangedEventArgs(this, state));
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
            {
                View = view;
                ScrollState = scrollState;
            }

            public AbsListView View { get; private set; }
            public ScrollState ScrollState { get; private set; }
        }
    }

    public class ListView : AbsListView
    {
    }
}
