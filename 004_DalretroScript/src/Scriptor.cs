using System;
using System.Collections.Specialized;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;

namespace Dalretro.Script
{
	/// <summary>
	/// Specifies the programming language to use to compile at runtime.
	/// </summary>
	public enum Language
	{
		/// <summary>
		/// Language detection flag.
		/// </summary>
		Autodetect,
		
		/// <summary>
		/// The C# programming language. This corresponds to the C# CodeDOM provider.
		/// </summary>
		CSharp,

		/// <summary>
		/// The Visual Basic .NET programming language. This corresponds to the Visual Basic CodeDOM provider.
		/// </summary>
		VisualBasic,

		/// <summary>
		/// The JScript programming language. This corresponds to the JScript CodeDOM provider.
		/// </summary>
		JScript,

		/// <summary>
		/// The Visual J#.NET programming language. This corresponds to the Visual J# CodeDOM provider.
		/// </summary>
		VJSharp
	}

	/// <summary>
	/// The exception that is thrown when the Language setting
	/// doesn't contain any of the Language enumeration names.
	/// </summary>
	/// 
	public class UnknownLanguageException : Exception
	{
		/// <summary>
		/// Creates UnknownLanguageException.
		/// </summary>
		/// 
		public UnknownLanguageException()
		{
		}
	}

	/// <summary>
	/// Represents the arguments of the CompilerErrors event.
	/// </summary>
	public class CompilerErrorsEventArgs : EventArgs
	{
		private CompilerErrorCollection _Errors = null;
		/// <summary>
		/// Creates new CompilerErrorsEventArgs.
		/// </summary>
		/// <param name="errors">the CompilerErrorCollection instance passed as the event argument.</param>
		/// 
		public CompilerErrorsEventArgs(CompilerErrorCollection errors)
		{
			_Errors = errors;
		}

		/// <summary>
		/// Indicates the CompilerErrorCollection instance
		/// passed as the event argument.
		/// </summary>
		/// 
		public CompilerErrorCollection Errors
		{
			get
			{
				return _Errors;
			}
		}
	}

