/*
 * Binds search results to recycled rows that show the name, "Address, City", an image and an
 * optional highlight. A tap finds the row's position through SearchResultFragment.mRecyclerView
 * and stores that account in the static ViewContactFragment.Account. It then swaps in the contact
 * page, which reads that account when its view is built.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Square.Picasso;
using Android.Support.V7.Widget;
using Android.Views;
using sollelor.mobile.mbd.Droid;
using Android.App;
using Android.Widget;

namespace sollelor.mobile.mbd.Droid.Helpers
{
	/// <summary>
	/// RecyclerView adapter over search results. Clicking a row replaces the content_frame
	/// content with a contact page for that account.
	/// </summary>
	public class SearchResultAdapter : RecyclerView.Adapter
	{
		/// <summary>
		/// peopleDataSet drives the item count and every bind, and originalPeopleDataSet starts as
		/// the same list object.
		/// </summary>
		public List<AccountDTO> peopleDataSet;
		public List<AccountDTO> originalPeopleDataSet;
		public MainActivity context;
		public int start;
		public int end = 5;

		public SearchResultAdapter (List<AccountDTO> people, MainActivity context)
		{
			this.peopleDataSet = people;
			this.originalPeopleDataSet = people;
			this.context = context;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType)
		{			
			View itemView = LayoutInflater.From (parent.Context).Inflate (Resource.Layout.search_result_item, parent, false);			
			itemView.Click += delegate(object sender, EventArgs e) { 
				//Clicking on item starts the contact page
				int itemPosition = SearchResultFragment.mRecyclerView.GetChildPosition ((View)sender);					
				Fragment fragment = ViewContactFragment.NewInstance (1);	
				// Account must be set before Commit, because the new fragment reads it in
				// OnCreateView.
				ViewContactFragment.Account = peopleDataSet[itemPosition];
				FragmentTransaction fragmentTransaction = context.FragmentManager.BeginTransaction();
				fragmentTransaction.Replace(Resource.Id.content_frame, fragment);
				fragmentTransaction.Commit();	
			};
			return new MyViewHolder (itemView);
		}

		public override void OnBindViewHolder (RecyclerView.ViewHolder holder, int position)
		{
			var myHolder = holder as MyViewHolder;
			var currentAccount = peopleDataSet [position];

			TextView name = myHolder.textViewName;
			TextView address = myHolder.textViewAddress;
			ImageView imageView = myHolder.imageViewIcon;

			name.Text = currentAccount.DisplayName;
			address.Text = currentAccount.Address + ", " + currentAccount.City;

			//highlight top-sorted premium accounts
			if (currentAccount.SortOrder == 1 && currentAccount.UserType.Contains("Premium"))
			{
				myHolder.sortLayout.SetBackgroundResource(Resource.Color.telsaria_green);
			}
			else
			{
				// A recycled holder may still carry the highlight of the row it showed before.
				myHolder.sortLayout.SetBackgroundResource(0);
			}

			// Scales and crops the image to 64 by 64 pixels before it is shown.
			Picasso.With (context).Load (currentAccount.ImageUrl).Resize (64, 64).CenterCrop ().Into (imageView);
		}

		public override int ItemCount {
			get {
				return peopleDataSet.Count;
			}
		}
	}
}
