using Android.OS;
using Android.Views;
using Fragment = Android.Support.V4.App.Fragment;

namespace ObnoRo.Android.Screens.HelpScreen
{
    /// <summary>
    /// Shows the help text, which the layout takes from the string help_text.
    /// </summary>
    public class HelpViewController : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_help, container, false);
        }
    }
}
