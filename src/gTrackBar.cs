/*
 * Draws a horizontal value picker: a slider between two child gButtons that step the value down or
 * up by one. The value stays clamped to min and max by every setter and handler. Each of these
 * calls UpdateValueBtn to recompute the slider's position and width and repaint. Mouse drags with
 * the left button and mouse releases map the pointer's x position to a value through UpdatePos.
 * Layout sizes and places the buttons and runs on construction and on every resize.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace UniverseConquest2
{
    class gTrackBar : Control
    {
        gButton downBtn;
        gButton upBtn;

        int min;
        int max;
        int value;

        Font font;

        int sliderPos;
        int sliderWidth;

        SolidBrush blue_brush;
        SolidBrush lightblue_brush;
        Pen wheat_pen;

        /// <summary>
        /// Multiplies the 26-pixel button width and 12-pixel minimum slider width; SetScaleFactor
        /// does not relayout, so the new value takes effect at the next Layout, such as on resize.
        /// </summary>
        private int scale_factor = 1;

        public void SetScaleFactor(int s)
        {
            scale_factor = s;
        }

        public gTrackBar() :
            base()
        {
            downBtn = new gButton();
            downBtn.Text = "<<";
            upBtn = new gButton();
            upBtn.Text = ">>";

            this.Controls.Add(upBtn);
            this.Controls.Add(downBtn);

            min = 0;
            value = 1;
            max = 10;

            upBtn.Click += new EventHandler( upBtn_Click );
            downBtn.Click += new EventHandler( downBtn_Click );

            font = new Font("UC2Font", 13, FontStyle.Regular);

            blue_brush = new SolidBrush(Color.FromArgb(20, 20, 50));
            lightblue_brush = new SolidBrush(Color.FromArgb(50, 50, 200));
            wheat_pen = new Pen(Color.Wheat);

            Layout();                
        }

        public void SetMinMax(int m, int m2)
        {
            min = m;
            max = m2;
            // Equal bounds are widened by one, so SetMinMax(5,5) gives a 5 to 6 range; the current
            // value is then clamped into the new range.
            if (min == max)
            {
                max = min + 1;
            }

            if (value < min)
            {
                value = min;
            }
            if (value > max)
            {
                value = max;
            }                        

            UpdateValueBtn();
            this.Invalidate();
        }

        public void SetValue( int val )
        {
            if (val >= min && val <= max)
            {
                value = val;
            }
            if (val > max)
            {
                value = max;
            }
            if (val < min)
            {
                value = min;
            }
            UpdateValueBtn();
        }
        
        public void upBtn_Click(Object sender, EventArgs e)
        {
            value++;
            if (value > max)
            {
                value = max;
            }

            UpdateValueBtn();
            this.Invalidate();
        }

        public void downBtn_Click(Object sender, EventArgs e)
        {
            value--;
            if (value < min)
            {
                value = min;
            }

            UpdateValueBtn();
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(blue_brush, new Rectangle(0, 0, ClientSize.Width, ClientSize.Height));
            e.Graphics.FillRectangle(lightblue_brush, new Rectangle(sliderPos, 0, sliderWidth, ClientSize.Height));
            e.Graphics.DrawRectangle(wheat_pen, new Rectangle(sliderPos, 0, sliderWidth, ClientSize.Height-1));
            
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            e.Graphics.DrawString(value.ToString(), font,
                                        Brushes.White,
                                        new Rectangle(0, 0, ClientSize.Width, ClientSize.Height),
                                        sf);
            sf.Dispose();
        }

        /// <summary>
        /// OnPaint fills the whole client area, so no separate background pass is done.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnResize(EventArgs e)
        {
            Layout();
        }

        public int GetValue()
        {
            return value;
        }

        public void UpdatePos(MouseEventArgs e)
        {
            // Track width excludes both buttons; v counts values, so 0 to 10 gives 11. With Width
            // 200 and 26-pixel buttons, w is 148, and e.X 100 gives m_pos 74, perc 0.5 and value
            // 5.
            double w = this.Width - upBtn.Width - downBtn.Width;
            int v = max - min + 1;

            int m_pos = e.X - downBtn.Width;
            // At or past the up button the position snaps to the track end, giving np equal to v,
            // which the clamp below turns into max.
            if (e.X >= this.ClientSize.Width - upBtn.Width)
            {
                m_pos = (int)w;
            }

            // Over the down button the pointer is ignored and the value is left as it was.
            if (m_pos < 0)
            {
                return;
            }

            double perc = m_pos / w;            
            int np = (int)(v * perc);
            
            value = np + min;
            if (value > max)
            {
                value = max;
            }
            if (value < min)
            {
                value = min;
            }

            UpdateValueBtn();
            this.Invalidate();
        }

        /// <summary>
        /// Only a drag with the left button held moves the slider; a click sets it in OnMouseUp.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                UpdatePos(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            UpdatePos(e);
        }

        public void Layout()
        {
            int w;
            int h;

            w = this.ClientSize.Width;
            h = this.ClientSize.Height;

            downBtn.Size = new Size(26 * scale_factor, h);
            upBtn.Size = new Size(26 * scale_factor, h);

            downBtn.Location = new Point(0, 0);
            upBtn.Location = new Point(w - upBtn.Width, 0);

            UpdateValueBtn();
        }

        public void UpdateValueBtn()
        {
            double n_values;

            // Position is computed from the true slice before it is widened, so narrow slices
            // still place the slider proportionally; a 148-pixel track with 11 values gives slice
            // 13.45, and value 5 gives pos 67.3, sliderPos 93 and width 13.
            double w = this.ClientSize.Width - upBtn.Width - downBtn.Width;            
            n_values = max - min+1;
            double slice = w / n_values;

            double pos = (value - min) * slice;

            // Enforces a minimum grab width; with 100 values on a 148-pixel track the slice of
            // 1.48 becomes 12 at scale 1.
            if (slice < 12*scale_factor)
            {
                slice = 12*scale_factor;
            }

            sliderWidth = (int)slice;
            sliderPos = (int)(pos + downBtn.Width);

            if (sliderPos < downBtn.Width)
            {
                sliderPos = downBtn.Width;
            }
            // The maximum value is pinned flush against the up button, which also keeps a widened
            // slider from overlapping it.
            if (sliderPos > this.ClientSize.Width - upBtn.Width || value == max)
            {
                sliderPos = this.ClientSize.Width - upBtn.Width - sliderWidth;
            }

            this.Invalidate();            
        }
    }
}
