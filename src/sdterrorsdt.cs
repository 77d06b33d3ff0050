/*
 * Code and message of one error; the default code 0 reads as no error.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	public class SdtErrorSDT : GxUserType
	{
		public SdtErrorSDT( IGxContext context )
		{
		}

		public short gxTpr_Code { get; set; }
		public string gxTpr_Message { get; set; } = "";
	}

}
