/*
 * Builds the full path of a "connection.gam" file from an optional directory. It passes that path
 * and the connection XML to gamsaveconnectiongamtofile, whose error list becomes this procedure's
 * output. A blank directory means the WEB-INF folder under the application's physical path when
 * gamiswebapplication reports a web application, and a bare file name otherwise.
 */
using System;
using GeneXus.Data;
using GeneXus.Data.NTier;
using GeneXus.Procedure;
using GeneXus.Utils;
using System.Xml.Serialization;
using GeneXus.Application;
using GeneXus.Metadata;
namespace GeneXus.Security.API
{
	public class gamsaveconnectiongamtodir : GXProcedure
	{
		public gamsaveconnectiongamtodir( )
		{
			context = new GxContext( );
			DataStoreUtil.LoadDataStores( context);
			IsMain = true;
			context.SetDefaultTheme("Modern", false);
		}

		public gamsaveconnectiongamtodir( IGxContext context )
		{
			this.context = context;
			IsMain = false;
		}

		public void execute( string aP0_pDirectoryPath ,
							 string aP1_ConnectionXML ,
							 out GXBaseCollection<SdtErrorSDT> aP2_Errors )
		{
			this.AV23pDirectoryPath = aP0_pDirectoryPath;
			this.AV19ConnectionXML = aP1_ConnectionXML;
			this.AV21Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			initialize();
			executePrivate();
			aP2_Errors=this.AV21Errors;
		}

		public GXBaseCollection<SdtErrorSDT> executeUdp( string aP0_pDirectoryPath ,
														 string aP1_ConnectionXML )
		{
			execute(aP0_pDirectoryPath, aP1_ConnectionXML, out aP2_Errors);
			return AV21Errors ;
		}

		public void executeSubmit( string aP0_pDirectoryPath ,
								   string aP1_ConnectionXML ,
								   out GXBaseCollection<SdtErrorSDT> aP2_Errors )
		{
			gamsaveconnectiongamtodir objgamsaveconnectiongamtodir;
			objgamsaveconnectiongamtodir = new gamsaveconnectiongamtodir();
			objgamsaveconnectiongamtodir.AV23pDirectoryPath = aP0_pDirectoryPath;
			objgamsaveconnectiongamtodir.AV19ConnectionXML = aP1_ConnectionXML;
			objgamsaveconnectiongamtodir.AV21Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			objgamsaveconnectiongamtodir.context.SetSubmitInitialConfig(context);
			objgamsaveconnectiongamtodir.initialize();
			Submit( executePrivateCatch,objgamsaveconnectiongamtodir);
			aP2_Errors=this.AV21Errors;
		}

		private void executePrivateCatch( Object stateInfo )
		{
			try
			{
				((gamsaveconnectiongamtodir)stateInfo).executePrivate();
			}
			catch ( Exception e )
			{
				GXUtil.SaveToEventLog("GeneXus 18 U2 - Trunk", e);
				throw;
			}
		}

		void executePrivate( )
		{
			// Trimming first makes "  .  " count as "." and a path of only spaces count as empty.
			AV9DirectoryPath = StringUtil.Trim( AV23pDirectoryPath);
			// "." is treated as no directory, so outside a web application the file name becomes
			// just "connection.gam".
			if ( StringUtil.StrCmp(AV9DirectoryPath, ".") == 0 )
			{
				AV9DirectoryPath = "";
			}
			if ( String.IsNullOrEmpty(StringUtil.RTrim( AV9DirectoryPath)) )
			{
				if ( new gamiswebapplication(context).executeUdp( ) )
				{
					// A web application keeps the file in the WEB-INF folder of its physical path.
					AV26WebInfPath = AV25File.Separator + "WEB-INF";
					AV9DirectoryPath = context.GetPhysicalPath().TrimEnd(AV25File.Separator[0]) + AV26WebInfPath;
				}
			}
			AV10FileName = AV9DirectoryPath;
			// A separator is appended only when the directory is non-empty and does not already
			// end in one. With "\" as separator, "logs" and "logs\" both yield
			// "logs\connection.gam".
			if ( StringUtil.Len(AV10FileName) > 0 )
			{
				if ( StringUtil.StrCmp(StringUtil.Substring( AV10FileName, StringUtil.Len( AV10FileName), 1), AV25File.Separator) != 0 )
				{
					AV10FileName += AV25File.Separator;
				}
			}
			AV10FileName += "connection.gam";
			// Writing the file and reporting failures are left to the called procedure. Its out
			// parameter replaces the error list set up in execute, and that list is what the
			// caller receives.
			new gamsaveconnectiongamtofile(context ).execute(  AV10FileName,  AV19ConnectionXML, out  AV21Errors) ;
			cleanup();
		}

		public override void cleanup( )
		{
			CloseOpenCursors();
			if ( IsMain )
			{
				context.CloseConnections();
			}
			ExitApp();
		}

		protected void CloseOpenCursors( )
		{
		}

		public override void initialize( )
		{
			AV21Errors = new GXBaseCollection<SdtErrorSDT>( context, "ErrorSDT", "genexus.security");
			AV9DirectoryPath = "";
			AV26WebInfPath = "";
			// AV25File supplies the separator used above, so it must exist before executePrivate
			// runs; it is built here from the physical path.
			AV25File = new GxFile(context.GetPhysicalPath());
			AV10FileName = "";
			context.Gx_err = 0;
		}

		private string AV10FileName ;
		private string AV23pDirectoryPath ;
		private string AV19ConnectionXML ;
		private string AV9DirectoryPath ;
		private string AV26WebInfPath ;
		private GXBaseCollection<SdtErrorSDT> aP2_Errors ;
		private GXBaseCollection<SdtErrorSDT> AV21Errors ;
		private GxFile AV25File ;
	}

}
