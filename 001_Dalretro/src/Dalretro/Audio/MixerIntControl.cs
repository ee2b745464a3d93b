using System.Runtime.InteropServices;

using Strings;
using About;

namespace Dalretro.Audio 
{
	/// <summary>
	/// This class handles the int control type.
	/// </summary>
	public class MixerIntControl : MixerControl
	{
		internal MixerIntControl(MixerLine line, NativeDefinitions.MixerControlInfo mc) : base(line, mc)
		{
		}

		/// <summary>
		/// Gets this control's minimum value.
		/// </summary>
		public int Minimum 
		{
			get {return (int)controlInfo.Bounds.Minimum;}
		}

		/// <summary>
		/// Gets this control's maximum value.
		/// </summary>
		public int Maximum 
		{
			get {return (int)controlInfo.Bounds.Maximum;}
		}

		/// <summary>
		/// Gets the number of steps in this control.
		/// </summary>
		public int Steps 
		{
			get {return (int)controlInfo.Metrics.StepCount;}
		}

		/// <summary>
		/// Gets or Sets control int values.
		/// return values count reflects the number of channels in the MixerLine.
		/// </summary>
		public int[] Values 
		{
			get 
			{
				// Only mono or stereo is handled: any channel count other than 2 is treated as 1
				// value.
				int channels	= (MixerLine.Channels == 2) ? 2 : 1;
				
				NativeDefinitions.MixerControlDetails ma = AllocateDetails(channels);
				// A failing result ends in a MixerException rather than values the buffer held.
				int err = NativeDefinitions.MixerGetControlDetails(MixerID, ref ma, 0u);
				int[] result	= new int[channels];
				
				for (int i=0; i<channels; i++)
				{
					//get int value
					result[i]	= Marshal.ReadInt32(ma.ValuesPointer, i*4);
				}
				Marshal.FreeHGlobal(ma.ValuesPointer);
				Mixer.CheckResult(err);
				
				return result;
			}
	
			set 
			{
				if (value != null)
				{
					int channels	= (MixerLine.Channels == 2) ? 2 : 1;
					NativeDefinitions.MixerControlDetails ma = AllocateDetails(channels);
					int len			= value.Length;
				
					for (int i=0; i<channels; i++)
					{
						// A shorter array leaves the remaining channels as allocated; extra
						// entries are ignored.
						if (i< len)
						{
							Marshal.WriteInt32(ma.ValuesPointer, i*4, value[i]);
						}
					}
				
					int err = NativeDefinitions.MixerSetControlDetails(MixerID, ref ma, 0u);
					Marshal.FreeHGlobal(ma.ValuesPointer);
				}
			}
		}
	}
}
