/*
 * Plain holder for session parameters. Its string properties start empty instead of null, and the
 * rest start at their type defaults.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	public class SdtAPISessionParSDT : GxUserType
	{
		public SdtAPISessionParSDT( IGxContext context )
		{
		}

		public string gxTpr_Mode { get; set; } = "";
		public short gxTpr_Type { get; set; }
		public long gxTpr_Applicationid { get; set; }
		public string gxTpr_Refreshtoken { get; set; } = "";
	}

}
