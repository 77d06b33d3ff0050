/*
 * Rebuilds one external token from two stored pieces; execute copies the pieces in, initialize
 * empties the result, and executePrivate fills it before execute hands it out.
 */
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Joins the two stored parts of an external token, each without its trailing blanks.
	/// </summary>
	public class gamexternaltokencompose : GXProcedure
	{
		public gamexternaltokencompose( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( string aP0_ExternalToken2 ,
							 string aP1_ExternalToken3 ,
							 out string aP2_ExternalToken )
		{
			this.AV8ExternalToken2 = aP0_ExternalToken2;
			this.AV9ExternalToken3 = aP1_ExternalToken3;
			initialize();
			executePrivate();
			aP2_ExternalToken=this.AV10ExternalToken;
		}

		void executePrivate( )
		{
			// Only trailing blanks go, so "ab  " and " cd " give "ab cd"; a blank second piece
			// leaves just the trimmed first.
			AV10ExternalToken = StringUtil.RTrim( AV8ExternalToken2) + StringUtil.RTrim( AV9ExternalToken3);
			cleanup();
		}

		public override void cleanup( )
		{
			ExitApp();
		}

		public override void initialize( )
		{
			AV10ExternalToken = "";
			context.Gx_err = 0;
		}

		private string AV8ExternalToken2 ;
		private string AV9ExternalToken3 ;
		private string AV10ExternalToken ;
	}

}
