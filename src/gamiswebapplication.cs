using GeneXus.Application;
using GeneXus.Procedure;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Tells whether the program runs as a web application, that is, while the context serves an
	/// HTTP request.
	/// </summary>
	public class gamiswebapplication : GXProcedure
	{
		public gamiswebapplication( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( out bool aP0_IsWebApplication )
		{
			initialize();
			executePrivate();
			aP0_IsWebApplication=this.AV8IsWebApplication;
		}

		public bool executeUdp( )
		{
			execute(out AV8IsWebApplication);
			return AV8IsWebApplication ;
		}

		void executePrivate( )
		{
			AV8IsWebApplication = (context.HttpContext != null);
			cleanup();
		}

		public override void cleanup( )
		{
			ExitApp();
		}

		public override void initialize( )
		{
			AV8IsWebApplication = false;
			context.Gx_err = 0;
		}

		private bool AV8IsWebApplication ;
	}

}
