/*
 * Shows the about screen: the application title, a demo note, a prompt, a link button for a
 * download site and, in demo mode, the minutes left. The constructor picks the site, sizes the
 * button and loads the background image. OnPaint lays everything out from top to bottom into an
 * off-screen bitmap, placing the button as it goes, then copies the bitmap to the screen.
 * linkClicked opens the site's address in a browser, and closing through the menu clears the main
 * form's aboutShown flag.
 */
namespace UniverseConquest2 {
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

public class AboutForm : System.Windows.Forms.Form
{
	private System.ComponentModel.IContainer components;

	private Font bfont = new Font("uc2font", 24, FontStyle.Bold);
	private Font nfont = new Font("Tahoma", 13, FontStyle.Regular);
	private System.Windows.Forms.MainMenu menu;
	private System.Windows.Forms.MenuItem menuBlank;
	private System.Windows.Forms.MenuItem menuClose;
	private gButton sellavexUrlBtn;
	/// <summary>
	/// Download sites the screen can point to; the constructor fixes one in site, and both the
	/// button caption and linkClicked's address are chosen from it.
	/// </summary>
	enum WebSite {Sellavex, Handango, Handster, PDATopSoft, PocketGear, YouPark,
					GetJar, PocketLand, Softonic, ClickGamer, MobiHand};
	private WebSite	site;	
	/// <summary>
	/// Read from the main form when the field is initialised, so the UniverseForm instance must
	/// exist before an AboutForm is created.
	/// </summary>
	private string mTitle = UniverseForm.GetInstance().GetAppName();
	/// <summary>
	/// Off-screen buffer the size of the client area; OnResize replaces it at the new size.
	/// </summary>
	private Bitmap backBitmap;
	private Bitmap backgroundBitmap;
	/// <summary>
	/// Last constructed about form; GetInstance returns null until one has been created.
	/// </summary>
	private static AboutForm	instance;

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
		this.menuClose = new System.Windows.Forms.MenuItem();
		this.SuspendLayout();
		// 
		// menu
		// 
		this.menu.MenuItems.Add(this.menuBlank);
		this.menu.MenuItems.Add(this.menuClose);
		// 
		// menuBlank
		// 
		this.menuBlank.Text = " ";        
		// 
		// menuClose
		// 
		this.menuClose.Text = "Close";        
		this.menuClose.Click += new System.EventHandler(this.menuClose_Click);		
		// 
		// AboutForm
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		this.AutoScroll = true;
		this.ClientSize = new System.Drawing.Size(240, 294);
		this.Location = new System.Drawing.Point(0, 0);
		this.Menu = this.menu;
		this.Name = "AboutForm";
		this.Text = "AboutForm";
		this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		this.ResumeLayout(false);
	}
	#endregion
	 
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

	public static AboutForm	GetInstance()
	{
		return instance;
	}

	~AboutForm() {
		if (bfont != null)
			bfont.Dispose();
		if (nfont != null)
			nfont.Dispose();
		if (backBitmap != null)
			backBitmap.Dispose();

		if (sellavexUrlBtn != null)
			sellavexUrlBtn.Dispose();

		if (backgroundBitmap != null)
			backgroundBitmap.Dispose();
	}

