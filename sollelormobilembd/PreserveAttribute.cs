using System;

namespace sollelor.mobile.mbd
{
    /// <summary>
    /// Preserve attribute to allow supporess inclusion in stripping
    /// </summary>
	[AttributeUsage (AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute {
		/// <summary>
		/// When true, stripping keeps every member of the marked type.
		/// </summary>
		public bool AllMembers;
		public bool Conditional;
	}
}
