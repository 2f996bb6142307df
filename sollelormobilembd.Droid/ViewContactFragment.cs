/*
 * Shows the account held in the static Account property as a contact page with name, address,
 * website, image and lists of phone numbers and emails. Account must be set before the view is
 * created, as SearchResultAdapter does before it commits the transaction. The comma-separated
 * Phone and Email strings are split, trimmed and passed to ContactPhoneAdapter and
 * ContactEmailAdapter. Taps on the website or the address open them in other apps.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Net;
using System.Collections.Generic;
using sollelor.mobile.mbd.Droid.Helpers;
using Square.Picasso;
using System.Linq;

namespace sollelor.mobile.mbd.Droid
{
	public class ViewContactFragment : Fragment
	{
		View rootView;
		ListView lstContactPhoneNumbers;
		ListView lstContactEmails;

		public static AccountDTO Account { get; set; }


		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public static Fragment NewInstance (int position)
		{
			var fragment = new ViewContactFragment();
			var args = new Bundle();
			fragment.Arguments = args;
			return fragment;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			rootView = inflater.Inflate(Resource.Layout.view_contact, container, false);
			Activity.Title = "Directory Search";

			lstContactPhoneNumbers = rootView.FindViewById<ListView>(Resource.Id.listContactNumbers);
			lstContactEmails = rootView.FindViewById<ListView>(Resource.Id.listContactEmails);
			var txtContactName = rootView.FindViewById<TextView>(Resource.Id.textContactName);
			var txtContactAddress = rootView.FindViewById<TextView>(Resource.Id.textContactAddress);
			var txtContactWebsite = rootView.FindViewById<TextView>(Resource.Id.textContactWebsite);
			var imgContactImage = rootView.FindViewById<ImageView>(Resource.Id.imageContact);

			txtContactName.Text = Account.DisplayName;
			txtContactAddress.Text = Account.Address + ", " + Account.City;
			txtContactWebsite.Text = Account.Website;
			// A null or empty field gives a null array and so an empty list. For example, Phone
			// "11, 22" splits into "11" and " 22", which the loop below trims to "11" and "22".
			string[] phoneNumbers = (string.IsNullOrEmpty(Account.Phone)) ? null : Account.Phone.Split(',');
			string[] emails = (String.IsNullOrEmpty(Account.Email)) ? null : Account.Email.Split(',');

			var numberList = new List<string>();
			var emailList = new List<string>();

			if (phoneNumbers != null)
			{
				foreach (string number in phoneNumbers)
				{
					// Entries empty or whitespace-only after splitting, such as from "a,,b" or
					// "a, ", are dropped.
					if (!string.IsNullOrWhiteSpace(number))
					{
						numberList.Add(number.Trim());
					}
				}
			}

			if (emails != null)
			{
				foreach (string email in emails)
				{
					if (!string.IsNullOrWhiteSpace(email))
					{
						emailList.Add(email.Trim());
					}
				}
			}

			lstContactEmails.Adapter = new ContactEmailAdapter(Activity, emailList);
			lstContactPhoneNumbers.Adapter = new ContactPhoneAdapter(Activity, numberList);

			Picasso.With (Activity).Load(Account.ImageUrl).Into (imgContactImage);
			txtContactWebsite.Click += delegate(object sender, EventArgs e) {
				if(!string.IsNullOrEmpty(txtContactWebsite.Text)){
					Android.Net.Uri uri = Android.Net.Uri.Parse (txtContactWebsite.Text.Contains("://") ? txtContactWebsite.Text : "http://" + txtContactWebsite.Text);
					Intent intent = new Intent (Intent.ActionView, uri);
					StartActivity (intent);
				}
			};

			txtContactAddress.Click += delegate(object sender, EventArgs e) {
				// This geo URI has position 0,0 and the "Address, City" text as its query, which
				// asks a maps app to search for that address.
				Android.Net.Uri uri = Android.Net.Uri.Parse ("geo:0,0?q=" + txtContactAddress.Text);
				Intent intent = new Intent (Intent.ActionView, uri);
				StartActivity (intent);
			};

			return rootView;
		}
	}
}
