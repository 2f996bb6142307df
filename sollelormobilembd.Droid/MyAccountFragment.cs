/*
 * Drawer page for the account entry. It inflates its layout and sets the activity title, and it
 * loads no data.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Widget;
using Android.Views;

namespace sollelor.mobile.mbd.Droid
{
    public class MyAccountFragment : Fragment
    {
        View rootView;
        ListView lstActivity;
        ProgressDialog progressDialog;
        public MyAccountFragment()
        {
        }

        public static global::Android.App.Fragment NewInstance(int position)
        {
            MyAccountFragment fragment = new MyAccountFragment();

            var args = new Bundle();
            fragment.Arguments = args;

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            rootView = inflater.Inflate(Resource.Layout.MyAccountActivity, container, false);
            // Each fragment in content_frame sets the shared activity title when its view is
            // created, so the title follows the visible fragment.
            Activity.Title = "Pending Approvals";
            
            return rootView;
        }


    }
}
