/*
 * Plain data holder for a user's ID, name, password and Payload text.
 */
namespace sollelor.mobile.mbd
{
	[Preserve(AllMembers = true)]
	public class UserDTO
	{
		public int ID { get; set; }

		public string Username { get; set; }

		public string Password { get; set; }

		public string Payload { get; set; }
	}
}
