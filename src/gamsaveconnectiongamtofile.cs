/*
 * Saves connection XML as a file's whole content and reports failures as an error list rather than
 * an exception. execute stores the name and text, executePrivate writes, and the returned error
 * list is empty when the write succeeds.
 */
using System;
using System.IO;
using GeneXus.Application;
using GeneXus.Procedure;
using GeneXus.Programs.genexussecuritycommon;
using GeneXus.Utils;
namespace GeneXus.Security.API
{
	/// <summary>
	/// Writes the connection XML to the given file; a file that cannot be written gives error 26.
	/// </summary>
	public class gamsaveconnectiongamtofile : GXProcedure
	{
		public gamsaveconnectiongamtofile( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( string aP0_FileName ,
							 string aP1_ConnectionXML ,
							 out GXBaseCollection<SdtErrorSDT> aP2_Errors )
		{
			this.AV8FileName = aP0_FileName;
			this.AV9ConnectionXML = aP1_ConnectionXML;
			initialize();
			executePrivate();
			aP2_Errors=this.AV10Errors;
		}

		void executePrivate( )
		{
			try
			{
				// WriteAllText creates the file or replaces its contents; exceptions other than
				// the two caught types, such as the ArgumentException for an empty path, still
				// leave this method.
				File.WriteAllText(AV8FileName, AV9ConnectionXML);
			}
			catch ( Exception e ) when ( e is IOException || e is UnauthorizedAccessException )
			{
				AV11Error = new SdtErrorSDT(context);
				AV11Error.gxTpr_Code = 26;
				// The file name fills the first placeholder of the message; the remaining
				// arguments are empty.
				AV11Error.gxTpr_Message = StringUtil.Format( gxdomaingamerrormessages.getDescription(context,AV11Error.gxTpr_Code), AV8FileName, "", "", "", "", "", "", "", "");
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

		private string AV8FileName ;
		private string AV9ConnectionXML ;
		private GXBaseCollection<SdtErrorSDT> AV10Errors ;
		private SdtErrorSDT AV11Error ;
	}

}