	public AboutForm()
	{
		InitializeComponent();
		
		// Created after InitializeComponent so that Width and Height already report the client
		// size.
		backBitmap = new Bitmap(Width, Height);
		instance = this;
		site = WebSite.MobiHand;  // set URL to be lit and clicked
		sellavexUrlBtn = new gButton();
		if (site == WebSite.Handango)
			sellavexUrlBtn.Text = "www.handango.com";
		else if (site == WebSite.Handster)
			sellavexUrlBtn.Text = "www.handster.com";
		else if (site == WebSite.PDATopSoft)
			sellavexUrlBtn.Text = "www.pdatopsoft.com";
		else if (site == WebSite.PocketGear)
			sellavexUrlBtn.Text = "www.pocketgear.com";
		else if (site == WebSite.YouPark)
			sellavexUrlBtn.Text = "http://youpark.com";
		else if (site == WebSite.GetJar)
			sellavexUrlBtn.Text = "http://getjar.com";
		else if (site == WebSite.PocketLand)
			sellavexUrlBtn.Text = "http://pocketland.net";
		else if (site == WebSite.Softonic)
			sellavexUrlBtn.Text = "www.softonic.com";
		else if (site == WebSite.ClickGamer)
			sellavexUrlBtn.Text = "www.clickgamer.com";
		else if (site == WebSite.MobiHand)
			sellavexUrlBtn.Text = "www.mobihand.com";
		else
			sellavexUrlBtn.Text = "www.studio.example";
		// The button is sized from the shorter client side: for 240 x 294, w is 240 and the button
		// is 204 x 36.
		int w = Width;
		if (Width > Height)
			w = Height;
		sellavexUrlBtn.Size = new Size((int)(w * 0.85), (int)(w * 0.15));
		Controls.Add(sellavexUrlBtn);
		sellavexUrlBtn.Click += new System.EventHandler(this.linkClicked);
		// Loaded from the game's data directory; the Bitmap constructor throws if the file is
		// missing.
		backgroundBitmap = new Bitmap(UniverseForm.GetInstance().GetDataDir() + "form_back.jpg");

		UniverseForm.GetInstance().GetExpirationManager().CheckExpirationTime();
	}

	public string GetWebSite()
	{
		return sellavexUrlBtn.Text;
	}

	/// <summary>
	/// Maps site to a full address; for one site the address also depends on whether the main form
	/// reports a demo version.
	/// </summary>
	public void linkClicked(object sender, System.EventArgs e)
	{
		string	url = null;
		
		if (site == WebSite.Handango)
			url = "http://www.handango.com";
		else if (site == WebSite.Handster)
			url = "http://www.handster.com";
		else if (site == WebSite.PDATopSoft)
			url = "http://pdatopsoft.com";
		else if (site == WebSite.PocketGear)
			url = "http://pocketgear.com";
		else if (site == WebSite.YouPark)
			url = "http://youpark.com";
		else if (site == WebSite.GetJar)
			url = "http://getjar.com";
		else if (site == WebSite.PocketLand)
			url = "http://pocketland.net";
		else if (site == WebSite.MobiHand)
			url = "http://www.mobihand.com";
		else if (site == WebSite.Softonic)
		{
			if (!UniverseForm.GetInstance().IsDemoVersion())
				url = "http://www.Softonic.com";
			else
				url = "https://comercio.softonic.com/pv/9002";
		}
		else if (site == WebSite.ClickGamer)
			url = "http://www.clickgamer.com";
		else
			url = "http://www.studio.example";

		// Starts one browser executable; if that throws, a second one is started with the same
		// address, and nothing catches a failure there.
		try {
			System.Diagnostics.Process.Start("\\windows\\Opera9.exe", url);
		} catch (Exception) {
			System.Diagnostics.Process.Start("\\windows\\iexplore.exe", url);
		}
	}

	/// <summary>
	/// Replaces the buffer so OnPaint always draws into a bitmap that matches the client size, then
	/// forces a full repaint.
	/// </summary>
	protected override void OnResize(System.EventArgs e) 
	{
		if (backBitmap != null) {
			backBitmap.Dispose();
			backBitmap = new Bitmap(Width, Height);
		}
		Invalidate();
	}

