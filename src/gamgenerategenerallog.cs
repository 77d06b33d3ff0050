/*
 * Sends a status message built from a program name and a text to the context; nothing is returned,
 * and each call yields one message.
 */
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Writes one log line that names the program.
	/// </summary>
	public class gamgenerategenerallog : GXProcedure
	{
		public gamgenerategenerallog( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( string aP0_Pgmname ,
							 string aP1_Message )
		{
			this.AV8Pgmname = aP0_Pgmname;
			this.AV9Message = aP1_Message;
			initialize();
			executePrivate();
		}

		void executePrivate( )
		{
			// Both parts are trimmed first, so " gamsessionapi " and "done " give "gamsessionapi:
			// done".
			context.StatusMessage( StringUtil.Trim( AV8Pgmname)+": "+StringUtil.Trim( AV9Message));
			cleanup();
		}

		public override void cleanup( )
		{
			ExitApp();
		}

		public override void initialize( )
		{
			context.Gx_err = 0;
		}

		private string AV8Pgmname ;
		private string AV9Message ;
	}

}
