/*
 * Runs the SQL options of Scriptor against a separate server process on a free loopback port. The
 * process is fed from a temp directory that holds one folder per stored procedure, and the files
 * inside a folder supply that procedure's results. The server starts only when a test asks for it,
 * so the no-server case can be tried first. Dispose kills the process and removes the directory.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dalretro.Script;
using Xunit;

namespace Dalretro.Tests
{
	public class ScriptSqlTests : IDisposable
	{
		/// <summary>
		/// The per-instance name keeps the data of each test apart.
		/// </summary>
		readonly string data = Path.Combine(Path.GetTempPath(), "dalretro-sql-" + Guid.NewGuid().ToString("N"));
		readonly int port;
		Process server;

		public ScriptSqlTests()
		{
			foreach (string procedure in new[] { "GetSources", "GetReferences", "GetSourceFiles" })
				Directory.CreateDirectory(Path.Combine(data, procedure));
			// Port 0 makes the system pick a free port. The listener stops at once so the server
			// process can bind that port.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
		}

		void StartServer()
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerStandIn.exe");
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + port + " \"" + data + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			server = Process.Start(start);
			// Blocks until the server prints its first line, so no connection is tried before it
			// listens.
			server.StandardOutput.ReadLine();
		}

		public void Dispose()
		{
			if (server != null && !server.HasExited)
				server.Kill();
			Directory.Delete(data, true);
		}

		Scriptor SqlScriptor()
		{
			ScriptorOptionsSql sos = new ScriptorOptionsSql();
			// Pooling is off so every load opens its own connection. The 5-second timeout keeps
			// the no-server case short.
			sos.ConnectionString = "Data Source=127.0.0.1," + port + ";User ID=sa;Password=sa;Connect Timeout=5;Pooling=false";
			Scriptor scr = new Scriptor();
			scr.Language = Language.CSharp;
			scr.Options = sos;
			return scr;
		}

		/// <summary>
		/// Braces are doubled because this is a String.Format template.
		/// </summary>
		const string Who = "public class S {{ public static string Who() {{ return \"{0}\"; }} }}";

		[Fact]
		public void LoadAndCompileTakesSourcesReferencesAndFilesFromTheServer()
		{
			string file = Path.Combine(data, "file.cs");
			File.WriteAllText(file, String.Format(Who, "file"));
			File.WriteAllText(Path.Combine(data, "GetSources", "1"), String.Format(Who, "sql"));
			File.WriteAllText(Path.Combine(data, "GetReferences", "1"), "System.dll");
			File.WriteAllText(Path.Combine(data, "GetSourceFiles", "1"), file);
			StartServer();

			Scriptor scr = SqlScriptor();
			Assert.True(scr.LoadAndCompile());
			Assert.Equal("sql", scr.ExecuteMethod("S", "Who"));
			Assert.Equal(new[] { "System.dll" }, scr.References);
			Assert.Equal(new[] { file }, scr.SourceFiles);

			// With its only row gone, GetSources returns nothing. Sources become empty and the
			// file source compiles instead.
			File.Delete(Path.Combine(data, "GetSources", "1"));
			Assert.True(scr.LoadAndCompile());
			Assert.Empty(scr.Sources);
			Assert.Equal("file", scr.ExecuteMethod("S", "Who"));
		}

		[Fact]
		public void EmptyProceduresGiveEmptyListsAndNoServerEndsInSqlException()
		{
			Scriptor scr = SqlScriptor();
			// Nothing listens yet, so the load must fail with SqlException.
			Assert.Throws<SqlException>(() => scr.LoadAndCompile());

			StartServer();
			// The stale entry shows that PrepareLoad replaces the lists instead of appending to
			// them.
			scr.Sources.Add("stale");
			ScriptorOptionsSql sos = (ScriptorOptionsSql)scr.Options;
			sos.PrepareLoad(scr);
			Assert.Empty(scr.Sources);
			Assert.Empty(scr.References);
			Assert.Empty(scr.SourceFiles);

			Directory.Delete(Path.Combine(data, "GetReferences"));
			// Without the procedure's folder, the error message must name the procedure.
			Assert.Contains("GetReferences", Assert.Throws<SqlException>(() => sos.PrepareLoad(scr)).Message);
		}
	}
}
