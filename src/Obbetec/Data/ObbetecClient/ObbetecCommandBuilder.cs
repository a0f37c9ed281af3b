/*
 * Builds insert, delete and update commands for a source command by chaining work over a Hashtable
 * of TABLE_SCHEMA entries, which the constructor fills through FillSchema. Each Make or Prepare
 * method passes the source command's connection and the command built so far to each table in
 * turn. The result therefore reflects every table, taken in Hashtable enumeration order, which is
 * not insertion order.
 */
using System ;
using System.Collections ;

namespace Obbetec.Data.ObbetecClient
{
	public partial class ObbetecCommandBuilder : System.IDisposable 
	{
		private ObbetecCommand command;
		private Hashtable tables = new Hashtable();
		private int ntables = 0;
		
		public ObbetecCommandBuilder ( ObbetecCommand _command )	
		{
			command = _command;
			FillSchema ();
		}

		private void ReleaseTables()
		{
			if ( tables as IDisposable != null ) ( tables as IDisposable ).Dispose();
		}
		
		public void Dispose()
		{
			Dispose ( true );
			System.GC.SuppressFinalize(this);
		}
		
		public void MakeInsert ( ObbetecCommand cmd )
		{
			// Cleared first so the tables' MakeInsert calls start from empty command text.
			cmd.CommandText = "";

			foreach ( TABLE_SCHEMA t in tables.Values )
			{
				t.MakeInsert ( cmd );
			}
		}

		
		public ObbetecCommand PrepareInsertCommand()
		{
			ObbetecCommand cmd = null;
			foreach ( TABLE_SCHEMA t in tables.Values )
			{
				cmd = t.PrepareInsertCommand ( command.Connection, cmd );
			}
					
			cmd.SetBuilder ( this );
			return cmd;
		}
				
		public ObbetecCommand MakeDeleteCommand()
		{
			// Stays null, and is returned as null, when there are no tables.
			ObbetecCommand cmd = null;
			foreach ( TABLE_SCHEMA t in tables.Values )
			{
				cmd = t.MakeDeleteCommand ( command.Connection, cmd );
			}
						
			return cmd;
		}	

		
		public ObbetecCommand MakeUpdateCommand()
		{
			ObbetecCommand cmd = null;
			foreach ( TABLE_SCHEMA t in tables.Values )
			{
				cmd = t.MakeUpdateCommand ( command.Connection, cmd );
			}
						
			return cmd;
		}	
		

		protected virtual void Dispose( bool disposing )
		{
			if ( disposing ) 
			{	
				if ( tables as IDisposable != null ) ( tables as IDisposable ).Dispose();
			}
		}
	}
}
