/*
 * Shows accounts matching the search text in a RecyclerView and lets the user search again from
 * the same screen. OnCreateView sets up the list, then immediately runs GetSearchResults with the
 * query that SearchFragment left in MainActivity.searchString. The button first overwrites that
 * field with its own text box and then runs the search again. GetSearchResults fetches the
 * accounts and gives the list a new SearchResultAdapter built with MainActivity.instance.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Content;
using Android.Support.Design.Widget;

namespace sollelor.mobile.mbd.Droid
{
    public class SearchResultFragment : Fragment
    {
        View rootView;
        EditText txtSearch;
        ImageButton btnSearch;
        /// <summary>
        /// Static, so the adapter set after the await goes to the list from the most recently
        /// created view.
        /// </summary>
        public static RecyclerView mRecyclerView;
        public static RecyclerView.LayoutManager mLayoutManager;
        Helpers.SearchResultAdapter mAdapter;
        public SearchResultFragment()
        {
        }

        public static global::Android.App.Fragment NewInstance(int position)
        {
            SearchResultFragment fragment = new SearchResultFragment();

            var args = new Bundle();
            fragment.Arguments = args;

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.SearchResult, container, false);
            mRecyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.myRecycler);
            txtSearch = rootView.FindViewById<EditText>(Resource.Id.txtSearchResult);
            btnSearch = rootView.FindViewById<ImageButton>(Resource.Id.btnSearchResult);
            mLayoutManager  = new LinearLayoutManager(Activity);
            // Set before any results arrive, because a RecyclerView needs a layout manager to lay
            // out rows.
            mRecyclerView.SetLayoutManager(mLayoutManager);
            Activity.Title = "Directory Search";
            btnSearch.Click += (e, s) =>
            {
                // Not trimmed here; GetSearchResults trims the shared field before it sends the
                // request.
                MainActivity.searchString = txtSearch.Text;
                GetSearchResults();
            };
            // The first search runs as soon as the view is created, using the query from
            // SearchFragment.
            GetSearchResults();
            return rootView;
        }

        /// <summary>
        /// async void: a failed request is not reported to callers, so it is caught here, the
        /// progress dialog is closed and the user is told.
        /// </summary>
        public async void GetSearchResults()
        {
            // A new client is created for each search, and the progress dialog stays up until the
            // request completes or fails.
            MBDWebClient client = new MBDWebClient();
            ProgressDialog progressDialog = ProgressDialog.Show(Activity, "Directory Search", "Searching...");
            List<AccountDTO> response;
            try
            {
                // Example: a stored query of "  smith " is sent as "smith".
                response = await client.GetAccounts(MainActivity.searchString.Trim());
            }
            catch (HttpRequestException ex)
            {
                progressDialog.Dismiss();
                AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
                alert.SetTitle("Directory Search");
                alert.SetMessage(ex.Message);
                alert.SetPositiveButton("Ok", (senderAlert, args) => { return; });
                alert.Create().Show();
                return;
            }
            progressDialog.Dismiss();
            // Each completed search replaces the adapter instead of updating the previous one.
            mAdapter = new Helpers.SearchResultAdapter(response, MainActivity.instance);
            mRecyclerView.SetAdapter(mAdapter);
        }

 
    }
}
