/*
 * Plain data holder for one account's name, address, city, website, phone, e-mail, image URL, user
 * type and sort position.
 */
namespace sollelor.mobile.mbd
{
	/// <summary>
	/// Preserve with AllMembers keeps every property through Xamarin linking.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class AccountDTO
	{
		public string DisplayName { get; set; }

		public string Address { get; set; }

		public string City { get; set; }

		public string Website { get; set; }

		public string Phone { get; set; }

		public string Email { get; set; }

		public string ImageUrl { get; set; }

		public string UserType { get; set; }

		public int SortOrder { get; set; }
	}
}
