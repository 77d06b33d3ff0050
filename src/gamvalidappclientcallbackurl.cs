/*
 * Compares a redirect URL with the application's stored callback URL. It returns an error list
 * that is empty on a match, or that holds one code 8 error with its message from the table.
 */
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Programs.genexussecuritycommon;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Error 8 unless the redirect URL is the application's callback URL.
	/// </summary>
	public class gamvalidappclientcallbackurl : GXProcedure
	{
		public gamvalidappclientcallbackurl( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 SdtApplicationSDT aP1_Application ,
							 string aP2_RedirectURL ,
							 out GXBaseCollection<SdtErrorSDT> aP3_Errors )
		{
			this.AV8CacheRepository = aP0_CacheRepository;
			this.AV9Application = aP1_Application;
			this.AV10RedirectURL = aP2_RedirectURL;
			initialize();
			executePrivate();
			aP3_Errors=this.AV11Errors;
		}

		void executePrivate( )
		{
			// A nonzero StrCmp result, meaning the two strings differ, is the only failure case.
			if ( StringUtil.StrCmp(AV10RedirectURL, AV9Application.gxTpr_Clientcallbackurl) != 0 )
			{
				AV12Error = new SdtErrorSDT(context);
				AV12Error.gxTpr_Code = 8;
				AV12Error.gxTpr_Message = gxdomaingamerrormessages.getDescription(context,AV12Error.gxTpr_Code);
				AV11Errors.Add(AV12Error, 0);
			}
			cleanup();
		}

		public override void cleanup( )
		{
			ExitApp();
		}

		public override void initialize( )
		{
			// The list is created empty on each run, so a matching URL returns an empty list
			// rather than null.
			AV11Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			context.Gx_err = 0;
		}

		private string AV10RedirectURL ;
		private GXBaseCollection<SdtErrorSDT> AV11Errors ;
		private SdtCacheRepository AV8CacheRepository ;
		private SdtApplicationSDT AV9Application ;
		private SdtErrorSDT AV12Error ;
	}

}
