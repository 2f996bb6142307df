/*
 * Holds one usage option, which GetUsageOptions fills from JSON by matching property names; it is
 * marked Preserve with AllMembers set, and UpdatedAt may be null.
 */
using System;

namespace sollelor.mobile.mbd
{
	[Preserve(AllMembers = true)]
	public class UsageOptionDTO
	{
		public string Id { get; set; }

		public string Title { get; set; }

		public int DurationInDays { get; set; }

		public decimal Amount { get; set; }

		public byte[] Version { get; set; }

		public DateTimeOffset CreatedAt { get; set; }

		public DateTimeOffset? UpdatedAt { get; set; }

		public bool Deleted { get; set; }

	}
}
