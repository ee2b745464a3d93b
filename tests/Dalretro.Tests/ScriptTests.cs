/*
 * Tests Scriptor and the demo Form1. The form's reload button is driven through reflection, and
 * compile errors must fill the list box while a good script installs a resize handler that
 * rewrites the title. The config and registry option sources are checked, along with the
 * precedence of Source over Sources over SourceFiles, ExecuteMethod on an instance method, the
 * CompilerErrors event, and rejection of an unknown file extension.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Dalretro.Script;
using Microsoft.Win32;
using Xunit;
using static Dalretro.Tests.Helpers;

namespace Dalretro.Tests
{
	public class ScriptTests
	{
		/// <summary>
		/// The test output folder holds Scripts/First.cs and the configuration the form reads.
		/// </summary>
		static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// Widening by 10 pixels raises a resize, which is what the script's handler reacts to.
		/// </summary>
		static void Resize(Form form)
		{
			form.ClientSize = new System.Drawing.Size(form.ClientSize.Width + 10, form.ClientSize.Height);
		}

		static void Click(Control c)
		{
			// Raises Click through the protected OnClick without needing a message loop.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
		}


		[Fact]
		public void ReloadScriptCompilesTheConfiguredScriptAndAssignsItsHandler()
		{
			// The configured script path is relative (Scripts/First.cs), so the current directory
			// decides which file loads.
			Environment.CurrentDirectory = Here;
			using (Form1 form = new Form1())
			{
				Click(Field<Button>(form, "button1"));
				Assert.Empty(Field<ListBox>(form, "listBox1").Items);
				Resize(form);
				// The title format "First.Test: WxH" comes from the compiled script's handler.
				Assert.Equal("First.Test: " + form.ClientSize.Width + "x" + form.ClientSize.Height, form.Text);
			}
		}

		[Fact]
		public void ReloadScriptListsCompileErrorsThenRunsTheFixedScript()
		{
			string dir = Path.Combine(Path.GetTempPath(), "dalretro-script-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "Scripts"));
			string script = Path.Combine(dir, "Scripts", "First.cs");
			string good = File.ReadAllText(Path.Combine(Here, "Scripts", "First.cs"));
			// Adding a stray word after the class name makes the copied script fail to compile.
			File.WriteAllText(script, good.Replace("public class Test", "public class Test oops"));
			Environment.CurrentDirectory = dir;
			try
			{
				using (Form1 form = new Form1())
				{
					string before = form.Text;
					ListBox errors = Field<ListBox>(form, "listBox1");
					Click(Field<Button>(form, "button1"));
					Assert.NotEmpty(errors.Items);
					// Each error line must start with two numbers, then ":False: ", then the
					// message.
					Assert.Matches(@"^\d+, \d+:False: .+", (string)errors.Items[0]);
					Resize(form);
					// A failed compile assigns no handler, so a resize leaves the title unchanged.
					Assert.Equal(before, form.Text);

					File.WriteAllText(script, good);
					Click(Field<Button>(form, "button1"));
					Resize(form);
					Assert.NotEqual(before, form.Text);
				}
			}
			finally
			{
				// The current directory is restored before the temp folder is deleted, so later
				// tests resolve scripts under Here.
				Environment.CurrentDirectory = Here;
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void ConfigOptionsFillFromTheSectionAndEmptyWhenMissing()
		{
			Scriptor scr = new Scriptor();
			ScriptorOptionsConfig soc = new ScriptorOptionsConfig();
			soc.Section = "scriptor";
			soc.PrepareLoad(scr);
			Assert.Contains("System.Windows.Forms.dll", scr.References);
			Assert.Equal(new[] { "Scripts/First.cs" }, scr.SourceFiles);

			// A missing section empties both lists instead of throwing.
			soc.Section = "missing";
			soc.PrepareLoad(scr);
			Assert.Empty(scr.References);
			Assert.Empty(scr.SourceFiles);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void RegistryOptionsFillFromReferencesAndSourceFilesKeys(bool currentUser)
		{
			// A unique subkey keeps runs from seeing each other's values.
			string key = @"Software\DalretroTests\" + Guid.NewGuid().ToString("N");
			RegistryKey hive = currentUser ? Registry.CurrentUser : Registry.LocalMachine;
			using (RegistryKey refs = hive.CreateSubKey(key + @"\References"))
				refs.SetValue("a", "System.dll");
			using (RegistryKey files = hive.CreateSubKey(key + @"\SourceFiles"))
				files.SetValue("b", "x.cs");
			try
			{
				Scriptor scr = new Scriptor();
				ScriptorOptionsRegistry sor = new ScriptorOptionsRegistry();
				sor.Key = key;
				sor.IsCurrentUser = currentUser;
				sor.PrepareLoad(scr);
				Assert.Equal(new[] { "System.dll" }, scr.References);
				Assert.Equal(new[] { "x.cs" }, scr.SourceFiles);

				// The other hive lacks this key, so both lists come back empty.
				sor.IsCurrentUser = !currentUser;
				sor.PrepareLoad(scr);
				Assert.Empty(scr.References);
				Assert.Empty(scr.SourceFiles);
			}
			finally
			{
				hive.DeleteSubKeyTree(key);
			}
		}

		/// <summary>
		/// These braces are unescaped, so the tests fill {0} with Replace rather than
		/// String.Format.
		/// </summary>
		const string Static = "namespace S { public class C { public static string Who() { return \"{0}\"; } } }";

		[Fact]
		public void SourceWinsOverSourcesWhichWinOverSourceFiles()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".cs");
			File.WriteAllText(file, Static.Replace("{0}", "file"));
			try
			{
				Scriptor scr = new Scriptor();
				scr.References = new string[0];
				scr.SourceFiles = new[] { file };
				Assert.True(scr.LoadAndCompile());
				Assert.Equal("file", scr.ExecuteMethod("S.C", "Who"));

				// Once Sources is non-empty, it replaces the file as the compiled input.
				scr.Sources.Add(Static.Replace("{0}", "batch"));
				Assert.True(scr.LoadAndCompile());
				Assert.Equal("batch", scr.ExecuteMethod("S.C", "Who"));

				// Source wins over both. The class here is split across array elements, yet it
				// still compiles as one unit.
				scr.Source = new[] { "namespace S {", "public class C { public static string Who() { return \"lines\"; } }", "}" };
				Assert.True(scr.LoadAndCompile());
				Assert.Equal("lines", scr.ExecuteMethod("S.C", "Who"));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void ExecuteMethodRunsInstanceMethodsWithArguments()
		{
			Scriptor scr = new Scriptor();
			scr.Language = Language.CSharp;
			scr.References = new[] { "System.dll" };
			scr.Source = new[] { "public class I { public int Twice(int x) { return 2 * x; } }" };
			Assert.True(scr.LoadAndCompile());
			// The instance method receives 21, and the boxed result must equal 42.
			Assert.Equal(42, scr.ExecuteMethod("I", "Twice", 21));
		}

		[Fact]
		public void CompilerErrorsEventCarriesTheErrors()
		{
			Scriptor scr = new Scriptor();
			scr.Language = Language.CSharp;
			scr.References = new string[0];
			// The missing closing brace forces a compile error.
			scr.Source = new[] { "public class Broken {" };
			CompilerErrorsEventArgs seen = null;
			scr.CompilerErrors += delegate (object sender, CompilerErrorsEventArgs e) { seen = e; };
			Assert.False(scr.LoadAndCompile());
			Assert.True(seen.Errors.HasErrors);
		}

		[Fact]
		public void AutodetectRejectsAnUnknownExtension()
		{
			Scriptor scr = new Scriptor();
			scr.References = new string[0];
			// No language is set, so the language has to come from the extension, and ".txt" must
			// be rejected.
			scr.SourceFiles = new[] { "script.txt" };
			Assert.Throws<UnknownLanguageException>(() => scr.LoadAndCompile());
		}
	}
}
