// Stand-in for Android.App: activities on the device's stack, fragments, dialog fragments and the alert, progress and date dialogs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public Type ParentActivity { get; set; }
    }

    public class Activity : Context
    {
        internal View Content;
        internal readonly List<object> Windows = new List<object>();
        internal Menu OptionsMenu;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool IsResumed;
        internal string Label;
        FragmentManager fragmentManager;
        readonly Window window = new Window();

        public Intent Intent { get; set; }

        public Window Window
        {
            get { return window; }
        }

        public LayoutInflater LayoutInflater
        {
            get { return LayoutInflater.From(this); }
        }

        public MenuInflater MenuInflater
        {
            get { return new MenuInflater(); }
        }

        public FragmentManager FragmentManager
        {
            get { return fragmentManager ?? (fragmentManager = new FragmentManager(this)); }
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo) { }
        public virtual bool OnContextItemSelected(IMenuItem item) { return false; }

        public void SetContentView(int layoutResID)
        {
            Content = LayoutInflater.Inflate(layoutResID, null);
        }

        public View FindViewById(int id)
        {
            return Content == null ? null : Content.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        public void RegisterForContextMenu(View view)
        {
            view.MenuOwner = this;
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Instrumentation.Current.Start(intent, requestCode, this);
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish()
        {
            Instrumentation.Current.Finish(this);
        }

        public void FinishAffinity()
        {
            Instrumentation.Current.FinishAll();
        }

        /// <summary>
        /// OnCreate gets null here, so no saved state is restored; Android passes the saved Bundle
        /// when it recreates an activity.
        /// </summary>
        internal void Create() { OnCreate(null); }
        internal void Destroy() { OnDestroy(); }
        internal void DeliverResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }

        internal virtual void Resume()
        {
            IsResumed = true;
            OnResume();
        }

        internal virtual void Pause()
        {
            IsResumed = false;
            OnPause();
        }

        internal void CreateOptionsMenu()
        {
            var menu = new Menu();
            OptionsMenu = OnCreateOptionsMenu(menu) ? menu : null;
        }

        internal virtual string CurrentTitle
        {
            get { return Label; }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity { get; internal set; }
        public Bundle Arguments { get; set; }

        public FragmentManager FragmentManager
        {
            get { return Activity == null ? null : Activity.FragmentManager; }
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public void StartActivity(Intent intent)
        {
            // A detached fragment throws NullReferenceException here, where Android throws
            // IllegalStateException.
            Activity.StartActivity(intent);
        }
    }

    /// <summary>Shown through a transaction: its Dialog is made (OnCreateDialog) before OnCreateView fills it.</summary>
    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(Activity);
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            return transaction.Add(this, tag).Commit();
        }

        public void Dismiss()
        {
            // Only closes the dialog; Android's Dismiss also removes the fragment from its
            // manager.
            if (Dialog != null)
                Dialog.Dismiss();
        }

        internal void Attach(Activity activity)
        {
            Activity = activity;
            Dialog = OnCreateDialog(null);
            var view = OnCreateView(activity.LayoutInflater, null, null);
            if (view != null)
                Dialog.SetContentView(view);
            Dialog.Show();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity host;

        internal FragmentManager(Activity host)
        {
            this.host = host;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(host);
        }
    }

    /// <summary>Committed transactions run on the UI thread after the current callback, as on Android.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly Activity host;
        readonly List<Fragment> added = new List<Fragment>();

        internal FragmentTransaction(Activity host)
        {
            this.host = host;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            added.Add(fragment);
            return this;
        }

        public int Commit()
        {
            Instrumentation.Current.Post(() =>
            {
                foreach (var fragment in added)
                    if (fragment is DialogFragment)
                        ((DialogFragment)fragment).Attach(host);
            });
            // Always 0, where Android returns a negative number for a transaction not added to the
            // back stack.
            return 0;
        }
    }

    /// <summary>A window over its activity; the device draws it on top and sends it the user's input.</summary>
    public class Dialog : Java.Lang.Object
    {
        internal readonly Activity Owner;
        internal string Title;
        internal View Content;
        internal bool Cancelable = true;
        readonly Window window = new Window();

        public Dialog(Context context)
        {
            Owner = context as Activity ?? Instrumentation.Current.Top;
        }

        public Window Window
        {
            get { return window; }
        }

        public void SetTitle(string title)
        {
            Title = title;
        }

        public void SetContentView(View view)
        {
            Content = view;
        }

        public void Show()
        {
            if (!Owner.Windows.Contains(this))
                Owner.Windows.Add(this);
        }

        public void Dismiss()
        {
            Owner.Windows.Remove(this);
        }
    }

    public class AlertDialog : Dialog
    {
        internal string Message;
        internal readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> Buttons = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        internal AlertDialog(Context context) : base(context)
        {
        }

        internal void AddButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            Buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
        }

        /// <summary>The button's listener runs, then the dialog closes.</summary>
        internal void Press(int index)
        {
            if (Buttons[index].Value != null)
                Buttons[index].Value(this, new DialogClickEventArgs());
            Dismiss();
        }

        public class Builder
        {
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.AddButton(text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                // Buttons are appended in call order, so calling a setter twice adds another
                // button; Android keeps one positive and one negative button, a later call
                // replacing the earlier.
                dialog.AddButton(text, handler);
                return this;
            }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        ProgressDialog(Context context) : base(context)
        {
        }

        /// <summary>Like Android's, this one can't be cancelled with Back.</summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            // The indeterminate argument is ignored here, while Android sets the dialog's
            // indeterminate mode from it.
            var dialog = new ProgressDialog(context) { Title = title, Message = message, Cancelable = false };
            dialog.Show();
            return dialog;
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly IOnDateSetListener listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            this.listener = listener;
            DatePicker = new DatePicker { Date = new DateTime(year, month + 1, dayOfMonth) };
        }

        public DatePicker DatePicker { get; private set; }

        internal DateTime MinDate
        {
            get { return DatePicker.MinDate == 0 ? DateTime.MinValue : DateTimeOffset.FromUnixTimeMilliseconds(DatePicker.MinDate).LocalDateTime.Date; }
        }

        /// <summary>The user sets the date and taps OK: the listener gets a 0-based month, then the dialog closes.</summary>
        internal string Pick(DateTime date)
        {
            if (date < MinDate)
                return "the date picker does not go before " + MinDate.ToString("yyyy-MM-dd");
            DatePicker.Date = date;
            if (listener != null)
                listener.OnDateSet(DatePicker, date.Year, date.Month - 1, date.Day);
            Dismiss();
            return null;
        }

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }
}
