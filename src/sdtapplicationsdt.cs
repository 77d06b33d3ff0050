/*
 * Plain holder for an application's client credentials, callback URL and flags; its strings start
 * empty.
 */
using GeneXus.Application;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	public class SdtApplicationSDT : GxUserType
	{
		public SdtApplicationSDT( IGxContext context )
		{
		}

		public long gxTpr_Id { get; set; }
		public string gxTpr_Clientid { get; set; } = "";
		public string gxTpr_Clientsecret { get; set; } = "";
		public string gxTpr_Clientencryptionkey { get; set; } = "";
		/// <summary>
		/// gamvalidappclientcallbackurl compares redirect URLs against this value.
		/// </summary>
		public string gxTpr_Clientcallbackurl { get; set; } = "";
		public bool gxTpr_Ssorestenable { get; set; }
		public bool gxTpr_Clientaccessuniquebyuser { get; set; }
	}

}
