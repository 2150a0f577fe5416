/*
 * Shows a paged how-to-play guide: a fixed title, then one page at a time of text with an optional
 * picture, moved through with next and previous buttons. Each page is a Fragment that measures and
 * draws itself. InitFragments builds five of them, currFragment selects the one shown, and the
 * button handlers keep it inside the list, hiding the button at either end. OnResize moves the
 * buttons and sets page widths, and OnPaint sets each page's orientation, then positions, measures
 * and draws the current page directly on the screen graphics.
 */
namespace UniverseConquest2 {
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

public class HowToPlay : System.Windows.Forms.Form
{

	private System.ComponentModel.IContainer components;

	private System.Windows.Forms.MainMenu menu;
	private System.Windows.Forms.MenuItem menuBlank;
	private System.Windows.Forms.MenuItem CloseHowToPlay;
	private int scaleFactor;
	/// <summary>
	/// One guide page: centered text with an optional picture; its owner sets y and width before it
	/// is drawn.
	/// </summary>
	private class Fragment {
		public string	text;
		public Bitmap	bmp;
		public int		y;
		public int		width;
		public int		height;
		private Font	font;
		private SolidBrush	fontBrush;
		private StringFormat	sf;
		public bool		is_landscape;

		public Fragment()
		{
			text = "";
			bmp = null;
			font = new Font("Verdana", 9, FontStyle.Regular);
			fontBrush = new SolidBrush(Color.Wheat);
			sf = new System.Drawing.StringFormat();
			sf.Alignment = StringAlignment.Center;
		}

		~Fragment()
		{
			if (bmp != null)
				bmp.Dispose();
			if (font != null)
				font.Dispose();

			fontBrush.Dispose();
		}

		/// <summary>
		/// In portrait the text spans the width and the picture is centered 10 pixels below it; in
		/// landscape the text takes the left 60% and the picture starts at 62% of the width, with y
		/// raised by the text height plus 10 so that the picture's top lines up with the text.
		/// Because landscape changes y, SetYOffset must be called before every Draw.
		/// </summary>
		public void Draw(Graphics g)
		{
			SizeF	s;

			s = Measure(g);
			if (is_landscape)
				g.DrawString(text, font, fontBrush, new Rectangle(0, y, (int)(width * 0.6), (int)s.Height), sf);
			else
				g.DrawString(text, font, fontBrush, new Rectangle(0, y, width, (int)s.Height), sf);
			if (bmp != null) {
				// The top-left pixel's color is used as the transparent color key for the whole
				// picture.
				ImageAttributes ca = new ImageAttributes();
				Color col = bmp.GetPixel(0, 0);
				ca.SetColorKey(col, col);
				// The picture is drawn at half its pixel size times the scale factor: a 200 x 160
				// image becomes 100 x 80 at scale 1 and 200 x 160 at scale 2.
				int bmp_width = bmp.Width / 2;
				int bmp_height = bmp.Height / 2;
				bmp_width *= UniverseForm.GetInstance().GetScaleFactor();
				bmp_height *= UniverseForm.GetInstance().GetScaleFactor();
				SizeF	text_size;

				text_size = g.MeasureString(text, font);
		
				int bmp_left = width / 2 - bmp_width / 2;

				if (is_landscape) {
					bmp_left = (int)(width * 0.62);
					y -= (int)text_size.Height + 10;
				}
				g.DrawImage(bmp, new Rectangle(bmp_left, y + (int)text_size.Height + 10,
							bmp_width, bmp_height), 
							0, 0, bmp.Width, bmp.Height, 
							GraphicsUnit.Pixel, ca); 
				ca.Dispose();
			}
		}

		/// <summary>
		/// Adds the picture's scaled height plus a 10-pixel gap to the text height and stores the
		/// total in height; text 90 high with a 160-pixel image at scale 1 gives 90 + 80 + 10 =
		/// 180.
		/// </summary>
		public SizeF Measure(Graphics g) 
		{
			SizeF	s;

			s = g.MeasureString(text, font);
			if (bmp != null) {
				int bmp_height = bmp.Height / 2;
				bmp_height *= UniverseForm.GetInstance().GetScaleFactor();
				s.Height += bmp_height + 10;
			}
			height = (int)s.Height;

			return s;
		}

		public void SetYOffset(int off) 
		{
			y = off;
		}

		public void SetWidth(int wi) 
		{
			width = wi;
		}
	}

