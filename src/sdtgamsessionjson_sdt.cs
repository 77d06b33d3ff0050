/*
 * Wraps a single string property that starts empty rather than null.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	public class SdtGAMSessionJSON_SDT : GxUserType
	{
		public SdtGAMSessionJSON_SDT( IGxContext context )
		{
		}

		public string gxTpr_Tokenssorest { get; set; } = "";
	}

}
