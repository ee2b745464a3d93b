/*
 * Draws the label text three times to fake depth: a shadow copy, then a highlight copy, then the
 * face on top, each shifted by its own pixel offset. Offsets and colors are set either one at a
 * time, which marks the style Custom, or all together by choosing a preset StyleKind. Subclasses
 * change only how the face is filled, by overriding DrawFace. In link mode, a click passes the
 * Link string to a shell call.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalretro.Windows.Forms.Labels
{
	/// <summary>
	/// SolidLabel Class. Allow draw HighLight and Shadow. 
    /// Also it can act as a link label and supports predefined styles.
	/// </summary>
    [System.Drawing.ToolboxBitmap(typeof(SolidLabel),"Bitmap.SolidLabel.bmp" ) ]
    [CLSCompliant(true)]
    public class SolidLabel : System.Windows.Forms.Label
	{
        /// <summary>
        /// These defaults equal the Shadow preset, which matches the initial _StyleKind.
        /// </summary>
        private Color _HighLightColor = Color.White;
        private int   _HighLightHorizontalSize = -1;
        private int   _HighLightVerticalSize = -1;
        private Color _ShadowColor = Color.Gray;
        private int   _ShadowHorizontalSize = 2;
        private int   _ShadowVerticalSize = 2;
        private Style _StyleKind = Style.Shadow;
                
        public SolidLabel(): base(){}
        
        protected override void OnPaint(PaintEventArgs pe)
        {
			// The rectangle is shifted cumulatively, so each Offset undoes the one before it. With
			// the Shadow defaults: shift by (2,2) and draw the shadow; shift by (-3,-3) to (-1,-1)
			// and draw the highlight; shift by (1,1) back to (0,0) and draw the face. Later passes
			// paint over earlier ones, so the face is always on top. base.OnPaint is not called,
			// so these passes are the only text drawn.
			Rectangle rect =  base.ClientRectangle;
			rect.Offset(_ShadowHorizontalSize, _ShadowVerticalSize);
			DrawText(pe.Graphics, _ShadowColor, rect);
			rect.Offset(_HighLightHorizontalSize - _ShadowHorizontalSize, _HighLightVerticalSize - _ShadowVerticalSize);
			DrawText(pe.Graphics, _HighLightColor, rect);
			rect.Offset(-_HighLightHorizontalSize, -_HighLightVerticalSize);
			DrawFace(pe.Graphics, this.ForeColor, rect);
		}

		/// <summary>Draw  text</summary>
		/// <param name="g"> A Graphics for drawing. </param>
		/// <param name="c"> A Color for Brush color. </param>
		/// <param name="r">  A Rectangle area for drawing. </param>
		protected void DrawText(Graphics g, Color c, Rectangle r)
		{
			// A new brush is made for each pass and disposed by the using block. Text and Font are
			// read at draw time.
			using (SolidBrush brush = new SolidBrush(c))
				g.DrawString(this.Text, this.Font, brush, r);
		}

		/// <summary>Draw face of label</summary>
		/// <param name="g"> A Graphics for drawing. </param>
		/// <param name="c"> A Color for Brush color. </param>
		/// <param name="r">  A Rectangle area for drawing. </param>
		protected virtual void DrawFace(Graphics g, Color c, Rectangle r)
		{
			// The default face is plain text in ForeColor. Derived labels override this to use
			// other brushes.
			DrawText(g, c, r);
		}

        #region Properties
        /// <summary>
        /// Each setter ignores equal values. Otherwise it stores the value and calls
        /// ChangeStyleKind, which switches the style to Custom and repaints. The Repaint refresh
        /// attribute makes a PropertyGrid redraw the other properties, so the displayed StyleKind
        /// updates too.
        /// </summary>
        [System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), System.ComponentModel.Description("Highlight color")]
        public Color HighLightColor
        {
            get { return _HighLightColor; }
            set
            {
                if (_HighLightColor != value)
                {
                    _HighLightColor = value;
                    ChangeStyleKind();
                }
            }
        }
        
        [System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), System.ComponentModel.Description("HighLight horizontal indent")]
        public int HighLightHorizontalSize
        {
            get { return _HighLightHorizontalSize; }
            set
            {
                if (_HighLightHorizontalSize != value)
                {
                    _HighLightHorizontalSize = value;
                    ChangeStyleKind();
                }
            }
        }

        [System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), System.ComponentModel.Description("HighLight vertical indent")]
        public int HighLightVerticalSize
        {
            get { return _HighLightVerticalSize; }
            set
            {
                if (_HighLightVerticalSize != value)
                {
                    _HighLightVerticalSize = value;
                    ChangeStyleKind();
                }
            }
        }

        [System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), System.ComponentModel.Description("Shadow color")]
        public Color ShadowColor
        {
            get { return _ShadowColor; }
            set
            {
                if (_ShadowColor != value)
                {
                    _ShadowColor = value;
                    ChangeStyleKind();
                }
            }
        }

        [System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), System.ComponentModel.Description("Shadow horizontal indent.")]
        public int ShadowHorizontalSize
        {
            get { return _ShadowHorizontalSize; }
            set
            {
                if (_ShadowHorizontalSize != value)
                {
					_ShadowHorizontalSize = value;
					ChangeStyleKind();
                }
            }
        }
		
        [System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), System.ComponentModel.Description("Shadow vertical indent.")]
        public int ShadowVerticalSize
        {
            get { return _ShadowVerticalSize; }
            set
            {
                if (_ShadowVerticalSize != value)
                {
					_ShadowVerticalSize = value;
					ChangeStyleKind();
                }
            }
        }
		
        public enum Style { None, Shadow, Raised, Lowered, Custom, }

		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), System.ComponentModel.Description("Predefines styles for Label.")]
		public Style StyleKind
		{
			get {return _StyleKind;}
			set
			{
				if (_StyleKind != value)
				{
					_StyleKind = value;
					// Backing fields are written directly because the property setters would call
					// ChangeStyleKind and immediately turn the style back to Custom.
					switch (_StyleKind)
					{
						// In Raised, the shadow sits under the face at (0,0), where the face hides
						// it, and the highlight is one pixel up and left. Lowered moves the
						// highlight one pixel down and right instead.
						case Style.Raised:
							_HighLightColor = Color.White;
							_HighLightHorizontalSize = -1;
							_HighLightVerticalSize = -1;
							_ShadowColor = Color.Gray;
							_ShadowHorizontalSize = 0;
							_ShadowVerticalSize = 0;
							break;
						case Style.Lowered:
							_HighLightColor = Color.White;
							_HighLightHorizontalSize = 1; 
							_HighLightVerticalSize = 1;
							_ShadowColor = Color.Gray;
							_ShadowHorizontalSize = 0; 
							_ShadowVerticalSize = 0;
							break;
						case Style.Shadow:
							_HighLightColor = Color.White;
							_HighLightHorizontalSize = -1; 
							_HighLightVerticalSize = -1;
							_ShadowColor = Color.Gray;
							_ShadowHorizontalSize = 2; 
							_ShadowVerticalSize = 2;
							break;
						// None zeroes every offset but keeps the colors, so all three passes land
						// on the same spot. Custom matches no case: it only stores the value and
						// repaints, leaving the fields as they are.
						case Style.None:
							_HighLightHorizontalSize = 0;
							_HighLightVerticalSize = 0;
							_ShadowHorizontalSize = 0;
							_ShadowVerticalSize = 0;
							break;
					}
					Invalidate();
				}
			}
		}
		
		/// <summary>function change property StyleKind, if this item is not Custom.</summary>
		protected void ChangeStyleKind()
		{
			// Any single change marks the style Custom, even one that happens to match a preset.
			// Writing the field bypasses the StyleKind setter, so no preset is applied here.
			if (_StyleKind != Style.Custom)
				_StyleKind = Style.Custom;
			Invalidate();			
		}
		
		private bool _IsLinkLabel = false;
		[System.ComponentModel.Description("Defines if this Label is LinkLabel.")]
		public bool IsLinkLabel
		{
			get {return _IsLinkLabel;}
			set {_IsLinkLabel = value;}
		}
		
		protected override void OnMouseHover(EventArgs e)
		{
			// The cursor is set only here, on hover, and only when link mode is on.
			if (_IsLinkLabel)
				Cursor = System.Windows.Forms.Cursors.Hand;
			base.OnMouseHover (e);
		}
		
		private string _Link = "";
		
		[System.ComponentModel.Description("")]
		public string Link
		{
			get {return _Link;}
			set {_Link = value;}
		}
		
		protected override void OnClick(EventArgs e)
		{
			// In link mode, the Link string, which defaults to empty, goes to WinApi.ShellExecute
			// with the "open" verb. base.OnClick runs afterward in either case, so Click handlers
			// still fire.
			if (_IsLinkLabel)
				WinApi.ShellExecute(0, "open", _Link, "", "", 
									WinApi.ShowCommands.SW_SHOWNORMAL);
			base.OnClick (e);
		}
        
		#endregion
	}
}
