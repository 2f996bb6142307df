/*
 * Two list adapters show a contact's phone numbers and email addresses, one string per row, and
 * turn taps on a row's buttons into intents started from the given activity. Each adapter reads
 * its rows from items, which starts as the same list object as originalItems, so changes to that
 * list show on the next redraw. Rows are inflated once and then reused. The button handlers read
 * the number or address from the row's TextView when it is tapped, and GetView rewrites that text
 * on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Net;

namespace sollelor.mobile.mbd.Droid.Helpers
{
	public class ContactPhoneAdapter : BaseAdapter<string>
	{
		private Activity context;
		public List<string> items { get; set; }
		public List<string> originalItems { get; set; }

		public ContactPhoneAdapter(Activity context, List<string> items)
		{
			this.context = context;
			this.items = items;
			this.originalItems = items;
		}

		public override string this[int position]
		{
			get { return items[position]; }
		}

		public override int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// Ids are row positions, so an id follows the position and not a particular string.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// Gives the same result as the indexer; a position outside 0..Count-1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public string GetContact(int position)
		{
			return items.ElementAt(position);
		}

		/// <summary>
		/// Rows are reused through convertView, so Click handlers are added only when a row is made,
		/// and act on the number that the row shows when it is tapped.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
			{
				view = context.LayoutInflater.Inflate(Resource.Layout.listview_contact_item, null);
				var txtNumber = view.FindViewById<TextView>(Resource.Id.txtContactListNumber);
				var call = view.FindViewById<ImageButton>(Resource.Id.btnCall);
				var sms = view.FindViewById<ImageButton>(Resource.Id.btnSms);

				call.Click += delegate(object sender, System.EventArgs e)
				{
					// ActionDial opens the dialer with the number filled in, and the user still
					// has to place the call.
					Android.Net.Uri number = Android.Net.Uri.Parse("tel:" + txtNumber.Text);
					Intent callIntent = new Intent(Intent.ActionDial, number);
					context.StartActivity(callIntent);
				};

				sms.Click += delegate(object sender, System.EventArgs e)
				{
					// An smsto: URI with ActionSendto opens a messaging app addressed to this
					// number, with an empty body.
					Android.Net.Uri phoneNum = Android.Net.Uri.Parse("smsto:" + txtNumber.Text);
					Intent intent = new Intent(Intent.ActionSendto, phoneNum);
					intent.PutExtra("sms_body", "");
					context.StartActivity(intent);
				};
			}

			// Runs for new and reused rows alike, so the TextView shows items[position] and the
			// button handlers act on that value.
			var phoneNumber = items[position];
			view.FindViewById<TextView>(Resource.Id.txtContactListNumber).Text = phoneNumber;

			return view;
		}
	}

	public class ContactEmailAdapter : BaseAdapter<string>
	{
		private Activity context;
		public List<string> items { get; set; }
		public List<string> originalItems { get; set; }

		public ContactEmailAdapter(Activity context, List<string> items)
		{
			this.context = context;
			this.items = items;
			this.originalItems = items;
		}

		public override string this[int position]
		{
			get { return items[position]; }
		}

		public override int Count
		{
			get { return items.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public string GetContact(int position)
		{
			return items.ElementAt(position);
		}

		/// <summary>
		/// As in ContactPhoneAdapter, the handler is added only when a row is made, and acts on the
		/// address that the row shows when it is tapped.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			if (view == null)
			{
				view = context.LayoutInflater.Inflate(Resource.Layout.listview_contact_email_item, null);
				var txtEmail = view.FindViewById<TextView>(Resource.Id.txtContactListEmail);
				var mail = view.FindViewById<ImageButton>(Resource.Id.btnEmail);

				mail.Click += delegate(object sender, System.EventArgs e)
				{				
					Intent emailIntent = new Intent(Intent.ActionSend);
					// ExtraEmail takes an array of recipients, which here holds only this row's
					// address, and the message/rfc822 type marks the intent as an email.
					emailIntent.PutExtra(Intent.ExtraEmail, new[] { txtEmail.Text });
					emailIntent.SetType("message/rfc822");
					context.StartActivity(emailIntent);
				};
			}

			var email = items[position];
			view.FindViewById<TextView>(Resource.Id.txtContactListEmail).Text = email;

			return view;
		}
	}
}
