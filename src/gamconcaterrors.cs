/*
 * Merges two error lists in place: the first list comes in by reference, every item of the second
 * is appended to it, and the same list goes back to the caller.
 */
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Appends the second error list to the first.
	/// </summary>
	public class gamconcaterrors : GXProcedure
	{
		public gamconcaterrors( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( ref GXBaseCollection<SdtErrorSDT> aP0_Errors ,
							 GXBaseCollection<SdtErrorSDT> aP1_Errors2 )
		{
			this.AV8Errors = aP0_Errors;
			this.AV9Errors2 = aP1_Errors2;
			initialize();
			executePrivate();
			aP0_Errors=this.AV8Errors;
		}

		void executePrivate( )
		{
			// Items are 1-based: a second list of 3 items is read as Item(1) to Item(3).
			AV10i = 1;
			while ( AV10i <= AV9Errors2.Count )
			{
				AV8Errors.Add(AV9Errors2.Item(AV10i), 0);
				AV10i = (short)(AV10i+1);
			}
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

		private short AV10i ;
		private GXBaseCollection<SdtErrorSDT> AV8Errors ;
		private GXBaseCollection<SdtErrorSDT> AV9Errors2 ;
	}

}
