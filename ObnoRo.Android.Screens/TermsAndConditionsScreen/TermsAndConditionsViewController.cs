using Android.OS;
using Android.Views;
using Fragment = Android.Support.V4.App.Fragment;

namespace ObnoRo.Android.Screens.TermsAndConditionsScreen
{
    /// <summary>
    /// Shows the terms and conditions, which the layout takes from the string terms_text.
    /// </summary>
    public class TermsAndConditionsViewController : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_terms, container, false);
        }
    }
}
