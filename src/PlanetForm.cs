/*
 * Shows the currently selected planet: its image, the player's planet count, ship and bonus stats,
 * and three upgrade buttons with previous and next navigation. The planet data lives in the array
 * from UniverseForm.GetPlanets(), indexed by GetSelectedPlanet(). The form itself keeps only the
 * image, the count and its controls. Starting an upgrade writes curr_upgrade and curr_progress
 * into the selected planet, and UpdateTextButtons then re-derives the button text and enabled
 * state from those fields. Callers must set the image and count before the first paint, and
 * navigation reloads the image and refreshes the buttons.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace UniverseConquest2
{
	public class PlanetForm : System.Windows.Forms.Form
	{
		private int planet_image;
		private Bitmap backBitmap = null;
		private Font bigFont = null, mediumFont = null; 
		private gButton nextPlanet = null;
		private gButton prevPlanet = null;
		private gButton upgradeProductionBtn = null;
		private gButton upgradeSpeedBtn = null;
		private gButton upgradeDefenceBtn = null;
		private int planet_count;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu menu;
		private System.Windows.Forms.MenuItem menuBlank;
		private System.Windows.Forms.MenuItem menuClose;
		/// <summary>
		/// Copied once from UniverseForm in the constructor; it multiplies button sizes and layout
		/// margins.
		/// </summary>
		private int scale_factor = 1;
		private SolidBrush yellow_brush = new SolidBrush( Color.Yellow );
		private SolidBrush wheat_brush = new SolidBrush( Color.Wheat );
		
		public PlanetForm()
		{
			InitializeComponent();
			
			this.BackColor = Color.Black;

			scale_factor = UniverseForm.GetInstance().GetScaleFactor();

			bigFont = new Font( "uc2font", 22, FontStyle.Regular );
			mediumFont = new Font( "uc2font", 13, FontStyle.Regular );

			nextPlanet = new gButton();
			nextPlanet.Size = new Size( 110*scale_factor, 30*scale_factor );
			nextPlanet.Text = "Next planet";
			nextPlanet.Click += new System.EventHandler( nextPlanetClick );
			this.Controls.Add( this.nextPlanet );

			prevPlanet = new gButton();
			prevPlanet.Size = new Size( 110*scale_factor, 30*scale_factor );
			prevPlanet.Text = "Prev planet";
			prevPlanet.Click += new System.EventHandler( prevPlanetClick );
			this.Controls.Add( this.prevPlanet );

			upgradeProductionBtn = new gButton();
			upgradeProductionBtn.Size = new Size( 90*scale_factor, 30*scale_factor );
			upgradeProductionBtn.Text = "Upgrade";
 			upgradeProductionBtn.Click += new System.EventHandler( upgradeProductionBtnClick );
			this.Controls.Add( upgradeProductionBtn );
			
			upgradeSpeedBtn = new gButton();
			upgradeSpeedBtn.Size = new Size( 90*scale_factor, 30*scale_factor );
			upgradeSpeedBtn.Text = "Upgrade";
 			upgradeSpeedBtn.Click += new System.EventHandler( upgradeSpeedBtnClick );
			this.Controls.Add( upgradeSpeedBtn );
			
			upgradeDefenceBtn = new gButton();
			upgradeDefenceBtn.Size = new Size( 90*scale_factor, 30*scale_factor );
			upgradeDefenceBtn.Text = "Upgrade";
 			upgradeDefenceBtn.Click += new System.EventHandler( upgradeDefenceBtnClick );
			this.Controls.Add( upgradeDefenceBtn );

			// The buttons start disabled when the selected planet already has progress, but
			// UpdateTextButtons then decides again from curr_upgrade: if it is not 1, 2 or 3, all
			// three are re-enabled whatever the progress.
			int s = UniverseForm.GetInstance().GetSelectedPlanet();
			if( UniverseForm.GetInstance().GetPlanets()[s].curr_progress > 0 )
			{
				upgradeDefenceBtn.Enabled = false;
				upgradeProductionBtn.Enabled = false;
				upgradeSpeedBtn.Enabled = false;
			}
			
			UpdateTextButtons();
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

		/// <summary>
		/// Rebuilds the upgrade buttons from the selected planet's curr_upgrade: 1 is production, 2
		/// ship speed, 3 defence. The running upgrade shows curr_progress over its full length,
		/// which is that bonus level times two plus one; the other two show X. For example,
		/// production_bonus 2 with curr_progress 3 gives "Time: 3/5". While an upgrade runs, all
		/// three buttons are disabled, so only one can be started at a time here. Otherwise all
		/// three reset to "Upgrade" and are enabled.
		/// </summary>
		public void UpdateTextButtons()
		{
			int selected_planet = UniverseForm.GetInstance().GetSelectedPlanet();
			bool flag = false;
			
			if( UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_upgrade == 1 )
			{
				int n = UniverseForm.GetInstance().GetPlanets()[selected_planet].production_bonus*2+1;
				int c = UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_progress;
				upgradeProductionBtn.Text = "Time: "+c+"/"+n;
				upgradeSpeedBtn.Text = "X";
				upgradeDefenceBtn.Text = "X";
				flag = true;
			}
			
			if( UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_upgrade == 2 )
			{
				int n = UniverseForm.GetInstance().GetPlanets()[selected_planet].ship_speed_bonus*2+1;
				int c = UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_progress;
				upgradeProductionBtn.Text = "X";
				upgradeSpeedBtn.Text = "Time: "+c+"/"+n;
				upgradeDefenceBtn.Text = "X";
				flag = true;
			}
			
			if( UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_upgrade == 3 )
			{
				int n = UniverseForm.GetInstance().GetPlanets()[selected_planet].defence*2+1;
				int c = UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_progress;
				upgradeProductionBtn.Text = "X";
				upgradeSpeedBtn.Text = "X";
				upgradeDefenceBtn.Text = "Time: "+c+"/"+n;
				flag = true;
			}
			
			if( flag==false )
			{
				upgradeProductionBtn.Enabled = true;
				upgradeSpeedBtn.Enabled = true;
				upgradeDefenceBtn.Enabled = true;
				upgradeDefenceBtn.Text = "Upgrade";
				upgradeProductionBtn.Text = "Upgrade";
				upgradeSpeedBtn.Text = "Upgrade";
			}
			else
			{
				upgradeProductionBtn.Enabled = false;
				upgradeSpeedBtn.Enabled = false;
				upgradeDefenceBtn.Enabled = false;
			}
		}
		
		public void upgradeProductionBtnClick(Object sender, System.EventArgs e)
		{
			if( Settings.GetInstance().buttonSounds != 0 ) SoundModule.GetInstance().Play( "click" );
			
			int selected_planet = UniverseForm.GetInstance().GetSelectedPlanet();
			// Progress starts at the upgrade's full length, so production_bonus 1 gives
			// curr_progress 3 and the button first reads "Time: 3/3". The speed and defence
			// handlers follow the same pattern with their own bonus field and codes 2 and 3.
			UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_progress = UniverseForm.GetInstance().GetPlanets()[selected_planet].production_bonus*2 + 1;
			UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_upgrade = 1;
			upgradeDefenceBtn.Enabled = false;
			upgradeProductionBtn.Enabled = false;
			upgradeSpeedBtn.Enabled = false;
			UpdateTextButtons();
		}
		
		public void upgradeSpeedBtnClick(Object sender, System.EventArgs e)
		{
			if( Settings.GetInstance().buttonSounds != 0 ) SoundModule.GetInstance().Play( "click" );
			
			int selected_planet = UniverseForm.GetInstance().GetSelectedPlanet();
			UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_progress = UniverseForm.GetInstance().GetPlanets()[selected_planet].ship_speed_bonus*2 + 1;
			UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_upgrade = 2;
			upgradeDefenceBtn.Enabled = false;
			upgradeProductionBtn.Enabled = false;
			upgradeSpeedBtn.Enabled = false;
			UpdateTextButtons();
		}
		
		public void upgradeDefenceBtnClick(Object sender, System.EventArgs e)
		{
			if( Settings.GetInstance().buttonSounds != 0 ) SoundModule.GetInstance().Play( "click" );
			
			int selected_planet = UniverseForm.GetInstance().GetSelectedPlanet();
			UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_progress = UniverseForm.GetInstance().GetPlanets()[selected_planet].defence*2 + 1;
			UniverseForm.GetInstance().GetPlanets()[selected_planet].curr_upgrade = 3;
			upgradeDefenceBtn.Enabled = false;
			upgradeProductionBtn.Enabled = false;
			upgradeSpeedBtn.Enabled = false;
			UpdateTextButtons();
		}
		
		
		public void nextPlanetClick(Object sender, System.EventArgs e)
		{
			if( Settings.GetInstance().buttonSounds != 0 ) SoundModule.GetInstance().Play( "click" );
			
			// The selection moves inside UniverseForm, so the image, the button state and the
			// stats drawn in OnPaint all follow the new planet. The image number is the planet
			// type plus one, so type 0 loads planet_01b.png.
			UniverseForm.GetInstance().NextPlanet();
			SetPlanetBack( UniverseForm.GetInstance().GetCurrPlanetType()+1 );

			UpdateTextButtons();
			this.Invalidate();
		}

		public void prevPlanetClick(Object sender, System.EventArgs e)
		{
			if( Settings.GetInstance().buttonSounds != 0 ) SoundModule.GetInstance().Play( "click" );
			
			UniverseForm.GetInstance().PrevPlanet();
			SetPlanetBack( UniverseForm.GetInstance().GetCurrPlanetType()+1 );

			UpdateTextButtons();
			this.Invalidate();
		}

		protected override void OnResize( EventArgs e )
		{
			// The buttons are null before the constructor creates them and after menuClose_Click
			// clears them, and layout is skipped in those cases.
			if( nextPlanet!=null )
			{
				if( this.Width > this.Height )
				{
					// Each navigation button is centred in its own half of the width,
					// 4*scale_factor above the bottom edge. The upgrade buttons stack upward from
					// just above the navigation row, right-aligned with a 2*scale_factor gap.
					nextPlanet.Location = new Point( this.Width/2 + (this.Width/2-nextPlanet.Width)/2, this.Height - nextPlanet.Height-4*scale_factor );
					// With a 240x294 client area and scale_factor 1, the next button lands at
					// x=125 and the previous button at x=5, both at y=260.
					prevPlanet.Location = new Point( (this.Width/2-nextPlanet.Width)/2, this.Height - nextPlanet.Height-4*scale_factor );

					// In the same case the defence button sits at x=146, y=228, speed at y=196 and
					// production at y=164. OnPaint places its labels from these positions, so
					// moving a button moves its label.
					upgradeDefenceBtn.Location = new Point( this.Width-upgradeDefenceBtn.Width-4*scale_factor, nextPlanet.Top-2*scale_factor-upgradeDefenceBtn.Height );
					upgradeSpeedBtn.Location = new Point( this.Width-upgradeSpeedBtn.Width-4*scale_factor, upgradeDefenceBtn.Top-2*scale_factor-upgradeSpeedBtn.Height );
					upgradeProductionBtn.Location = new Point( this.Width-upgradeProductionBtn.Width-4*scale_factor, upgradeSpeedBtn.Top-2*scale_factor-upgradeProductionBtn.Height );
				}
				else
				{
					nextPlanet.Location = new Point( this.Width/2 + (this.Width/2-nextPlanet.Width)/2, this.Height - nextPlanet.Height-4*scale_factor );
					prevPlanet.Location = new Point( (this.Width/2-nextPlanet.Width)/2, this.Height - nextPlanet.Height-4*scale_factor );
					
					upgradeDefenceBtn.Location = new Point( this.Width-upgradeDefenceBtn.Width-4*scale_factor, nextPlanet.Top-2*scale_factor-upgradeDefenceBtn.Height );
					upgradeSpeedBtn.Location = new Point( this.Width-upgradeSpeedBtn.Width-4*scale_factor, upgradeDefenceBtn.Top-2*scale_factor-upgradeSpeedBtn.Height );
					upgradeProductionBtn.Location = new Point( this.Width-upgradeProductionBtn.Width-4*scale_factor, upgradeSpeedBtn.Top-2*scale_factor-upgradeProductionBtn.Height );
				}
			}
			// OnPaintBackground is empty, so OnPaint repaints the whole client area after every
			// size change.
			this.Invalidate();
		}

		~PlanetForm()
		{
			if( backBitmap != null ) backBitmap.Dispose();
			if( bigFont != null ) bigFont.Dispose();
			if( mediumFont != null ) mediumFont.Dispose();
		}

		/// <summary>
		/// The buttons and brushes are disposed here rather than in Dispose. Nulling nextPlanet
		/// makes any later OnResize skip layout.
		/// </summary>
		private void menuClose_Click(object sender, System.EventArgs e)
		{
			nextPlanet.Dispose();
			nextPlanet = null;
				
			prevPlanet.Dispose();
			prevPlanet = null;

			upgradeDefenceBtn.Dispose();
			upgradeDefenceBtn = null;
			upgradeProductionBtn.Dispose();
			upgradeProductionBtn = null;
			upgradeSpeedBtn.Dispose();
			upgradeSpeedBtn = null;
			yellow_brush.Dispose();
			wheat_brush.Dispose();
			this.Close();
		}
		
		

		/// <summary>
		/// The previous bitmap is disposed before the new one replaces it. The file name is built
		/// by concatenation, so num 3 loads planet_03b.png from UniverseForm's data directory.
		/// </summary>
		public void SetPlanetBack( int num )
		{
			planet_image = num;
			if( backBitmap != null ) backBitmap.Dispose();
			backBitmap = new Bitmap( UniverseForm.GetInstance().GetDataDir()+"planet_0"+num+"b.png" );
		}
		
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		
		public void SetPlanetCount( int c )
		{
			planet_count = c;
		}
		
		/// <summary>
		/// backBitmap must be set through SetPlanetBack before the first paint, because it is drawn
		/// without a null check.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The planet image is centred horizontally and centred vertically on the upper-third
			// line, so a 100x100 image in a 240x294 client area lands at (70, 48).
			Graphics g = e.Graphics;

			// Draw background
			g.FillRectangle( Brushes.Black, 0, 0, this.Width, this.Height );

			// Draw planet image
			g.DrawImage( backBitmap, this.Width/2-backBitmap.Width/2, this.Height/3-backBitmap.Height/2 );
			
			string s = "You have "+planet_count+" planets";
			// Exactly one planet gets the singular wording; zero or more than one use the numeric
			// form.
			if( planet_count==1 )
			s = "You have one planet";
			
			StringFormat drawFormat = new StringFormat();
			drawFormat.Alignment = StringAlignment.Center;
			g.DrawString( s, bigFont, Brushes.LightBlue, new Rectangle( 0, 10*UniverseForm.GetInstance().GetScaleFactor(), this.Width, this.Height ), drawFormat );

			int selected_planet = UniverseForm.GetInstance().GetSelectedPlanet();
			s = "Ships: "+UniverseForm.GetInstance().GetCurrShipCount()+"\n";

			// Each bonus level is shown as ten percent, so production_bonus 3 appears as +30%
			// after the base production value.
			int bonus = UniverseForm.GetInstance().GetPlanets()[selected_planet].production_bonus;
			s += "Production: "+UniverseForm.GetInstance().GetCurrShipProduction()+" +"+(bonus*10)+"%\n";
			
			int shipbonus = UniverseForm.GetInstance().GetPlanets()[selected_planet].ship_speed_bonus;
			s += "Ships speed: "+UniverseForm.GetInstance().GetCurrShipSpeed()+" +"+(shipbonus*10)+"%\n";

			int shipdef = UniverseForm.GetInstance().GetPlanets()[selected_planet].defence;
			s += "Planet defence bonus: "+UniverseForm.GetInstance().GetCurrShipDefence()+" +"+(shipdef*10)+"%\n";

			// The stats block starts at Height/3.5, which is 84 pixels for a 294-pixel client
			// height.
			g.DrawString( s, mediumFont, yellow_brush, new Rectangle( 0, (int)(this.Height/3.5), this.Width, this.Height ), drawFormat );
			
			
			// The labels switch to right alignment inside a rectangle running from the left edge
			// to each button's left edge, 4*scale_factor below the button top, so each label ends
			// beside its button. Their turn counts use the same bonus times two plus one as
			// UpdateTextButtons.
			drawFormat.Alignment = StringAlignment.Far;
			g.DrawString( "Production ("+(UniverseForm.GetInstance().GetPlanets()[selected_planet].production_bonus*2+1)+" turns):", mediumFont, wheat_brush, new Rectangle( 0, upgradeProductionBtn.Top+4*scale_factor, upgradeProductionBtn.Left, upgradeProductionBtn.Height ), drawFormat );
			g.DrawString( "Ship speed ("+(UniverseForm.GetInstance().GetPlanets()[selected_planet].ship_speed_bonus*2+1)+" turns):", mediumFont, wheat_brush, new Rectangle( 0, upgradeSpeedBtn.Top+4*scale_factor, upgradeSpeedBtn.Left, upgradeSpeedBtn.Height ), drawFormat );
			g.DrawString( "Defence ("+(UniverseForm.GetInstance().GetPlanets()[selected_planet].defence*2+1)+" turns):", mediumFont, wheat_brush, new Rectangle( 0, upgradeDefenceBtn.Top+4*scale_factor, upgradeDefenceBtn.Left, upgradeDefenceBtn.Height ), drawFormat );
			drawFormat.Dispose();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			if( disposing )
			{
				if( backBitmap != null ) backBitmap.Dispose();
				if( bigFont != null ) bigFont.Dispose();
				if( mediumFont != null ) mediumFont.Dispose();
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
			this.Name = "PlanetForm";
			this.Text = "PlanetForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout( false );
		}
	}
}
