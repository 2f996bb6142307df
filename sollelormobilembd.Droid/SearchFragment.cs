/*
 * Search form shown first in MainActivity's content frame. The button stores the trimmed query in
 * the static MainActivity.searchString and swaps in SearchResultFragment. That fragment reads the
 * field when it builds its view, so the field must be set before the transaction commits.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Widget;
using Android.Views;
using sollelor.mobile.mbd.Droid.Helpers;
using Android.Support.V7.Widget;

namespace sollelor.mobile.mbd.Droid
{
    public class SearchFragment : Fragment
    {
        View rootView;
        EditText txtSearch;
        ProgressDialog progressDialog;
        public SearchFragment()
        {
        }

        public static global::Android.App.Fragment NewInstance(int position)
        {
            SearchFragment fragment = new SearchFragment();

            var args = new Bundle();
            fragment.Arguments = args;

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.Search, container, false);
            Activity.Title = "Directory Search";
            txtSearch = rootView.FindViewById<EditText>(Resource.Id.txtSearch);
            var btnSearch = rootView.FindViewById<Button>(Resource.Id.btnSearch);
            btnSearch.Click += (e, s) =>
            {
                // Example: typing "  smith " stores "smith".
                MainActivity.searchString = txtSearch.Text.Trim();
                global::Android.App.Fragment results = SearchResultFragment.NewInstance(1);
                // This is the hosting activity's FragmentManager, so the replace swaps this
                // fragment out of content_frame. Adding it to the back stack lets Back return to
                // this form.
                var transaction = FragmentManager.BeginTransaction();
                transaction.AddToBackStack("SearchResultFragment");
                transaction.Replace(Resource.Id.content_frame, results);
                transaction.Commit();
            };
          
            return rootView;
        }


       

    }
}