	/* Procedure clean up resources*/
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if (components != null) 
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}
	
	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.menu = new System.Windows.Forms.MainMenu();
		this.menuBlank = new System.Windows.Forms.MenuItem();
		this.CloseHowToPlay = new System.Windows.Forms.MenuItem();
		this.SuspendLayout();
		// 
		// menu
		// 
		this.menu.MenuItems.Add(this.menuBlank);
		this.menu.MenuItems.Add(this.CloseHowToPlay);
		// 
		// menuBlank
		// 
		this.menuBlank.Text = " ";        
		// 
		// CloseHowToPlay
		// 
		this.CloseHowToPlay.Text = "Close";       
		this.CloseHowToPlay.Click += new System.EventHandler(this.CloseHowToPlay_Click);		
		// 
		// HowToPlay
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.AutoScroll = true;
		this.ClientSize = new System.Drawing.Size(240, 294);
		this.Location = new System.Drawing.Point(0, 0);
		this.Menu = this.menu;
		this.Name = "HowToPlay";
		this.Text = "HowToPlay";
		this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		this.ResumeLayout(false);
	}
	#endregion

	private StringFormat sf = new StringFormat();
	private System.Collections.Generic.List<Fragment> fragments = new System.Collections.Generic.List<Fragment>();
	private gButton nextBtn, prevBtn;
	Font bigFont, mediumFont;
	SolidBrush	fontBrush;
	int	y_pos;
	/// <summary>
	/// Index of the page shown, kept between 0 and fragments.Count - 1 by the button handlers.
	/// </summary>
	int	currFragment;
	private Bitmap backgroundBitmap;



	/// <summary>
	/// Layout and drawing use the client area, so Width and Height hide the outer size.
	/// </summary>
	public new int Width
	{
		get { return ClientSize.Width; }
	}

	public new int Height
	{
		get { return ClientSize.Height; }
	}

	public HowToPlay()
	{
		InitializeComponent();
		// Read first because both button sizes depend on it.
		scaleFactor = UniverseForm.GetInstance().GetScaleFactor();
		bigFont = new Font("Verdana", 24, FontStyle.Regular);
		mediumFont = new Font("Verdana", 11, FontStyle.Regular);
		fontBrush = new SolidBrush(Color.Wheat);
		sf.Alignment = StringAlignment.Center;
		nextBtn = new gButton();
		nextBtn.Text = ">>";
		nextBtn.Size = new Size(70*scaleFactor, 22*scaleFactor);
		nextBtn.Click += new System.EventHandler(this.nextBtnClicked);
		this.Controls.Add(nextBtn);
		prevBtn = new gButton();
		prevBtn.Text = "<<";
		prevBtn.Size = new Size(70*scaleFactor, 22*scaleFactor);
		prevBtn.Click += new System.EventHandler(this.prevBtnClicked);
		// Hidden at the start because the guide opens on page 0.
		prevBtn.Hide();
		this.Controls.Add(prevBtn);
		backgroundBitmap = new Bitmap(UniverseForm.GetInstance().GetDataDir() + "form_back.jpg");
		currFragment = 0;
		InitFragments();
	}

	/// <summary>
	/// Builds five pages, and the first four load pictures from the data directory; each width
	/// starts at the full client width.
	/// </summary>
	public void InitFragments()
	{
		Fragment f;

		f = new Fragment();
		f.text = "Goal of game is to conquer all\nplanets on map\n\n" +
				"You will start with one planet,\nand some ships. Each turn ships count\n" +
				"will be increased by production count\n";
		f.bmp = new Bitmap(UniverseForm.GetInstance().GetDataDir() + "howplay1.png");
		f.width = Width;
		fragments.Add(f);

		f = new Fragment();
		f.text = "If you like conquer new planet\n" +
				"you need to create fleet and\n" +
				"send it to targeted planet.\n\n" +
				"To create fleet click on 'Make fleet'\n" +
				"button and set ship count in fleet.\n" +
				"When you click on 'OK' fleet will\n" +
				"be created\n";
		f.bmp = new Bitmap(UniverseForm.GetInstance().GetDataDir() + "howplay2.png");
		f.width = Width;
		fragments.Add(f);

		f = new Fragment();
		f.text = "To send fleet to planet, you need\nto click on fleet, click on\n" +
				"'Set target' button and then\npress on map where fleet\n" +
				"should fly.\n";
		f.bmp = new Bitmap(UniverseForm.GetInstance().GetDataDir() + "howplay3.png");
		f.width = Width;
		fragments.Add(f);

		f = new Fragment();
		f.text = "To switch between your fleets\n" +
				"you can use buttons\n" +
				"'<<' and '>>'\n\n" +
				" You can also use them to switch\n" +
				"between your planets.\n\n" +
				"When all your fleets are ready\n" +
				"finish your turn and they will move.\n";
		f.bmp = new Bitmap(UniverseForm.GetInstance().GetDataDir() + "howplay4.png");
		f.width = Width;
		fragments.Add(f);

		f = new Fragment();
		f.text = "You can also upgrade your planets\n\n" +
				"To do that select your planet\n" +
				"click on Planet menu\nand click on upgrade buttons\n" +
				"\nGOOD LUCK COMMANDER!";
		f.width = Width;
		fragments.Add(f);

	}
	~HowToPlay()
	{
		fragments.Clear();
		if (fontBrush != null)
			fontBrush.Dispose();
		if (mediumFont != null)
			mediumFont.Dispose();
		if (bigFont != null)
			bigFont.Dispose();
		if (backgroundBitmap != null)
			backgroundBitmap.Dispose();
	}

	/// <summary>
	/// With five pages, moving from index 3 to 4 hides the next button; previous is shown again
	/// after any forward step.
	/// </summary>
	public void nextBtnClicked(object sender, System.EventArgs e)
	{
		if (currFragment < fragments.Count - 1) {
			currFragment++;
			if (currFragment == fragments.Count - 1)
				nextBtn.Hide();
			prevBtn.Show();
			Invalidate();
		}
	}

	public void prevBtnClicked(object sender, System.EventArgs e)
	{
		if (currFragment > 0) {
			currFragment--;
			if (currFragment == 0)
				prevBtn.Hide();
			nextBtn.Show();
			Invalidate();
		}
	}

	/// <summary>
	/// The null check covers resize events raised while InitializeComponent sets the size, before
	/// the buttons exist.
	/// </summary>
	protected override void OnResize(System.EventArgs e) 
	{
		if (nextBtn != null) {
			// At scale 1 and width 320, next sits at x 240 and, in landscape, previous at 320 -
			// 140 - 15 = 165, leaving a 5-pixel gap between them.
			nextBtn.Location = new Point(Width - nextBtn.Width- 10*scaleFactor, Height - nextBtn.Height - 10*scaleFactor);
			if (Width < Height)
				prevBtn.Location = new Point(10*scaleFactor, Height - nextBtn.Height - 10*scaleFactor);
			else 
				prevBtn.Location = new Point(Width - prevBtn.Width*2-15*scaleFactor, Height - nextBtn.Height - 10*scaleFactor);
		}
		// Pages get the full width in portrait and half of it in landscape.
		if (fragments != null) {
			if (Width < Height) {
				for (int c = 0; c < fragments.Count; c++) {
					fragments[c].width = Width;
				}
			}
			else {
				for (int c = 0; c < fragments.Count; c++) {
					fragments[c].width = Width / 2;
				}
			}
		}
		Invalidate();
	}

	private void CloseHowToPlay_Click(object sender, System.EventArgs e) 
	{
		Close();
	}


	/// <summary>
	/// Draws directly on the screen graphics, without an off-screen buffer; the background follows
	/// the same scaling rule as the about screen.
	/// </summary>
	protected override void OnPaint(PaintEventArgs e) 
	{

		Graphics Gfx;               
		Gfx = e.Graphics;
		Gfx.FillRectangle(Brushes.Black, new Rectangle(0, 0, Width, Height));

		int bmpWidth = backgroundBitmap.Width;
		int bmpHeight = backgroundBitmap.Height;
		int width = bmpWidth;
		int height = bmpHeight;
		if (UniverseForm.GetInstance().GetScaleFactor() == 1) {
			width = bmpWidth / 2;
			height = bmpHeight / 2;
		}

		int top = 0;
		if (Height > Width)
			top = 25 * UniverseForm.GetInstance().GetScaleFactor();
		Gfx.DrawImage(backgroundBitmap, new Rectangle(0, 
						top, width, height), new Rectangle(0, 0, bmpWidth, bmpHeight), GraphicsUnit.Pixel);

		 
		SizeF s = e.Graphics.MeasureString("HOW TO PLAY", bigFont);
		// The page starts just below the title, 5% lower than the title's measured height.
		y_pos = (int)(s.Height * 1.05);
		e.Graphics.DrawString("HOW TO PLAY", bigFont, fontBrush, new Rectangle(0, 0, Width, Height), sf);

		if (Width < Height) {
			for (int c = 0; c < fragments.Count; c++) {
				fragments[c].is_landscape = false;
			}
		}
		else {
			for (int c = 0; c < fragments.Count; c++) {
				fragments[c].is_landscape = true;
			}
		}

		// SetYOffset resets the y that a landscape Draw shifted, and SetWidth replaces the width
		// OnResize assigned, so the page is laid out against the full client width.
		fragments[currFragment].SetYOffset(y_pos);
		fragments[currFragment].Measure(e.Graphics);
		fragments[currFragment].SetWidth(Width);
		fragments[currFragment].Draw(e.Graphics);

	}
}
}
