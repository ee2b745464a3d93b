using System;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
	/// <summary>
	/// The three array fields share offset zero, so writing one and reading another reinterprets
	/// the same array reference without copying.
	/// </summary>
	[ StructLayout(LayoutKind.Explicit,Pack=2)]
	internal class CastBuffer
	{
		[FieldOffset(0)] private byte[] byteBuffer;
		[FieldOffset(0)] private short[] shortBuffer;
		[FieldOffset(0)] private int[] intBuffer;

		/// <summary>
		/// Copies the bytes into a new array of half the length; an odd trailing byte does not fit
		/// and BlockCopy throws for odd-length input.
		/// </summary>
		public static short[] ByteToShortArray(byte[] buffer)
		{
			short[] shortArray = new short[buffer.Length/2];
			Buffer.BlockCopy(buffer,0,shortArray,0,buffer.Length);
			return shortArray;
		}
		/// <summary>
		/// Returns the samples of the array held as the byte buffer. A short[] view of the byte
		/// array itself would keep the byte count as its length, so they are copied.
		/// </summary>
		public static short[] ByteToShortArray2(byte[] buffer)
		{
			CastBuffer cb = new CastBuffer();
			cb.byteBuffer = buffer;
			return ByteToShortArray(cb.byteBuffer);
		}
	}
}
