/*
 * User holder with a guid that is empty until set and a flag that is false until set.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	public class SdtUserSDT : GxUserType
	{
		public SdtUserSDT( IGxContext context )
		{
		}

		public string gxTpr_Guid { get; set; } = "";
		public bool gxTpr_Isautoregistereduser { get; set; }
	}

}
