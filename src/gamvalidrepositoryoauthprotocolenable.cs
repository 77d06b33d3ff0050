/*
 * Fails with code 5 when the cached repository has OAuth disabled, putting the protocol number
 * into the message. Otherwise the returned error list is empty.
 */
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Programs.genexussecuritycommon;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Error 5, naming the protocol, unless the repository enables OAuth.
	/// </summary>
	public class gamvalidrepositoryoauthprotocolenable : GXProcedure
	{
		public gamvalidrepositoryoauthprotocolenable( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( SdtCacheRepository aP0_CacheRepository ,
							 short aP1_Protocol ,
							 out GXBaseCollection<SdtErrorSDT> aP2_Errors )
		{
			this.AV8CacheRepository = aP0_CacheRepository;
			this.AV9Protocol = aP1_Protocol;
			initialize();
			executePrivate();
			aP2_Errors=this.AV10Errors;
		}

		void executePrivate( )
		{
			// Only the repository flag decides the outcome; the protocol value itself is never
			// checked and serves only the message.
			if ( ! AV8CacheRepository.gxTpr_Enableoauth )
			{
				AV11Error = new SdtErrorSDT(context);
				AV11Error.gxTpr_Code = 5;
				// Str pads the number to width 4, and Trim strips that padding before it replaces
				// %1. For example, protocol 2 gives: The 2 protocol is not enabled in the
				// repository.
				AV11Error.gxTpr_Message = StringUtil.Format( gxdomaingamerrormessages.getDescription(context,AV11Error.gxTpr_Code), StringUtil.Trim( StringUtil.Str( AV9Protocol, 4, 0)), "", "", "", "", "", "", "", "");
				AV10Errors.Add(AV11Error, 0);
			}
			cleanup();
		}

		public override void cleanup( )
		{
			ExitApp();
		}

		public override void initialize( )
		{
			AV10Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			context.Gx_err = 0;
		}

		private short AV9Protocol ;
		private GXBaseCollection<SdtErrorSDT> AV10Errors ;
		private SdtCacheRepository AV8CacheRepository ;
		private SdtErrorSDT AV11Error ;
	}

}
