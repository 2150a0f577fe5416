/*
 * Shows the end-of-game screen: a headline naming the winner over a background image, then a
 * three-column table of name, ships built and planets conquered. Callers hand in the winner
 * through SetWinnerName and the table strings through SetGameInfo before the form paints. OnPaint
 * reads both, plus UniverseForm's scale factor. Painting is fully custom: OnPaintBackground does
 * nothing and OnResize only invalidates, so each paint fills the whole client area itself.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

namespace UniverseConquest2
{
	public class FinishGame : System.Windows.Forms.Form
	{
		private Font gameFont = null, smallFont = null;
		List<string> strList;
		private Bitmap backgroundBitmap;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu menu;
		private System.Windows.Forms.MenuItem menuBlank;
		private System.Windows.Forms.MenuItem menuClose;
		private int scale_factor = 1;
		private string winner_name = "";
		
		public FinishGame()
		{
			InitializeComponent();
			// Width and Height here are the client-area properties declared below, so the doubled
			// scale applies once either client dimension exceeds 400 pixels.
			if( this.Width>400 || this.Height>400 ) scale_factor = 2;
			gameFont = new System.Drawing.Font( "uc2font", 16, FontStyle.Regular );
			smallFont = new System.Drawing.Font( "uc2font", 11, FontStyle.Regular );
			// The background image is loaded once from UniverseForm's data directory and held
			// until Dispose.
			backgroundBitmap = new Bitmap( UniverseForm.GetInstance().GetDataDir()+"form_back.jpg" );
		}

		~FinishGame()
		{
			if( backgroundBitmap != null ) backgroundBitmap.Dispose();
		}

		/// <summary>
		/// Layout and drawing use the client area, so Width and Height hide the outer size.
		/// </summary>
		public new int Width
		{
			get { return this.ClientSize.Width; }
		}

		public new int Height
		{
			get { return this.ClientSize.Height; }
		}

		public void SetWinnerName( string s )
		{
			winner_name = s;
		}
		
		protected override void OnResize( EventArgs e )
		{
			this.Invalidate();
		}
		
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// The list is read in groups of three strings per row: name, ships built, planets
		/// conquered. It must be set before the first paint, because OnPaint iterates it without a
		/// null check.
		/// </summary>
		public void SetGameInfo( List<string> sl )
		{
			strList = sl;
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.FillRectangle( Brushes.Black, new Rectangle( 0, 0, this.Width, this.Height ) );
			int w = backgroundBitmap.Width;
			int h = backgroundBitmap.Height;
			int nw = w;
			int nh = h;
			// When UniverseForm's scale factor is 1, the image is drawn at half its pixel size, so
			// a 480x640 bitmap covers 240x320. In portrait the image starts 25 pixels times that
			// factor lower.
			if( UniverseForm.GetInstance().GetScaleFactor()==1 )
			{
				nw = w/2;
				nh = h/2;
			}
			int ny = 0;
			if( this.Height>this.Width )
			ny = 25*UniverseForm.GetInstance().GetScaleFactor();
			g.DrawImage( backgroundBitmap, new Rectangle( 0, ny, nw, nh ), new Rectangle( 0, 0, w, h ), GraphicsUnit.Pixel );
			

			StringFormat drawFormat = new StringFormat();
			drawFormat.Alignment = StringAlignment.Center;
			e.Graphics.DrawString( "Mighty "+winner_name+" conquered the galaxy!", gameFont, Brushes.Orange,
			                      new RectangleF( 0, 20, this.Width, 100 ), drawFormat );
			
			int k=1;
			
			// k doubles vertical spacing on large client areas: with k=2 the headers sit at Y=140,
			// the first row at Y=240, and rows are 28 pixels apart.
			if( this.Width>400 || this.Height>400 ) k=2;
			
			int Y = 70*k;
			e.Graphics.DrawString( "Name: ", smallFont, Brushes.LightBlue, new Rectangle( 5, Y+10, this.Width, 60 ) );
			e.Graphics.DrawString( "Ships\nbuilt:", smallFont, Brushes.LightBlue, new Rectangle( (int)(this.Width*0.4), Y, this.Width, 60 ) );
			e.Graphics.DrawString( "Planets\nconquered:", smallFont, Brushes.LightBlue, new Rectangle( (int)(this.Width*0.67), Y, this.Width, 60 ) );
			
			int color = 0;
			int n = 0;
			Y += 50*k;
			// n%3 picks the column, and only the third entry of a triple advances the row and the
			// colour, so a row's three entries share one colour. Colour indexes past 9 match no
			// case and stay green.
			foreach( string s in strList )
			{
				Color c = Color.Green;
				if( color==0 ) c = Color.Green;
				if( color==1 ) c = Color.Red;
				if( color==2 ) c = Color.Blue;
				if( color==3 ) c = Color.Yellow;
				if( color==4 ) c = Color.Violet;
				if( color==5 ) c = Color.Gray;
				if( color==6 ) c = Color.DarkRed;
				if( color==7 ) c = Color.LightBlue;
				if( color==8 ) c = Color.Orange;
				if( color==9 ) c = Color.LightGray;
				SolidBrush cb = new SolidBrush( c );
				
				if( n%3==0 )
				e.Graphics.DrawString( s, smallFont, cb, new Rectangle( 5, Y, this.Width, 40 ) );
				
				if( n%3==1 )
				e.Graphics.DrawString( s, smallFont, cb, new Rectangle( (int)(this.Width*0.4), Y, this.Width, 40 ) );

				if( n%3==2 )
				{
				e.Graphics.DrawString( s, smallFont, cb, new Rectangle( (int)(this.Width*0.78), Y, this.Width, 40 ) );
				color++;
				Y += 14*k;
				}
				n++;
				cb.Dispose();
			}
			drawFormat.Dispose();
		}

		private void menuClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			if( disposing )
			{
				if( backgroundBitmap != null ) backgroundBitmap.Dispose();
				if( gameFont != null ) gameFont.Dispose();
				if( smallFont != null ) smallFont.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.menu = new System.Windows.Forms.MainMenu();
			this.menuBlank = new System.Windows.Forms.MenuItem();
			this.menuClose = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			this.menu.MenuItems.Add( this.menuBlank );
			this.menu.MenuItems.Add( this.menuClose );
			this.menuBlank.Text = " ";
			this.menuClose.Text = "Close";
			this.menuClose.Click += new System.EventHandler( this.menuClose_Click );
			this.AutoScaleDimensions = new System.Drawing.SizeF( 96F, 96F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size( 240, 294 );
			this.Location = new System.Drawing.Point( 0, 0 );
			this.Menu = this.menu;
			this.Name = "FinishGame";
			this.Text = "FinishGame";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout( false );
		}

	}
}
