using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;

namespace Dalretro.Script
{
	/// <summary>
	/// Allows to load into Scriptor sources from an SQL server source.
	/// </summary>
	/// 
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(ScriptorOptionsSql), "Bitmap.ScriptorOptionsSql.bmp")]
	[ToolboxItem(true)]
	public class ScriptorOptionsSql: ScriptorOptionsBase
	{
		private string _ConnectionString = "";

		/// <summary>
		/// Creates ScriptorOptionsSql.
		/// </summary>
		/// 
		public ScriptorOptionsSql()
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
		/// Gets all the necessary information from the SQL source and
		/// adds it to the corresponding properties of the Scriptor.
		/// </summary>
		/// <param name="scriptor">a Scriptor instance.</param>
		/// 
		public override void PrepareLoad(Dalretro.Script.Scriptor scriptor)
		{
			// Sources is cleared and refilled first; when any rows come back they are compiled in
			// place of the source files.
			FillSourcesFromDb(scriptor.Sources);
			scriptor.References = FillReferencesFromDb();
			scriptor.SourceFiles = FillSourceFilesFromDb();
		}

		private void FillSourcesFromDb(StringCollection strCol)
		{
			strCol.Clear();
			// The stored procedure GetSources must return the source text in its first column.
			string commandText = "exec GetSources";
			SqlDataReader dataReader = GetReader(commandText);
			while(dataReader.Read())
				strCol.Add(dataReader[0].ToString());
			// Closing the reader also closes the connection through CloseConnection; an exception
			// while reading leaves both open.
			dataReader.Close();
		}

		private string[] FillReferencesFromDb()
		{
			ArrayList references = new ArrayList();
			string commandText = "exec GetReferences";
			SqlDataReader dataReader = GetReader(commandText);
			while(dataReader.Read())
				references.Add(dataReader[0]);
			dataReader.Close();
			// A null or non-string value in the first column makes this typed ToArray throw.
			return (string[])references.ToArray(typeof(string));
		}

		private string[] FillSourceFilesFromDb()
		{
			ArrayList sourceFiles = new ArrayList();
			string commandText = "exec GetSourceFiles";
			SqlDataReader dataReader = GetReader(commandText);
			while(dataReader.Read())
				sourceFiles.Add(dataReader[0]);
			dataReader.Close();
			return (string[])sourceFiles.ToArray(typeof(string));
		}

		private SqlDataReader GetReader(string cmdText)
		{
			SqlConnection conn = 
				new SqlConnection(_ConnectionString);
			SqlCommand cmd = 
				new SqlCommand(cmdText, conn);
			// A new connection is opened for each call, three per PrepareLoad; an empty
			// ConnectionString fails here.
			conn.Open();
			SqlDataReader dr;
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
