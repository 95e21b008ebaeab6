/*
 * A dialog fragment titled "Error" that inflates its layout, shows the string passed in its
 * arguments under "ErrorMsg", and closes itself when the OK button is clicked.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace ObnoRo.Android.Screens.Helper
{
    public class ErrorMessageCustomDialogView : DialogFragment
    {
        public static AppContext appCont;
        View view;
        string errorMsg;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            Dialog.SetTitle("Error");

            // Arguments must be set before the fragment is shown, because without them Arguments
            // is null and this call throws.
            errorMsg = Arguments.GetString("ErrorMsg");
            

            

            view = inflater.Inflate(Resource.Layout.ErrorMessageCustomDialogView, container, false);
            TextView errTextView = view.FindViewById<TextView>(Resource.Id.errTextView);

            Button btnOk = view.FindViewById<Button>(Resource.Id.btnOk);
            // Dismiss closes the dialog and needs no state of its own, since the text is set once
            // before the view is returned.
            btnOk.Click += (sender, e) =>
            {

                this.Dismiss();

            };
            errTextView.Text = errorMsg;
            return view;
        }

    }

}