	/// <summary>
	/// Compiles source on the fly at runtime
	/// into a .NET Framework assembly and any access its 
	/// member functions, member variables and properties.
	/// </summary>
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(Scriptor), "Bitmap.Scriptor.bmp")]
	public class Scriptor: Component
	{
		private string[] _SourceFiles;
		private string[] _References;
		private string[] _Source;
		private CompilerResults results = null;
		private Language _Language = Language.Autodetect;
		private StringCollection _Sources = 
			new StringCollection();
		private int _WarningLevel = 0;
		private string _CompilerOptions = "";
		private bool _IncludeDebugInformation = false;
		private ScriptorOptionsBase _Options = null;

		/// <summary>
		/// Represents the method that will handle the CompilerErrors event.
		/// </summary>
		public delegate void CompilerErrorsEventHandler(object sender, CompilerErrorsEventArgs e);

		/// <summary>
		/// Occurs when an error encountered during compilation.
		/// </summary>
		/// 
		public event CompilerErrorsEventHandler CompilerErrors;

		/// <summary>
		/// Creates Scriptor.
		/// </summary>
		/// 
		public Scriptor()
		{
		}

		/// <summary>
		/// Raises the CompilerErrors event.
		/// </summary>
		/// <param name="e">a CompilerErrorsEventArgs that contains the event data.</param>
		protected virtual void OnCompilerErrors(CompilerErrorsEventArgs e)
		{
			if(CompilerErrors != null)
				CompilerErrors(this, e);
		}

		/// <summary>
		/// List sources for Scriptor.
		/// </summary>
		/// 
		[Browsable(false)]
		[Description("List sources for Scriptor.")]
		public StringCollection Sources
		{
			get
			{
				return _Sources;
			}
		}

		/// <summary>
		/// Gets or sets options for Scriptor.
		/// </summary>
		/// 
		[Category("Scriptor Options")]
		[Description("Gets or sets options for Scriptor.")]
		public ScriptorOptionsBase Options
		{
			get
			{
				return _Options;
			}
			set
			{
				_Options = value;
			}
		}

		/// <summary>
		/// Gets or sets the warning level at which the compiler aborts compilation.
		/// </summary>
		/// 
		[Category("Compiler Options")]
		[Description("Gets or sets the warning level at which the compiler aborts compilation.")]
		public int WarningLevel
		{
			get
			{
				return _WarningLevel;
			}
			set
			{
				_WarningLevel = value;
			}
		}

		/// <summary>
		/// List source files for Scriptor.
		/// </summary>
		/// 
		[Description("List source files for Scriptor.")]
		public string[] SourceFiles
		{
			get
			{
				return _SourceFiles;
			}
			set
			{
				_SourceFiles = value;
			}
		}

		/// <summary>
		/// List of the referenced assemblies.
		/// </summary>
		///		 
		[Description("List of the referenced assemblies.")]
		public string[] References
		{
			get
			{
				return _References;
			}
			set
			{
				_References = value;
			}
		}

		/// <summary>
		/// Sets or gets programming language.
		/// </summary>
		/// 
		[Category("Language")]
		[Description("Sets or gets programming language.")]
		public Language Language
		{
			get
			{
				return _Language;
			}
			set
			{
				_Language = value;
			}
		}

		/// <summary>
		/// Source for Scriptor.
		/// </summary>
		/// 
		[Description("Source for Scriptor.")]
		public string[] Source
		{
			get
			{
				return _Source;
			}
			set
			{
				_Source = value;
			}
		}

		/// <summary>
		/// Gets or sets the compiler options for the compiler to use.
		/// </summary>
		/// 
		[Category("Compiler Options")]
		[Description("Gets or sets the compiler options for the compiler to use.")]
		public string CompilerOptions
		{
			get
			{
				return _CompilerOptions;
			}
			set
			{
				_CompilerOptions = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to
		/// include debug information in the compiled executable.
		/// </summary>
		/// 
		[Category("Compiler Options")]
		[Description("Gets or sets a value indicating whether to include debug information in the compiled executable.")]
		public bool IncludeDebugInformation
		{
			get
			{
				return _IncludeDebugInformation;
			}
			set
			{
				_IncludeDebugInformation = value;
			}
		}

		/// <summary>
		/// Executes class's function.
		/// </summary>
		/// <param name="type_name">full name of the type to find method for execution.</param>
		/// <param name="method_name">name of the method to execute.</param>
		/// <param name="args">array of the arguments to pass in method.</param>
		///
		public object ExecuteMethod(string type_name, string method_name, params object[] args)
		{
			// Holds the results of the last LoadAndCompile; calling this before any compile fails
			// because results is still null.
			Type t = this.results.CompiledAssembly.GetType(type_name);
			// GetType returns null for an unknown type name and GetMethod returns null for an
			// unknown method name, so a wrong name fails on the next line. GetMethod also throws
			// when the name is overloaded.
			MethodInfo mi = t.GetMethod(method_name);
			object o;
			// A static method is invoked with no target. Otherwise a fresh instance is created for
			// each call, which needs a public parameterless constructor, so no state is kept
			// between calls.
			if(mi.IsStatic)
				o = null;
			else
				o = Activator.CreateInstance(t);
			return mi.Invoke(o, args);
		}

		/// <summary>
		/// Autodetection looks only at the first source file, so every file must be in the same
		/// language. With no files this returns an empty string, which Autodetect rejects.
		/// </summary>
		private string GetExtension()
		{
			string ext = "";
			if(_SourceFiles != null && _SourceFiles.Length > 0)
				ext = Path.GetExtension(_SourceFiles[0]);
			return ext;
		}
		
		/// <summary>
		/// Loads options and compiles source placed in the Source property.
		/// Actions are depend on settings in the Options property:
		/// ScriptorOptionsBase.PrepareLoad is called if Options is set.
		/// After loading SourceFiles, References, Sources properties are set.
		/// </summary>
		/// <returns>true, if compilation was successful; otherwise false.</returns>
		/// 
		public bool LoadAndCompile()
		{
			// Options run first so that References, SourceFiles and Sources are loaded before the
			// compiler reads them.
			if(_Options != null)
				_Options.PrepareLoad(this);

			// Selects CodeDomProvider depend on the Language property.
			//
			CodeDomProvider provider;
			switch(this.Language)
			{
				case Language.CSharp:
					provider = new Microsoft.CSharp.CSharpCodeProvider();
					break;
				case Language.VisualBasic:
					provider = new Microsoft.VisualBasic.VBCodeProvider();
					break;
				case Language.JScript:
					// JScript and J# providers are loaded by assembly name at runtime; if that
					// assembly is not installed, CreateInstance throws.
					provider = (CodeDomProvider)
						Activator.CreateInstance
						("Microsoft.JScript", "Microsoft.JScript.JScriptCodeProvider").Unwrap();
					break;
				case Language.VJSharp:
					provider = (CodeDomProvider)
						Activator.CreateInstance
						("Microsoft.VJSharp", "Microsoft.VJSharp.VJSharpCodeProvider").Unwrap();
					break;
				case Language.Autodetect:
					string extension = GetExtension();
					switch(extension)
					{
						case ".cs":
							provider = new Microsoft.CSharp.CSharpCodeProvider();
							break;
						case ".vb":
							provider = new Microsoft.VisualBasic.VBCodeProvider();
							break;
						case ".js":
							provider = (CodeDomProvider)
								Activator.CreateInstance
								("Microsoft.JScript", "Microsoft.JScript.JScriptCodeProvider").Unwrap();
							break;
						case ".jsl":
							provider = (CodeDomProvider)
								Activator.CreateInstance
								("Microsoft.VJSharp", "Microsoft.VJSharp.VJSharpCodeProvider").Unwrap();
							break;
						default:
							// An unrecognized extension, or no source files at all, ends here even
							// when Source or Sources hold code.
							throw new UnknownLanguageException();
					}
					break;
				default:
					throw new UnknownLanguageException();
			}

			ICodeCompiler cc = provider.CreateCompiler();
			CompilerParameters cp = new CompilerParameters();
			// The assembly is kept in memory only, and as a library, so it is reached only through
			// results.CompiledAssembly.
			cp.GenerateInMemory = true;
			cp.GenerateExecutable = false;
			cp.CompilerOptions = _CompilerOptions;
			cp.IncludeDebugInformation = _IncludeDebugInformation;
			cp.WarningLevel = _WarningLevel;

			// References must be set beforehand; if it is null the foreach throws. Every option
			// class assigns an array, empty when nothing is found.
			cp.ReferencedAssemblies.Clear();
			foreach(string refer in _References)
				cp.ReferencedAssemblies.Add(refer);
			
			// Precedence: inline Source lines first, joined into one unit, then the Sources
			// collection, then SourceFiles. Only the first one that is non-empty is compiled.
			if(_Source != null && _Source.Length > 0)
			{
				string source = String.Join(Environment.NewLine, _Source);
				results = cc.CompileAssemblyFromSource(cp, source);
			}
			else if(_Sources.Count > 0)
			{
				System.Collections.ArrayList al = 
					new System.Collections.ArrayList();
				foreach(string s in _Sources)
					al.Add(s);
				string[] sources = (string[])al.ToArray(typeof(string));
				results = cc.CompileAssemblyFromSourceBatch(cp, sources);
			}
			else
			{
				results = cc.CompileAssemblyFromFileBatch(cp, _SourceFiles);
			}

			// The event is raised after every compile, even when the collection is empty, so
			// handlers should not take being raised as a sign of failure.
			OnCompilerErrors(new CompilerErrorsEventArgs(results.Errors));
			// Warnings alone still count as success; only real errors make this return false.
			return !results.Errors.HasErrors;
		}
	}
}
