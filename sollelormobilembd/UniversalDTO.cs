/*
 * Two plain property bags, each marked Preserve with AllMembers set: VarianceDTO holds a name and
 * five decimal amounts, and UniversalDTO holds an integer ID, a code and a name.
 */
namespace sollelor.mobile.mbd
{
	[Preserve(AllMembers = true)]
	public class VarianceDTO
	{
		public string Name { get; set; }
		public decimal Actual { get; set; }
		public decimal Icecash { get; set; }
		public decimal IcecashFees { get; set; }
		public decimal Deposits { get; set; }
		public decimal Drawings { get; set; }
	}

	[Preserve(AllMembers = true)]
	public class UniversalDTO
	{
		public int ID { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
	}

}
