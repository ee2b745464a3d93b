using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;

namespace Dalretro.Script
{
	/// <summary>
	/// Allows to load into Scriptor sources from .config files.
	/// </summary>
	/// 
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(ScriptorOptionsConfig), "Bitmap.ScriptorOptionsConfig.bmp")]
	[ToolboxItem(true)]
	public class ScriptorOptionsConfig: ScriptorOptionsBase
	{
		private string _Section = "";

		/// <summary>
		/// Creates ScriptorOptionsConfig.
		/// </summary>
		/// 
		public ScriptorOptionsConfig()
		{
		}

		/// <summary>
		/// Fills final Source(s), References, SourceFiles.
		/// Gets all the necessary information from the .config file and
		/// adds it to the corresponding properties of the Scriptor.
		/// </summary>
		/// <param name="scriptor">a Scriptor instance.</param>
		/// 
		public override void PrepareLoad(Dalretro.Script.Scriptor scriptor)
		{
			// Inline sources are not touched, so any left in Scriptor.Sources from before are
			// compiled ahead of these source files.
			scriptor.References = FillReferencesFromConfig();
			scriptor.SourceFiles = FillSourceFilesFromConfig();
		}

		/// <summary>
		/// Gets or sets section name.
		/// </summary>
		/// 
		[Description("Gets or sets section name.")]
		public string Section
		{
			get
			{
				return _Section;
			}
			set
			{
				_Section = value;
			}
		}

		private string[] FillReferencesFromConfig()
		{
			ArrayList al = new ArrayList();
			// GetConfig returns null when the section is missing, which gives an empty array. The
			// cast needs a section handler that returns a Hashtable.
			Hashtable refs = (Hashtable)
				ConfigurationSettings.GetConfig(String.Format("{0}/references", _Section));
			if(refs != null)
			{
				IDictionaryEnumerator refsEnumerator = refs.GetEnumerator();
				// Hashtable order is not defined, so the order of references and files need not
				// match the config file.
				while(refsEnumerator.MoveNext())
					al.Add(refsEnumerator.Value);
			}
			// Each value must already be a string, or the typed ToArray throws; source files use
			// ToString instead.
			return (string[])al.ToArray(typeof(string));
		}

		private string[] FillSourceFilesFromConfig()
		{
			ArrayList al = new ArrayList();
			Hashtable sources = (Hashtable)
				ConfigurationSettings.GetConfig(String.Format("{0}/sourceFiles", _Section));
			if(sources != null)
			{
				IDictionaryEnumerator sourcesEnumerator = sources.GetEnumerator();
				while(sourcesEnumerator.MoveNext())
					al.Add(sourcesEnumerator.Value.ToString());
			}
			return (string[])al.ToArray(typeof(string));
		}
	}
}
