using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;
using System.Drawing;

namespace Dalretro.Script
{
	/// <summary>
	/// Allows to load into Scriptor sources from an OleDb source.
	/// </summary>
	/// 
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(ScriptorOptionsOleDb), "Bitmap.ScriptorOptionsOleDb.bmp")]
	[ToolboxItem(true)]
	public class ScriptorOptionsOleDb: ScriptorOptionsBase
	{
		private string _ConnectionString = "";

		/// <summary>
		/// Creates ScriptorOptionsOleDb.
		/// </summary>
		/// 
		public ScriptorOptionsOleDb()
		{
		}

		/// <summary>
		/// Necessary path to open connection.
		/// </summary>
		/// 
		public string ConnectionString
		{
			get
			{
				return _ConnectionString;
			}
			set
			{
				_ConnectionString = value;
			}
		}

		/// <summary>
		/// Fills final Source(s), References, SourceFiles.
		/// Gets all the necessary information from the OleDb source and
		/// adds it to the corresponding properties of the Scriptor.
		/// </summary>
		/// <param name="scriptor">a Scriptor instance.</param>
		/// 
		public override void PrepareLoad(Dalretro.Script.Scriptor scriptor)
		{
			// Sources is cleared and refilled, so inline code from the database always wins over
			// the source files loaded next.
			FillSourcesFromDb(scriptor.Sources);
			scriptor.References = FillReferencesFromDb();
			scriptor.SourceFiles = FillSourceFilesFromDb();
		}

		private void FillSourcesFromDb(StringCollection strCol)
		{
			strCol.Clear();
			// Each call runs a stored procedure with this name and takes only the first column of
			// each row.
			string commandText = "exec GetSources";
			OleDbDataReader dataReader = GetReader(commandText);
			while(dataReader.Read())
				strCol.Add(dataReader[0].ToString());
			// Closing the reader also closes its connection because of CloseConnection. If Read
			// throws, the reader and connection stay open.
			dataReader.Close();
		}

		private string[] FillReferencesFromDb()
		{
			ArrayList references = new ArrayList();
			string commandText = "exec GetReferences";
			OleDbDataReader dataReader = GetReader(commandText);
			while(dataReader.Read())
				references.Add(dataReader[0]);
			dataReader.Close();
			// A DBNull or other value that is not a string in the first column makes this typed
			// ToArray throw.
			return (string[])references.ToArray(typeof(string));
		}

		private string[] FillSourceFilesFromDb()
		{
			ArrayList sourceFiles = new ArrayList();
			string commandText = "exec GetSourceFiles";
			OleDbDataReader dataReader = GetReader(commandText);
			while(dataReader.Read())
				sourceFiles.Add(dataReader[0]);
			dataReader.Close();
			return (string[])sourceFiles.ToArray(typeof(string));
		}

		private OleDbDataReader GetReader(string cmdText)
		{
			OleDbConnection conn = 
				new OleDbConnection(_ConnectionString);
			OleDbCommand cmd = 
				new OleDbCommand(cmdText, conn);
			// Each reader opens its own connection, so PrepareLoad opens three connections, one
			// after another.
			conn.Open();
			OleDbDataReader dr;
			try
			{
				// The reader closes the connection; a command that fails closes it here.
				dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch
			{
				conn.Close();
				throw;
			}
			return dr;
		}
	}
}
