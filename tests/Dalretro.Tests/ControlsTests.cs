/*
 * Tests for the Dalretro.Windows.Forms.Controls controls. They show MainForm and check its
 * children, paint controls into bitmaps with the shared Paint helper and probe individual pixels,
 * and use reflection to reach the protected CreateParams and WndProc. Pixel checks compare colors
 * read back with ToArgb, so they depend only on drawn output, not on control internals.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using Dalretro.Windows.Forms.Controls;
using Xunit;
using static Dalretro.Tests.Helpers;

namespace Dalretro.Tests
{
	public class ControlsTests
	{
		[Fact]
		public void StartOpensTheMainFormWithAllSevenControls()
		{
			using (MainForm form = new MainForm())
			{
				form.Show();
				Assert.Equal(7, form.Controls.Count);
				foreach (string name in new[] { "si", "gc", "b", "cPanel", "cMonthCalendar", "cPictureBox", "cCheckedListBox" })
				{
					// Field reads the form's private fields by name. Each one must be visible and
					// parented on the form.
					Control c = Field<Control>(form, name);
					Assert.True(c.Visible && form.Controls.Contains(c), name);
				}
				Assert.Equal("CaptionCheckedListBox", Field<CaptionCheckedListBox>(form, "cCheckedListBox").Caption);
			}
		}

		/// <summary>
		/// Packs every pixel's ARGB value row by row, so two renders can be compared with one
		/// Assert.Equal.
		/// </summary>
		static byte[] Pixels(Bitmap bmp)
		{
			byte[] all = new byte[bmp.Width * bmp.Height * 4];
			for (int y = 0, i = 0; y < bmp.Height; y++)
				for (int x = 0; x < bmp.Width; x++, i += 4)
					BitConverter.GetBytes(bmp.GetPixel(x, y).ToArgb()).CopyTo(all, i);
			return all;
		}

		[Fact]
		public void SystemIconDrawsEachStockIconStretchedAndFallsBackToApplication()
		{
			SystemIcon si = new SystemIcon();
			si.Size = new Size(64, 64);
			byte[] application = Pixels(Paint(si));
			si.Type = SystemIcon.IconType.Error;
			byte[] error = Pixels(Paint(si));
			Assert.NotEqual(application, error);
			// An undefined IconType must render exactly like the default Application icon.
			si.Type = (SystemIcon.IconType)99;
			Assert.Equal(application, Pixels(Paint(si)));
			Bitmap big = Paint(si);
			// A non-background pixel at x 60 of a 64-pixel control shows the icon is drawn across
			// the whole control.
			Assert.NotEqual(si.BackColor.ToArgb(), big.GetPixel(60, 32).ToArgb());
		}

		[Fact]
		public void GradientControlFillsFromForeColorToBackColorAndRepaintsOnResize()
		{
			GradientControl gc = new GradientControl();
			gc.Size = new Size(100, 40);
			gc.ForeColor = Color.Red;
			gc.BackColor = Color.Blue;
			Bitmap bmp = Paint(gc);
			// Horizontal mode runs ForeColor at the left to BackColor at the right.
			Assert.True(bmp.GetPixel(1, 20).R > 230 && bmp.GetPixel(98, 20).B > 230);
			gc.Mode = LinearGradientMode.Vertical;
			bmp = Paint(gc);
			Assert.True(bmp.GetPixel(50, 0).R > 230 && bmp.GetPixel(50, 39).B > 230);

			// Invalidate raises Invalidated only once a handle exists, so the handle is created
			// before resizing.
			IntPtr handle = gc.Handle;
			bool invalidated = false;
			gc.Invalidated += delegate { invalidated = true; };
			gc.Size = new Size(120, 40);
			Assert.True(invalidated);
		}

		[Fact]
		public void BevelDrawsEachShapeSunkenOrRaised()
		{
			Bevel b = new Bevel();
			b.Size = new Size(40, 20);
			int back = b.BackColor.ToArgb();
			// For each style and shape, the middle pixel of each edge tells which sides were
			// drawn. The center must stay the back color.
			foreach (Style style in new[] { Style.Lowered, Style.Raised })
			{
				b.Style = style;
				// The top edge of Box and Frame starts with ControlDark when lowered and
				// ControlLightLight when raised.
				Color first = style == Style.Lowered ? SystemColors.ControlDark : SystemColors.ControlLightLight;
				foreach (Shape shape in Enum.GetValues(typeof(Shape)))
				{
					b.Shape = shape;
					Bitmap bmp = Paint(b);
					int top = bmp.GetPixel(20, 0).ToArgb(), bottom = bmp.GetPixel(20, 19).ToArgb();
					int left = bmp.GetPixel(0, 10).ToArgb(), right = bmp.GetPixel(39, 10).ToArgb();
					bool all = shape == Shape.Box || shape == Shape.Frame;
					Assert.Equal(all || shape == Shape.TopLine, top != back);
					Assert.Equal(all || shape == Shape.BottomLine, bottom != back);
					Assert.Equal(all || shape == Shape.LeftLine, left != back);
					Assert.Equal(all || shape == Shape.RightLine, right != back);
					if (all)
						Assert.Equal(first.ToArgb(), top);
					Assert.Equal(back, bmp.GetPixel(20, 10).ToArgb());
				}
			}
		}

		[Fact]
		public void CaptionControlsSetStylesKeepTheCaptionAndStopCaptionDrags()
		{
			CaptionCheckedListBox c = new CaptionCheckedListBox();
			// CreateParams is protected, so it is read through reflection.
			PropertyInfo cp = typeof(Control).GetProperty("CreateParams", BindingFlags.NonPublic | BindingFlags.Instance);
			Func<CreateParams> p = () => (CreateParams)cp.GetValue(c, null);
			IntPtr handle = c.Handle;
			c.ToolWindow = true;
			// ToolWindow alone leaves the 0x80 tool-window extended style off. It shows up once
			// the caption is on.
			Assert.Equal(0, p().ExStyle & 0x80);
			// Each style property recreates the window, so the handle changes every time.
			Assert.NotEqual(handle, handle = c.Handle);
			c.ShowCaption = true;
			Assert.NotEqual(handle, handle = c.Handle);
			c.Sizable = true;
			Assert.NotEqual(handle, c.Handle);
			// 0x00C00000 is the caption style and 0x00040000 the sizing border.
			Assert.Equal(0x00C00000, p().Style & 0x00C00000);
			Assert.Equal(0x80, p().ExStyle & 0x80);
			Assert.Equal(0x00040000, p().Style & 0x00040000);

			c.Caption = "caption";
			Assert.Equal("caption", c.Caption);
			c.Caption = null;
			// A null caption reads back as an empty string.
			Assert.Equal("", c.Caption);

			// A non-client left-button press (0xA1) on the caption (hit code 2) has its hit code
			// rewritten to 1, the client area. This stops a caption drag.
			object[] args = { Message.Create(c.Handle, 0x00A1, new IntPtr(2), IntPtr.Zero) };
			MethodInfo wndProc = c.GetType().GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
			wndProc.Invoke(c, args);
			// Message is a struct, so the change made inside WndProc is read back from args[0].
			Assert.Equal(new IntPtr(1), ((Message)args[0]).WParam);
			// Another message whose WParam happens to be 2 (a character) passes unchanged.
			args[0] = Message.Create(c.Handle, 0x0102, new IntPtr(2), IntPtr.Zero);
			wndProc.Invoke(c, args);
			Assert.Equal(new IntPtr(2), ((Message)args[0]).WParam);
			c.Dragable = true;
			args[0] = Message.Create(c.Handle, 0x00A1, new IntPtr(2), IntPtr.Zero);
			wndProc.Invoke(c, args);
			// With Dragable set, the caption hit passes unchanged.
			Assert.Equal(new IntPtr(2), ((Message)args[0]).WParam);
		}
	}
}
