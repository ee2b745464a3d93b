/*
 * A WinForms control that shows 16-bit samples as a polyline centred vertically, redrawn on every
 * paint unless OwnerDraw is set. The Data setter stores the samples on the UI thread and repaints
 * at once. DrawBars offers a one-column-per-sample bar view. BorderStyle is turned into window
 * style bits through CreateParams, and UpdateStyles reapplies them.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Strings;

#endregion

namespace Dalretro.Audio {
    // Sound level meter
    [Description(
         "Sound level meter is a component that allows audio signal level to be viewed. The sound level meter draws a horizontal line across the middle of the screen from left to right. If the input sound level departs from zero, the line is deflected either upwards or downwards.")]
    [ToolboxBitmap(typeof(SoundLevelMeter), "Bitmap.SoundLevelMeter.ico")]
    public class SoundLevelMeter: Control {
        #region Fields

        /// <summary>
        /// When true, OnPaint skips the built-in drawing and leaves painting to Paint subscribers.
        /// </summary>
        private bool ownerDraw = false;
        /// <summary>
        /// Never null: SetData replaces null with an empty array.
        /// </summary>
        private short[] data = new short[0];
        private BorderStyle borderStyle;

        #endregion

        #region Constructors

        /// <summary>
        /// User painting with double buffering avoids flicker, and ResizeRedraw repaints on every
        /// resize. Setting BorderStyle here differs from the field's default, so the style update
        /// runs.
        /// </summary>
        public SoundLevelMeter() {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            BorderStyle = BorderStyle.Fixed3D;
            BackColor = Color.Black;
            ForeColor = Color.Lime;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The scale is 65536, so a full-scale sample swings about half the height. With height
        /// 100, a sample of 32767 maps to y = 50 - 49 = 1. X advances by width divided by count
        /// when the width exceeds the count, else by 1, and the last point is pinned to the right
        /// edge. For example, 100 samples in 400 pixels put points at 0, 4, up to 392, then the
        /// last at 400.
        /// </summary>
        private void DrawWave(Graphics graphics, Rectangle bounds, short[] samples) {
            graphics.Clear(BackColor);
            Pen pen = new Pen(ForeColor, 1);
            int height = bounds.Height;
            int middle = height/2;
            // A polyline takes two points at least, so a single sample draws the centre line too.
            if (samples.Length < 2) {
                this.DrawCenterLine(graphics, pen, bounds.Width, middle);
            } else {
                int range = 32*2048;
                Point[] points = new Point[samples.Length];
                int step = bounds.Width > data.Length ? bounds.Width/data.Length : 1;
                for (int index = 0; index < data.Length; index++) {
                    int y = middle - height*data[index]/range;
                    int x = index < data.Length - 1 ? step*index : bounds.Width;
                    points[index] = new Point(x, y);
                }
                graphics.DrawLines(pen, points);
            }
            pen.Dispose();
        }

        private void DrawCenterLine(Graphics graphics, Pen pen, int width, int middle) {
            graphics.DrawLine(pen, 0, middle, width, middle);
        }

        /// <summary>
        /// Each sample becomes a 1-pixel-wide bar at x = index, reaching amplitude pixels above and
        /// below the middle. With height 100, a sample of -16384 gives amplitude 25, a bar from 25
        /// to 75. Samples past the width fall outside the control.
        /// </summary>
        private void DrawBars(Graphics graphics, Rectangle bounds, short[] samples) {
            graphics.Clear(BackColor);
            Pen pen = new Pen(ForeColor, 1);
            int height = bounds.Height;
            int middle = height/2;
            if (samples.Length == 0) {
                this.DrawCenterLine(graphics, pen, bounds.Width, middle);
            } else {
                int range = 32*2048;
                Rectangle[] bars = new Rectangle[samples.Length];
                for (int index = 0; index < samples.Length; index++) {
                    int amplitude = height*Math.Abs(samples[index])/range;
                    int top = middle - amplitude;
                    bars[index] = new Rectangle(index, top, 1, amplitude*2);
                }
                graphics.FillRectangles(new SolidBrush(pen.Color), bars);
            }
        }

        #endregion

        /// <summary>
        /// base.OnPaint raises the Paint event after the built-in drawing, so owner drawing happens
        /// there.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe) {
            if (!ownerDraw) {
                this.DrawWave(pe.Graphics, ClientRectangle, data);
            }
            base.OnPaint(pe);
        }

        /// <summary>
        /// Changing it does not repaint; it takes effect at the next paint.
        /// </summary>
        public bool OwnerDraw {
            get {
                return this.ownerDraw;
            }
            set {
                this.ownerDraw = value;
            }
        }

        // This property is being used for light designer support
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public short[] Data {
            // Returns the stored array itself, so a caller's later changes to it show at the next
            // repaint.
            get {
                return data;
            }
            set {
                this.SetData(value);
            }
        }

        #region Private Methods

        private delegate void SetDataHandler(short[] samples);

        /// <summary>
        /// Off the UI thread, Invoke re-runs this method on that thread and blocks the caller until
        /// it finishes. Refresh then repaints synchronously.
        /// </summary>
        private void SetData(short[] samples) {
            if (InvokeRequired) {
                SetDataHandler handler = new SetDataHandler(this.SetData);
                Invoke(handler, new object[] { samples });
            } else {
                data = samples;
                if (data == null) {
                    data = new short[] { };
                }
                Refresh();
            }
        }

        #endregion

        /// <summary>
        /// An unchanged value returns early; an undefined enum value throws
        /// InvalidEnumArgumentException.
        /// </summary>
        [Description("Gets or sets the border style for the control.")]
        [DefaultValue(BorderStyle.Fixed3D)]
        public BorderStyle BorderStyle {
            get {
                return borderStyle;
            }
            set {
                if (borderStyle == value) return;

                if (!Enum.IsDefined(typeof(BorderStyle), value))
                {
                    throw new InvalidEnumArgumentException(StringTable.Text225(), (int)value, typeof(BorderStyle));
                }

                borderStyle = value;
                UpdateStyles();
            }
        }

        /// <summary>
        /// Both border bits, 512 in ExStyle and 8388608 in Style, are cleared first, since -513 and
        /// -8388609 are their complements. Then at most one is set to match borderStyle, and None
        /// leaves both clear.
        /// </summary>
        protected override CreateParams CreateParams {
            get {
                CreateParams createParams = base.CreateParams;
                createParams.ExStyle |= 0x10000;
                createParams.ExStyle &= -513;
                createParams.Style &= -8388609;

                switch (borderStyle) {
                    case BorderStyle.FixedSingle: {
                            createParams.Style |= 8388608;
                            break;
                        }
                    case BorderStyle.Fixed3D: {
                            createParams.ExStyle |= 512;
                            break;
                        }
                }

                return createParams;
            }
        }
    }
}
