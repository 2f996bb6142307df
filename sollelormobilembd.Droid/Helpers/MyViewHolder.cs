/*
 * Looks up a search result row's views once per holder, so SearchResultAdapter can bind them
 * without calling FindViewById again.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace sollelor.mobile.mbd.Droid.Helpers
{
	/// <summary>
	/// Caches the child views of search_result_item. txtScore is never assigned here.
	/// </summary>
	public class MyViewHolder : RecyclerView.ViewHolder
	{
		public TextView textViewName;
		public TextView textViewAddress;
		public TextView txtScore;
		public ImageView imageViewIcon;
		public LinearLayout sortLayout;

		public MyViewHolder(View itemView) : base(itemView)
		{
			textViewName = (TextView)itemView.FindViewById(Resource.Id.txtFullName);
			textViewAddress = (TextView)itemView.FindViewById(Resource.Id.txtAddress);
			imageViewIcon = (ImageView)itemView.FindViewById(Resource.Id.imageSearchResult);
			// sortLayout is the view whose background marks highlighted rows.
			sortLayout = (LinearLayout)itemView.FindViewById (Resource.Id.sortLayout);
		}
	}
}
