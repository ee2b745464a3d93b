/*
 * Tests the label demo. Form1 is shown with its about box auto-closed, and the tests check the
 * label picker, the property grid and the menus. Labels are also painted off screen, and the
 * positions of the face, shadow and highlight colours in the pixels are compared. Further tests
 * cover how the style presets rewrite the four offsets, and how the link mode changes the cursor
 * and reports an open call on native standard error.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Dalretro.Windows.Forms.Labels;
using Xunit;
using static Dalretro.Tests.Helpers;

namespace Dalretro.Tests
{
	public class LabelsTests
	{
		/// <summary>
		/// The large bold font gives glyphs many pixels to measure. The back colour (1,2,3) differs
		/// from every colour the tests search for, so background never counts as a match.
		/// </summary>
		static T Label<T>(string text) where T : SolidLabel, new()
		{
			T l = new T();
			l.Font = new Font(FontFamily.GenericSansSerif, 28F, FontStyle.Bold);
			l.Size = new Size(120, 60);
			l.BackColor = Color.FromArgb(1, 2, 3);
			l.ForeColor = Color.Black;
			l.Text = text;
			return l;
		}

		[Fact]
		public void StartShowsAboutFirstThenListsEveryLabelChild()
		{
			using (Form1 form = new Form1())
			{
				// The about box must be closed from Idle while Show runs. The count proves it
				// appeared exactly once.
				int[] about = CloseWhenShown("AboutBox");
				form.Show();
				Assert.Equal(1, about[0]);
				ComboBox combo = Field<ComboBox>(form, "comboBox1");
				// Checks the order of the first five picker entries, not just which entries are
				// present.
				Assert.Equal(new[] {
					"Dalretro.Windows.Forms.Labels.HatchLabel", "Dalretro.Windows.Forms.Labels.PathGradientLabel",
					"Dalretro.Windows.Forms.Labels.GradientLabel", "Dalretro.Windows.Forms.Labels.ImageLabel",
					"Dalretro.Windows.Forms.Labels.SolidLabel" },
					new[] { 0, 1, 2, 3, 4 }.Select(i => combo.Items[i].ToString()));
			}
		}

		[Fact]
		public void ChoosingALabelPutsItInTheGridWhereEditsReachTheLabel()
		{
			using (Form1 form = new Form1())
			{
				CloseWhenShown("AboutBox");
				form.Show();
				ComboBox combo = Field<ComboBox>(form, "comboBox1");
				PropertyGrid grid = Field<PropertyGrid>(form, "propertyGrid1");
				SolidLabel cl = Field<SolidLabel>(form, "cl");
				// The last entry is the plain SolidLabel, and the grid must show that very
				// instance.
				combo.SelectedIndex = combo.Items.Count - 1;
				Assert.Same(cl, grid.SelectedObject);
				// Sets the value through the property descriptor, the way the grid edits it. The
				// edit must reach the label and switch its style to Custom.
				TypeDescriptor.GetProperties(grid.SelectedObject)["ShadowColor"].SetValue(grid.SelectedObject, Color.Red);
				Assert.Equal(Color.Red, cl.ShadowColor);
				Assert.Equal(SolidLabel.Style.Custom, cl.StyleKind);
			}
		}

		[Fact]
		public void SolidLabelPaintsShadowHighlightAndFaceAtTheStyleOffsets()
		{
			// A single "I" gives one compact block of black face pixels.
			SolidLabel l = Label<SolidLabel>("I");
			Bitmap bmp = Paint(l);
			Rectangle face = Bounds(bmp, Color.Black), shadow = Bounds(bmp, Color.Gray), light = Bounds(bmp, Color.White);
			// The default Shadow preset puts a gray copy 2 pixels right and down. For example, a
			// face with Right 60 needs a shadow with Right 62.
			Assert.Equal(face.Right + 2, shadow.Right);
			Assert.Equal(face.Bottom + 2, shadow.Bottom);
			// The white highlight sits 1 pixel left of and above the face.
			Assert.Equal(face.Left - 1, light.Left);
			Assert.Equal(face.Top - 1, light.Top);

			// With the None style, neither extra layer may leave any pixel.
			l.StyleKind = SolidLabel.Style.None;
			bmp = Paint(l);
			Assert.Equal(Rectangle.Empty, Bounds(bmp, Color.Gray));
			Assert.Equal(Rectangle.Empty, Bounds(bmp, Color.White));
		}

		[Fact]
		public void BrushLabelsPaintTheirFacesWithTheirBrushes()
		{
			HatchLabel hatch = Label<HatchLabel>("W");
			// Without shadow or highlight, every coloured pixel comes from the face brush.
			hatch.StyleKind = SolidLabel.Style.None;
			hatch.ColorFrom = Color.Red;
			hatch.ColorTo = Color.Lime;
			Bitmap bmp = Paint(hatch);
			// Both hatch colours must appear somewhere in the face.
			Assert.True(Any(bmp, c => c.R > 200 && c.G < 64));
			Assert.True(Any(bmp, c => c.G > 200 && c.R < 64));

			GradientLabel gradient = Label<GradientLabel>("W");
			gradient.StyleKind = SolidLabel.Style.None;
			gradient.ColorFrom = Color.Red;
			gradient.ColorTo = Color.Blue;
			bmp = Paint(gradient);
			// The first non-background pixel from the top must lean red and the one from the
			// bottom must lean blue, so the gradient runs from ColorFrom at the top to ColorTo at
			// the bottom.
			Color top = Topmost(bmp, gradient.BackColor, true), bottom = Topmost(bmp, gradient.BackColor, false);
			Assert.True(top.R > top.B && bottom.B > bottom.R);

			PathGradientLabel path = Label<PathGradientLabel>("W");
			path.StyleKind = SolidLabel.Style.None;
			path.ColorFrom = Color.Red;
			path.ColorTo = Color.Blue;
			bmp = Paint(path);
			top = Topmost(bmp, path.BackColor, true);
			Assert.True(top.R > top.B);

			ImageLabel image = Label<ImageLabel>("W");
			image.StyleKind = SolidLabel.Style.None;
			// With no image, the face is still painted black.
			Assert.NotEqual(Rectangle.Empty, Bounds(Paint(image), Color.Black));
			Bitmap red = new Bitmap(4, 4);
			using (Graphics g = Graphics.FromImage(red))
				g.Clear(Color.Red);
			// Once an image is set, it fills the face instead of the fore colour, so black
			// disappears and red shows.
			image.Image = red;
			bmp = Paint(image);
			Assert.Equal(Rectangle.Empty, Bounds(bmp, Color.Black));
			Assert.NotEqual(Rectangle.Empty, Bounds(bmp, Color.Red));
		}

		static bool Any(Bitmap bmp, Func<Color, bool> match)
		{
			for (int y = 0; y < bmp.Height; y++)
				for (int x = 0; x < bmp.Width; x++)
					if (match(bmp.GetPixel(x, y)))
						return true;
			return false;
		}

		/// <summary>
		/// Scans whole rows, from the top or from the bottom, and returns the leftmost pixel that
		/// differs from the back colour. It returns the back colour itself when the bitmap holds
		/// nothing else.
		/// </summary>
		static Color Topmost(Bitmap bmp, Color back, bool fromTop)
		{
			for (int i = 0; i < bmp.Height; i++)
			{
				int y = fromTop ? i : bmp.Height - 1 - i;
				for (int x = 0; x < bmp.Width; x++)
					if (bmp.GetPixel(x, y).ToArgb() != back.ToArgb())
						return bmp.GetPixel(x, y);
			}
			return back;
		}

		[Fact]
		public void PresetsSetOffsetsAndAnyLaterChangeMakesTheStyleCustom()
		{
			SolidLabel l = new SolidLabel();
			Assert.Equal(SolidLabel.Style.Shadow, l.StyleKind);
			// The offsets are ordered highlight x, highlight y, shadow x, shadow y.
			Assert.Equal(new[] { -1, -1, 2, 2 }, new[] { l.HighLightHorizontalSize, l.HighLightVerticalSize, l.ShadowHorizontalSize, l.ShadowVerticalSize });

			l.StyleKind = SolidLabel.Style.Raised;
			Assert.Equal(new[] { -1, -1, 0, 0 }, new[] { l.HighLightHorizontalSize, l.HighLightVerticalSize, l.ShadowHorizontalSize, l.ShadowVerticalSize });
			l.StyleKind = SolidLabel.Style.Lowered;
			Assert.Equal(new[] { 1, 1, 0, 0 }, new[] { l.HighLightHorizontalSize, l.HighLightVerticalSize, l.ShadowHorizontalSize, l.ShadowVerticalSize });

			// A colour change leaves the preset alone.
			l.ShadowColor = Color.Gray;
			Assert.Equal(SolidLabel.Style.Lowered, l.StyleKind);
			// Any offset change turns the style into Custom.
			l.ShadowVerticalSize = 5;
			Assert.Equal(SolidLabel.Style.Custom, l.StyleKind);
			// Choosing Custom keeps the current offsets rather than resetting them.
			l.StyleKind = SolidLabel.Style.Custom;
			Assert.Equal(5, l.ShadowVerticalSize);

			l.HighLightColor = Color.Yellow;
			// None zeroes all four offsets but keeps the colours.
			l.StyleKind = SolidLabel.Style.None;
			Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { l.HighLightHorizontalSize, l.HighLightVerticalSize, l.ShadowHorizontalSize, l.ShadowVerticalSize });
			Assert.Equal(Color.Yellow, l.HighLightColor);
		}

		[Fact]
		public void LinkLabelSetsTheHandCursorAndOpensItsLinkOnClick()
		{
			SolidLabel l = new SolidLabel();
			int clicks = 0;
			l.Click += delegate { clicks++; };
			Call(l, typeof(Control), "OnMouseHover", EventArgs.Empty);
			// A plain label raises Click but writes nothing to native standard error.
			Assert.Equal("", NativeStandardError(() => Call(l, typeof(Control), "OnClick", EventArgs.Empty)));
			Assert.NotEqual(Cursors.Hand, l.Cursor);

			l.IsLinkLabel = true;
			l.Link = "http://localhost/";
			Call(l, typeof(Control), "OnMouseHover", EventArgs.Empty);
			// In link mode, a click reports the open call with the link on native standard error,
			// and the test compares that exact text.
			Assert.Equal("ShellExecute: open http://localhost/\n",
				NativeStandardError(() => Call(l, typeof(Control), "OnClick", EventArgs.Empty)));
			Assert.Equal(Cursors.Hand, l.Cursor);
			// Both clicks raised Click, in plain and in link mode.
			Assert.Equal(2, clicks);
		}

		[Fact]
		public void HelpAboutOpensTheAboutBoxAndFileExitCloses()
		{
			// There is no using block, because File Exit is expected to dispose the form.
			Form1 form = new Form1();
			CloseWhenShown("AboutBox");
			form.Show();
			// A second closer is needed because the first one unsubscribes after closing the
			// startup about box.
			int[] about = CloseWhenShown("AboutBox");
			Field<MenuItem>(form, "menuItem4").PerformClick();
			Assert.Equal(1, about[0]);
			Field<MenuItem>(form, "menuItem2").PerformClick();
			Assert.True(form.IsDisposed);
		}
	}
}