	/// <summary>
	/// Each step moves y down the screen. In portrait with a 40-pixel title and a 20-pixel prompt:
	/// title band from 20, y = 20 + 40 + 40 = 100 for the demo note, 135 for the prompt, 150 after
	/// the extra 15, and the button top at 170.
	/// </summary>
	protected override void OnPaint(PaintEventArgs e) 
	{
		Graphics	g;

		if (backBitmap != null)
			g = Graphics.FromImage(backBitmap);
		else
			g = e.Graphics;

		g.FillRectangle(Brushes.Black, new Rectangle(0, 0, Width, Height));

		int bmpWidth = backgroundBitmap.Width;
		int bmpHeight = backgroundBitmap.Height;
		int width = bmpWidth;
		int height = bmpHeight;
		// With a scale factor of 1 the background is drawn at half its pixel size; in portrait it
		// is shifted down 25 pixels per unit of scale.
		if (UniverseForm.GetInstance().GetScaleFactor() == 1) {
			width = bmpWidth / 2;
			height = bmpHeight / 2;
		}

		int top = 0;
		if (Height > Width)
			top = 25 * UniverseForm.GetInstance().GetScaleFactor();
		g.DrawImage(backgroundBitmap, new Rectangle(0, 
						top, width, height), new Rectangle(0, 0, bmpWidth, bmpHeight), GraphicsUnit.Pixel);
		int landscape = 0;
		if (Width > Height)
			landscape = 1;

		StringFormat sf = new StringFormat();
		sf.Alignment = StringAlignment.Center;
		SizeF	s;
		s = g.MeasureString(mTitle, bfont);
		// Centered in a band twice the measured title height, starting 20 pixels from the top.
		g.DrawString(mTitle, bfont, Brushes.Yellow, new Rectangle(0, 20, Width, ((int)s.Height)*2), sf); 
		int y = 20 + (int)s.Height;
		if (landscape == 0)
			y += (int)s.Height;

		if (UniverseForm.GetInstance().GetExpirationManager().IsDemoVersion()) {
			g.DrawString("(Demo version)", nfont, Brushes.LightGray, new Rectangle(0, y, Width, 40), sf); 
		}
		y += 35;
		// Portrait picks the prompt by demo status and adds 15 more pixels; landscape always shows
		// the same prompt without that gap.
		if (landscape == 0) {
			s = g.MeasureString("See more at:", nfont);
			if (UniverseForm.GetInstance().GetExpirationManager().IsDemoVersion()) {
				g.DrawString("Buy full version at:", nfont, Brushes.LightGray, new Rectangle(0, y, Width, 50), sf); 
			}
			else {
				g.DrawString("See more at:", nfont, Brushes.LightGray, new Rectangle(0, y, Width, 50), sf); 
			}
			y += 15;
		}
		else {
			s = g.MeasureString("See more at:", nfont);
			g.DrawString("See more at:", nfont, Brushes.LightGray, new Rectangle(0, y, Width, 50), sf); 
		}
		y += (int)s.Height;
		// The button is placed here, centered horizontally, so its position follows the text
		// measured above it; any later text starts 10 pixels below it.
		sellavexUrlBtn.Location = new Point(Width/2-sellavexUrlBtn.Width/2, y);
		y = sellavexUrlBtn.Top + sellavexUrlBtn.Height + 10;
		if (UniverseForm.GetInstance().GetExpirationManager().IsDemoVersion()) {
			UniverseForm	f = UniverseForm.GetInstance();

			if (g != null && nfont != null)
			{
			Brush		bd = Brushes.Red;
			Rectangle		rd = new Rectangle(0, y, Width, 80);
			if (f != null && bd != null)
				{				
				// A negative minute count shows the expiry message instead of the time left.
				if (f.GetExpirationManager().GetMinutesLeft() >= 0)
					g.DrawString("You can play this game for " + f.GetExpirationManager().GetMinutesLeft()
									+ " minutes", nfont, bd, rd, sf);
				else
					g.DrawString("Game expired, and will close now", nfont, bd, rd, sf);
				}
			}
		}
		// The whole buffered frame reaches the screen in one call.
		e.Graphics.DrawImage(backBitmap, 0, 0);
		sf.Dispose();
		if (g != e.Graphics)
			g.Dispose();
	}

	/// <summary>
	/// Left empty so that the default background erase does not paint before the buffered frame.
	/// </summary>
	protected override void OnPaintBackground(PaintEventArgs e) 
	{
	}

	/// <summary>
	/// Checks expiry and resets the main form's aboutShown flag before the form is closed.
	/// </summary>
	private void menuClose_Click(object sender, System.EventArgs e)
	{
		UniverseForm.GetInstance().GetExpirationManager().CheckExpirationTime();
		UniverseForm.GetInstance().aboutShown = 0;
		Close();
	}
}
}
