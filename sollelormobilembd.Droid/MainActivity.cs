/*
 * Hosts the signed-in screens as a navigation drawer over one content frame in which fragments are
 * swapped. It also holds static state that the other screens share: User, set by Login and
 * Register; searchString, passed from SearchFragment to SearchResultFragment; and instance, handed
 * to the search result adapter. OnCreate must find the views and set instance before the drawer or
 * fragments use them.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Support.Design.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.App;
using Android.Widget;
using Android.Views;

namespace sollelor.mobile.mbd.Droid
{
	[Activity(Label = "The Mobile Directory", Icon="@drawable/launcher", ScreenOrientation = ScreenOrientation.Portrait)]
	public class MainActivity : Activity
	{
		DrawerLayout drawerLayout;
		NavigationView navigationView;
        Android.Support.V7.Widget.Toolbar toolbar;
        public static string searchString;
        public MBDWebClient _client;

        public static UserDTO User { get; set; }
        protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.Main);
            _client = new MBDWebClient();
            
            drawerLayout = FindViewById<DrawerLayout> (Resource.Id.drawer_layout);
			toolbar = FindViewById<Android.Support.V7.Widget.Toolbar> (Resource.Id.toolbar);
			navigationView = FindViewById<NavigationView> (Resource.Id.navigation_view);
			
            // Set before any search can run, because SearchResultFragment passes this static
            // reference to its adapter.
            instance = this;
            navigationView.NavigationItemSelected += NavigationView_NavigationItemSelected;
            // The toggle connects the toolbar's drawer icon to drawerLayout. SyncState, called
            // after the toggle is registered, sets the icon to match whether the drawer is open or
            // closed.
            ActionBarDrawerToggle toggle = new ActionBarDrawerToggle(this, drawerLayout, toolbar, Resource.String.open_drawer, Resource.String.close_drawer);
			
			drawerLayout.SetDrawerListener (toggle);
			toggle.SyncState ();

			// For development, always start at the first item
			global::Android.App.Fragment firstItem = SearchFragment.NewInstance (1);
			
			var transaction = FragmentManager.BeginTransaction ();
			transaction.Replace (Resource.Id.content_frame, firstItem);
			// This first transaction is not added to the back stack, so Back from the first search
			// screen leaves the activity.
			transaction.Commit ();
		}

		void NavigationView_NavigationItemSelected (object sender, NavigationView.NavigationItemSelectedEventArgs e)
		{
			int menuId = e.MenuItem.ItemId;
            switch(menuId)
            {
                case Resource.Id.nav_search:
                    global::Android.App.Fragment search = SearchFragment.NewInstance(1);
                    var transaction1 = FragmentManager.BeginTransaction();
                    // Drawer choices are added to the back stack, so Back returns to the previous
                    // fragment before it leaves the activity.
                    transaction1.AddToBackStack("SearchFragment");
                    transaction1.Replace(Resource.Id.content_frame, search);
                    transaction1.Commit();
                    break;
                case Resource.Id.nav_account:
                    global::Android.App.Fragment account = MyAccountFragment.NewInstance(1);
                    var transaction2 = FragmentManager.BeginTransaction();
                    transaction2.AddToBackStack("MyAccountFragment");
                    transaction2.Replace(Resource.Id.content_frame, account);
                    transaction2.Commit();
                    break;
                    case Resource.Id.nav_about:
                    Android.Net.Uri uri = Android.Net.Uri.Parse ("http://www.about.example");
                    // ActionView passes the address to whichever app handles web links, and this
                    // activity stays where it is.
                    Intent intent = new Intent (Intent.ActionView, uri);
                    StartActivity (intent);
                    break;
                case Resource.Id.nav_exit:
                    // FinishAffinity finishes this activity and the ones below it in the task that
                    // share its affinity, such as Login if it is still there.
                    this.FinishAffinity();
                    break;
              

            }

			// Runs after every selection, including item ids not matched above.
			drawerLayout.CloseDrawers ();
		}

		/// <summary>
		/// Overwritten with the running activity in OnCreate.
		/// </summary>
		public static MainActivity instance = new MainActivity ();
	}
}
