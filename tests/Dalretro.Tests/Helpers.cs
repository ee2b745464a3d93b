/*
 * Helpers for the UI and script tests. Field and Call reach non-public members by reflection.
 * NativeStandardError captures what native code writes to process descriptor 2. CloseWhenShown
 * dismisses a form from Application.Idle, and Paint and Bounds turn a control's drawing into
 * pixels whose extent can be measured. Parallel test runs are disabled for the assembly because
 * these helpers, and the tests using them, share process-wide state: descriptor 2, the Idle event,
 * the current directory and the registry.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalretro.Tests
{
	static class Helpers
	{
		/// <summary>
		/// Looks the field up on the runtime type only, so a private field declared on a base class
		/// is not found.
		/// </summary>
		public static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// The declaring type is passed in because protected methods such as OnPaint live on
		/// Control. Invoking that MethodInfo still dispatches to a subclass override.
		/// </summary>
		public static object Call(object o, Type declaring, string method, params object[] args)
		{
			return declaring.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}

		[DllImport("libc")] static extern int dup(int fd);
		[DllImport("libc")] static extern int dup2(int fd, int fd2);
		[DllImport("libc")] static extern int close(int fd);

		/// <summary>What the native stand-ins write to standard error while the action runs.</summary>
		public static string NativeStandardError(Action action)
		{
			string path = Path.GetTempFileName();
			// Keeps a duplicate of the real standard error so it can be put back afterwards.
			int saved = dup(2);
			using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Write))
			{
				// Points descriptor 2 at the temp file, so anything native code writes there lands
				// in the file.
				dup2(file.SafeFileHandle.DangerousGetHandle().ToInt32(), 2);
				try { action(); }
				finally { dup2(saved, 2); close(saved); }
			}
			// Read only after the stream is disposed and descriptor 2 is restored, so the text is
			// complete.
			string text = File.ReadAllText(path);
			File.Delete(path);
			return text;
		}

		/// <summary>Closes the next form of the given type name as soon as it shows; counts the closes.</summary>
		public static int[] CloseWhenShown(string typeName)
		{
			// A one-element array shares the count between the handler and the caller, who reads
			// it later.
			int[] closed = new int[1];
			EventHandler h = null;
			h = delegate
			{
				foreach (Form f in Application.OpenForms)
					if (f.GetType().Name == typeName && f.Visible)
					{
						// Unsubscribes before closing, so each call closes at most one form.
						Application.Idle -= h;
						closed[0]++;
						f.Close();
						return;
					}
			};
			Application.Idle += h;
			return closed;
		}

		/// <summary>Paints a control's OnPaint into a bitmap of its size.</summary>
		public static Bitmap Paint(Control c)
		{
			Bitmap bmp = new Bitmap(c.Width, c.Height);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				// Pixels the label leaves unpainted keep the back colour.
				g.Clear(c.BackColor);
				// Turns off antialiased text so glyph pixels carry exact colours, which Bounds
				// matches exactly.
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
				Call(c, typeof(Control), "OnPaint", new PaintEventArgs(g, c.ClientRectangle));
			}
			return bmp;
		}

		/// <summary>Bounding box of the pixels of exactly this colour, or Rectangle.Empty.</summary>
		public static Rectangle Bounds(Bitmap bmp, Color c)
		{
			int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1;
			for (int y = 0; y < bmp.Height; y++)
				for (int x = 0; x < bmp.Width; x++)
					if (bmp.GetPixel(x, y).ToArgb() == c.ToArgb())
					{
						minX = Math.Min(minX, x); minY = Math.Min(minY, y);
						maxX = Math.Max(maxX, x); maxY = Math.Max(maxY, y);
					}
			// The right and bottom edges are exclusive. For example, one matching pixel at (3,5)
			// gives a rectangle at (3,5) of size 1 by 1.
			return maxX < 0 ? Rectangle.Empty : Rectangle.FromLTRB(minX, minY, maxX + 1, maxY + 1);
		}
	}
}
