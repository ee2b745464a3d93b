using System;
using System.ComponentModel;

namespace Dalretro.Script
{
	/// <summary>
	/// Base class for providing a load options to Scriptor
	/// such as sources, references and source files.
	/// </summary>
	/// 
	[CLSCompliant(true)]
	[ToolboxItem(false)]
	public class ScriptorOptionsBase: Component
	{
		/// <summary>
		/// Creates new ScriptorOptionsBase.
		/// </summary>
		/// 
		public ScriptorOptionsBase()
		{
		}

		/// <summary>
		/// Prepares a Scriptor before loading sources,
		/// references and source files.
		/// </summary>
		/// <param name="scriptor">a Scriptor instance.</param>
		/// 
		public virtual void PrepareLoad(Dalretro.Script.Scriptor scriptor)
		{
		}
	}
}
