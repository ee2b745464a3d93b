using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using Microsoft.Win32;

namespace Dalretro.Script
{
	/// <summary>
	/// Allows to load into Scriptor sources from registry.
	/// </summary>
	/// 
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(ScriptorOptionsRegistry), "Bitmap.ScriptorOptionsRegistry.bmp")]
	[ToolboxItem(true)]
	public class ScriptorOptionsRegistry: ScriptorOptionsBase
	{
		private bool _IsCurrentUser = false;
		private string _Key = "";

		/// <summary>
		/// Creates ScriptorOptionsRegistry.
		/// </summary>
		/// 
		public ScriptorOptionsRegistry()
		{
		}

		/// <summary>
		/// Key where settings are stored.
		/// </summary>
		/// 
		public string Key
		{
			get
			{
				return _Key;
			}
			set
			{
				_Key = value;
			}
		}

		/// <summary>
		/// Defines hive in registry.
		/// </summary>
		/// 
		public bool IsCurrentUser
		{
			get
			{
				return _IsCurrentUser;
			}
			set
			{
				_IsCurrentUser = value;
			}
		}

		/// <summary>
		/// Fills final Source(s), References, SourceFiles.
		/// Gets all the necessary information from the registry source and
		/// adds it to the corresponding properties of the Scriptor.
		/// </summary>
		/// <param name="scriptor">a Scriptor instance.</param>
		/// 
		public override void PrepareLoad(Dalretro.Script.Scriptor scriptor)
		{
			// Only References and SourceFiles are set; Scriptor.Sources is left as it was.
			scriptor.References = FillReferencesFromRegistry();
			scriptor.SourceFiles = FillSourceFilesFromRegistry();
		}

		private string[] FillReferencesFromRegistry()
		{
			ArrayList references = new ArrayList();
			RegistryKey rk;
			// IsCurrentUser chooses HKEY_CURRENT_USER; otherwise HKEY_LOCAL_MACHINE is read.
			if(this._IsCurrentUser)
				rk = Registry.CurrentUser;
			else
				rk = Registry.LocalMachine;
			// Opened read-only. A missing subkey returns null, which gives an empty array instead
			// of an error.
			rk = rk.OpenSubKey(
				String.Format("{0}\\References", this._Key), false);
			if(rk != null)
			{
				// Value names only label the entries; the data of each value is the reference
				// path.
				foreach(string valueName in rk.GetValueNames())
				{
					references.Add(rk.GetValue(valueName).ToString());
				}
				rk.Close();
			}
			return (string[])references.ToArray(typeof(string));
		}

		private string[] FillSourceFilesFromRegistry()
		{
			ArrayList sourceFiles = new ArrayList();
			RegistryKey rk;
			if(this._IsCurrentUser)
				rk = Registry.CurrentUser;
			else
				rk = Registry.LocalMachine;
			rk = rk.OpenSubKey(
				String.Format("{0}\\SourceFiles", this._Key), false);
			if(rk != null)
			{
				foreach(string valueName in rk.GetValueNames())
				{
					// The order of GetValueNames is not defined, so under Autodetect the file
					// listed first, which sets the language, cannot be relied on.
					sourceFiles.Add(rk.GetValue(valueName).ToString());
				}
				rk.Close();
			}
			return (string[])sourceFiles.ToArray(typeof(string));
		}
	}
}
