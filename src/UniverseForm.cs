/*
 * Runs a turn-based planet conquest game inside one Windows Forms window: first a main menu where
 * the player picks map size, number of AI players and number of planets, then a scrolling map. The
 * constructor loads bitmaps, fonts, sounds and settings and builds the custom controls. OnResize
 * positions those controls, and OnPaint draws either the menu or the game into a back buffer from
 * shared fields: the viewport origin vpx/vpy, planets, fleetList, players and battleReportList.
 * EndTurn grows ships, lets AI players upgrade and launch fleets, then moves fleets in four
 * sub-steps and resolves each arrival as a reinforcement or a battle, checking for the end of the
 * game after every battle. SaveGame and LoadGame write and read one binary file in a fixed field
 * order that both must share.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;

namespace UniverseConquest2
{
	/// <summary>
	/// The most recently constructed form is kept in a static field and returned by GetInstance, so
	/// other code can reach it. GetPlanets, GetSelectedPlanet and the GetCurr* accessors expose the
	/// current selection.
	/// </summary>
	public class UniverseForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Number of planet bitmaps that InitBitmaps loads, and the exclusive upper bound for the
		/// random Planet.type chosen in StartGame. That type is used directly as an index into
		/// planets_Bmp.
		/// </summary>
		private int  planet_types_count = 5;

		private System.ComponentModel.IContainer components;
		private MainMenu			menu;
		private ListBox				listReports;
		private MenuItem			menuPlanet;
		private MenuItem			menuMain;
		private MenuItem			menuAbout;
		private MenuItem			menuOptions;
		private MenuItem			menuSeparator1;
		private MenuItem			menuExittomenu;
		private MenuItem			menuExit;
		private MenuItem			menuLoad;
		private MenuItem			menuSave;
		private MenuItem			menuSeparator2;
		private MenuItem			menuHowToPlay;

		/// <summary>
		/// Back buffer that OnPaint draws every frame into before copying it to the screen.
		/// OnResize recreates it at client size, and StartGame and LoadGame (from the menu)
		/// recreate it at map size.
		/// </summary>
		private System.Drawing.Bitmap m_backBitmap;
		private System.Drawing.Bitmap	universeBackBmp;
		private System.Drawing.Bitmap	menuBitmap;

		/// <summary>
		/// Map size index from 0 to 3. mapSizeBtn cycles it, and StartGame turns it into a square
		/// map side of 400, 600, 900 or 1200, multiplied by scale_factor.
		/// </summary>
		private	int					mapSize = 1;
		private string				strAppDir;
		private string				strDataDir;
		private string				strSaveDir;

		private System.Drawing.Bitmap[]	planets_Bmp;
		private System.Drawing.Bitmap[] moonBmp;
		private System.Drawing.Bitmap[]	fleetBitmap;

		/// <summary>
		/// Index into planets, or -1 for none. The navigation and click code sets selectedFleet to
		/// -1 whenever it picks a planet, and the reverse, so at most one of the two is set after
		/// those actions.
		/// </summary>
		private int					selectedPlanet = -1;
		private int					selectedFleet = -1;

		private int					mapWidth;
		private int					mapHeight;
		/// <summary>
		/// Set to 1 by OnResize when the client area is wider than it is tall. It chooses between
		/// the two control layouts and the vertical offset of the menu image.
		/// </summary>
		private int					is_landscape;

		/// <summary>
		/// Mouse position at the previous drag event. UniverseForm_MouseDown sets it, and each
		/// panning MouseMove uses it to get the movement since then and then updates it.
		/// </summary>
		private int					m_startPanningX;
		private int					m_startPanningY;

		/// <summary>
		/// Either 1 or 2. Multiplies control sizes, planet size, map dimensions and ship speed so
		/// the game fills larger screens.
		/// </summary>
		private int					scale_factor = 1;
		/// <summary>
		/// Height of the black bottom strip that holds the minimap and the navigation buttons. The
		/// map view is the Height - panelSize pixels above it, which is why vertical clamps add
		/// panelSize.
		/// </summary>
		private int					panelSize;
		private int					minimapSize;

		private GameState gameState;
		private int					playersNum;
		private Player[]			players;

		/// <summary>
		/// Count of entries in planets. It is set from the slider before StartGame and read back
		/// from the file in LoadGame.
		/// </summary>
		private int					num_planets;
		private Planet[]			planets;
		private int					planetSize;
		/// <summary>
		/// Set to 1 at the end of InitUI. OnResize can already run while InitializeComponent sets
		/// the window size, which is before the game controls exist, so control layout waits for
		/// this flag.
		/// </summary>
		private int					ui_initialized;
		/// <summary>
		/// Rotation in degrees of the selection marker. DrawSelected advances it by 10 on each call
		/// and wraps it at 360.
		/// </summary>
		private int					lastSelectedAngle;

		private System.Windows.Forms.Timer timer;

		private	System.Drawing.Font gameFont;
		private	System.Drawing.Font smallFont;
		private System.Drawing.Font bigFont;

		private gButton	nextFleetBtn;
		private gButton	nextPlanetBtn;
		private gButton	prevFleetBtn;
		private gButton	prevPlanetBtn;
		private gButton	endTurnBtn;
		private gButton	playGameBtn;
		private gButton	mapSizeBtn;
		private gButton	makeFleetBtn;
		private gButton	loadGameBtn;
		private	gButton okFleetBtn;
		private gButton	cancelFleetBtn;
		private	gButton moveFleetBtn;
		private	gEdit playerNameEdit;
		private	System.Drawing.Color TranspColor;


		/// <summary>
		/// Target mode flag, 0 or 1. moveFleetBtnClicked toggles it. While it is 1, a map click
		/// sets the selected fleet's destination instead of selecting things, and EndTurn resets
		/// it.
		/// </summary>
		private	int movingFleet;
		/// <summary>
		/// Planet animation frame from 0 to 35. DrawPlanets advances it once per paint and maps it
		/// to a cell in a 9-column sprite sheet.
		/// </summary>
		private	int planetFrame;
		private	int mouseXDown;
		private int mouseYDown;
		/// <summary>
		/// Assigned in the constructor and returned by GetInstance.
		/// </summary>
		private static UniverseForm instance;
		/// <summary>
		/// Map coordinate shown at the top-left corner of the client area. All code that moves it
		/// clamps it to 0..mapWidth-Width horizontally and 0..mapHeight-Height+panelSize
		/// vertically.
		/// </summary>
		private	int vpx;
		private	int vpy;
		private	Arrow arrow;
		private Random r;
		/// <summary>
		/// Fleets of every player. selectedFleet is an index into this list, so removing fleets
		/// shifts that index. EndTurn restores the selection through the fleet's selected flag for
		/// that reason.
		/// </summary>
		private List<Fleet> fleetList = new List<Fleet>();
		private ExpirationManager expirationManager;
		private bool demoVersion;
		/// <summary>
		/// Turned on when an eliminated human chooses to watch the game. While it is on, Timer_Tick
		/// runs turns by itself.
		/// </summary>
		private bool follow_ai_moves;
		private Settings settings;
		private gTrackBar playerCountSlider;
		private gTrackBar planetCountSlider;
		private gTrackBar fleetSlider;
		/// <summary>
		/// Filled by MoveFleets during a turn and cleared at the start of each EndTurn and new
		/// game. DrawReports labels each entry on the map, and ShowReports copies them into
		/// listReports.
		/// </summary>
		private List<BattleReport> battleReportList = new List<BattleReport>();
		private gButton closeReportsBtn;
		private gButton disableReportsBtn;
		/// <summary>
		/// Together with donotshowabout, this keeps the timer from opening the demo About dialog
		/// more than once. It is public, so other code can change it.
		/// </summary>
		public int aboutShown;
		private int donotshowabout;

		private System.Drawing.SolidBrush darkblue_brush;
		private System.Drawing.SolidBrush white_brush;
		private System.Drawing.SolidBrush blue_brush;
		private System.Drawing.SolidBrush green_brush;
		private System.Drawing.SolidBrush red_brush;
		private System.Drawing.SolidBrush yellow_brush;
		private System.Drawing.SolidBrush violet_brush;
		private System.Drawing.SolidBrush gray_brush;
		private System.Drawing.SolidBrush darkred_brush;
		private System.Drawing.SolidBrush lightblue_brush;
		private System.Drawing.SolidBrush orange_brush;
		private System.Drawing.SolidBrush lightgray_brush;
		private System.Drawing.SolidBrush black_brush;
		/// <summary>
		/// One ImageAttributes shared by all sprite drawing. Each draw resets its color key to the
		/// corner pixel of the bitmap it is about to draw, so that color is left out.
		/// </summary>
		private System.Drawing.Imaging.ImageAttributes attr = new System.Drawing.Imaging.ImageAttributes();
		/// <summary>
		/// Set by IsEndGame when fewer than two players are left. It stops Timer_Tick and
		/// MakeAIMoves, and StartGame and LoadGame clear it.
		/// </summary>
		private bool m_endGame;
		private string appName = "Universe conquest 2";
		
		/// <summary>
		/// Disposes the designer component container when disposing is true, then the base form.
		/// The bitmaps, brushes and fonts are not released here; ExitGame disposes some of them.
		/// </summary>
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
		/// Builds the window menu (Planet, plus Menu with About, Options, How to play, Load, Save
		/// and the exits) and the report ListBox, which stays hidden until ShowReports. It also
		/// wires the three mouse handlers for panning, clicking and minimap jumps.
		/// </summary>
		private void InitializeComponent() {
			this.menu = new System.Windows.Forms.MainMenu();
			this.menuPlanet = new System.Windows.Forms.MenuItem();
			this.menuMain = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.menuOptions = new System.Windows.Forms.MenuItem();
			this.menuHowToPlay = new System.Windows.Forms.MenuItem();
			this.menuSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuLoad = new System.Windows.Forms.MenuItem();
			this.menuSave = new System.Windows.Forms.MenuItem();
			this.menuSeparator2 = new System.Windows.Forms.MenuItem();
			this.menuExittomenu = new System.Windows.Forms.MenuItem();
			this.menuExit = new System.Windows.Forms.MenuItem();
			this.listReports = new System.Windows.Forms.ListBox();
			this.SuspendLayout();

			this.menu.MenuItems.Add(this.menuPlanet);
			this.menu.MenuItems.Add(this.menuMain);

			this.menuPlanet.Text = "Planet";
			this.menuPlanet.Click += new System.EventHandler(this.menuPlanet_Click);
			this.menuMain.MenuItems.Add(this.menuAbout);
			this.menuMain.MenuItems.Add(this.menuOptions);
			this.menuMain.MenuItems.Add(this.menuHowToPlay);
			this.menuMain.MenuItems.Add(this.menuSeparator1);
			this.menuMain.MenuItems.Add(this.menuLoad);
			this.menuMain.MenuItems.Add(this.menuSave);
			this.menuMain.MenuItems.Add(this.menuSeparator2);
			this.menuMain.MenuItems.Add(this.menuExittomenu);
			this.menuMain.MenuItems.Add(this.menuExit);
			this.menuMain.Text = "Menu";
			this.menuAbout.Text = "About";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			this.menuOptions.Text = "Options";
			this.menuOptions.Click += new System.EventHandler(this.menuOptions_Click);
			this.menuHowToPlay.Text = "How to play";
			this.menuHowToPlay.Click += new System.EventHandler(this.menuHowToPlay_Click);
			this.menuSeparator1.Text = "-";
			this.menuLoad.Text = "Load game";
			this.menuLoad.Click += new System.EventHandler(this.menuLoad_Click);
			this.menuSave.Text = "Save game";
			this.menuSave.Click += new System.EventHandler(this.menuSave_Click);
			this.menuSeparator2.Text = "-";
			this.menuExittomenu.Text = "Exit to menu";
			this.menuExittomenu.Click += new System.EventHandler(this.menuExittomenu_Click);
			this.menuExit.Text = "Exit";
			this.menuExit.Click += new System.EventHandler(this.menuExit_Click);

			this.listReports.BackColor = System.Drawing.Color.Navy;
			this.listReports.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular);
			this.listReports.ForeColor = System.Drawing.Color.FromArgb(128, 192, 255);
			this.listReports.Location = new System.Drawing.Point(59, 129);
			this.listReports.Name = "listReports";
			this.listReports.Size = new System.Drawing.Size(148, 74);
			this.listReports.TabIndex = 1;
			this.listReports.Visible = false;

			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.listReports);
			this.Location = new System.Drawing.Point(0, 0);
			this.Menu = this.menu;
			this.Name = "UniverseForm";
			this.Text = "Universe Conquest 2";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.UniverseForm_MouseUp);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.UniverseForm_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.UniverseForm_MouseMove);

			this.ResumeLayout(false);
		}
		#endregion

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

		public string GetAppName() 
		{
			return appName;
		}

		public ExpirationManager GetExpirationManager() 
		{
			return expirationManager;
		}

		public bool IsDemoVersion() 
		{
			return demoVersion;
		}

		public static UniverseForm GetInstance() 
		{
			return instance;
		}		

		/// <summary>
		/// Reads the value names under the registry key and turns each name longer than two
		/// characters into a number. The first character gives 2, 3 or 4 (any other gives 1), and a
		/// third character of '5' or higher adds 0.5. For example, a name such as "3.5.7283.00"
		/// gives 3.5 and one starting "2.0" gives 2. The method returns true only when the highest
		/// number is at least 3.5.
		/// </summary>
		public bool CheckFrameworkVer()
		{
			string keyRoot = @"Software\Microsoft\.NETCompactFramework";
			RegistryKey  key = Registry.LocalMachine.OpenSubKey(keyRoot);
			int valCount = key.ValueCount;

			string[] valueName = key.GetValueNames();
			key.Close();

			double verNumber = 1;
			for( int i = 0; i < valCount; i++)
			{
				double tver = 1;
				if(valueName[i].Length > 2)
				{
					if(valueName[i][0] == '2') 
						tver = 2;

					if(valueName[i][0] == '3') 
						tver = 3;

					if(valueName[i][0] == '4') 
						tver = 4;

					if(valueName[i][2] >= '5') 
						tver += 0.5;
				}		
				if(tver > verNumber) 
					verNumber = tver;
			}

			if(verNumber < 3.5) 
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Setup order matters. InitializeComponent must create the menu and list before anything
		/// touches them. scale_factor and strDataDir must be set before InitBitmaps. Brushes,
		/// settings and sounds must exist before InitUI and ShowMenuUI, which begin the menu state.
		/// </summary>
		public UniverseForm() 
		{
			InitializeComponent();
			instance = this;

			expirationManager = new ExpirationManager(demoVersion);

			// Application directory, taken from the file of the first module of the executing
			// assembly. The data and save directories are built from it.
			strAppDir = Path.GetDirectoryName( Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName );

			// A maximized window (the primary screen's working area) above 400 pixels doubles every
			// scaled measure (scale_factor 2). This must happen before InitBitmaps and InitUI, which
			// read it.
			if( Screen.PrimaryScreen.WorkingArea.Width > 400 || Screen.PrimaryScreen.WorkingArea.Height > 400) 
			{
				scale_factor = 2;
			}

			strDataDir = strAppDir + Path.DirectorySeparatorChar + "data" + Path.DirectorySeparatorChar;
			strSaveDir = strAppDir + Path.DirectorySeparatorChar + "save" + Path.DirectorySeparatorChar;

			// Placed after strDataDir and scale_factor are set, because it loads files from the
			// data directory and picks the large background when scale_factor is above 1.
			InitBitmaps();

			// Starting map size only. StartGame and LoadGame replace it before any game is drawn.
			mapHeight = 1000*scale_factor;
			mapWidth  = 1000*scale_factor;

			r = new Random();
			planetSize = 40*scale_factor;

			// All three fonts are created by family name "UC2Font" and kept for the life of the
			// form. DrawMessages creates its own font on each paint.
			gameFont = new System.Drawing.Font("UC2Font", 13 , System.Drawing.FontStyle.Regular);
			smallFont = new System.Drawing.Font("UC2Font", 9 , System.Drawing.FontStyle.Regular);
			bigFont = new System.Drawing.Font("UC2Font", 32 , System.Drawing.FontStyle.Bold);

			arrow = new Arrow();

			// A 100 ms tick repaints the form and animates planets, moons and the selection
			// marker. It also drives turns while an eliminated player watches the AI.
			timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Enabled = true;
			timer.Tick += new System.EventHandler(this.Timer_Tick);
			
			this.InitBrushes();

			settings = new Settings();
			// Loads the Settings object that this form keeps. The drawing, report and fleet-path
			// options are read from its fields.
			settings.Load();	
			
			InitSounds();
			// Uses the "back_music" key, so it must follow InitSounds, which registers that key.
			SoundModule.GetInstance().PlayLoop("back_music");
			InitUI();

			// The form starts in GameState.MainMenu, the enum's zero value. This shows the menu
			// controls and hides the game controls that InitUI just created.
			ShowMenuUI();
		}		

		/// <summary>
		/// Registers the two wave files under the keys that PlayLoop("back_music") and every
		/// Play("click") look up.
		/// </summary>
		public void InitSounds()
		{
			SoundModule.GetInstance().AddSound(strDataDir +  "background_snd.wav", "back_music");
			SoundModule.GetInstance().AddSound(strDataDir +  "click.wav", "click");
		}

		/// <summary>
		/// Builds the brushes kept for the life of the form. DrawMiniMap maps owner indices 0 to 9
		/// to green, red, blue, yellow, violet, gray, dark red, light blue, orange and light gray,
		/// and the label and path colors in DrawPlanets and DrawFleets follow the same order.
		/// </summary>
		public void InitBrushes() 
		{
			darkblue_brush = new SolidBrush(Color.FromArgb(10, 10, 70));
			white_brush = new SolidBrush(Color.White);
			blue_brush = new SolidBrush(Color.Blue);
			green_brush = new SolidBrush(Color.Green);
			red_brush = new SolidBrush(Color.Red);
			yellow_brush = new SolidBrush(Color.Yellow);
			violet_brush = new SolidBrush(Color.Violet);
			gray_brush = new SolidBrush(Color.Gray);
			darkred_brush = new SolidBrush(Color.DarkRed);
			lightblue_brush = new SolidBrush(Color.LightBlue);
			orange_brush = new SolidBrush(Color.Orange);
			lightgray_brush = new SolidBrush(Color.LightGray);
			black_brush = new SolidBrush(Color.Black);		
		}

		/// <summary>
		/// Handles the 100 ms timer. Once a game has ended but the state is still Game, it does
		/// nothing at all, not even repaint, so the map freezes behind the finish dialog's result.
		/// </summary>
		public void Timer_Tick(System.Object sender, System.EventArgs eArgs)
		{		
			if(m_endGame == true && gameState == GameState.Game ) 
			{
				return;
			}

			// Only the form's own timer drives this work.
			if( sender == this.timer) 
			{
				// When ExpirationManager reports a demo, the About dialog opens on the first tick.
				// donotshowabout stays 1 afterwards, so the timer never opens it again. Closing it
				// with Cancel exits the application once CheckExpirationTime has returned 0 or
				// less.
				if(expirationManager.IsDemoVersion() == true && this.aboutShown == 0 && this.donotshowabout == 0) 
				{
					aboutShown = 1;
					this.donotshowabout = 1;

					AboutForm about = new AboutForm();
					int expirTime = expirationManager.CheckExpirationTime();

					if(about.ShowDialog() == DialogResult.Cancel) 
					{
						aboutShown = 0;
						if(expirTime <= 0) 
						{
							this.ForceExit();
						}
					}
				}

				if(m_endGame == false && gameState == GameState.Game) 
				{
					// While watching, up to ten turns run per tick. The state is checked again
					// before each one because EndTurn can end the game or return to the menu
					// partway through the batch.
					for(int i = 0; i < 10; ++i) 
					{
						if(m_endGame == false && gameState == GameState.Game ) 
						{
							if(players[0].state == 0 && follow_ai_moves == true) 
							{
								EndTurn();
							}
						}
					}
					// Clears the public counter that menuPlanet_Click adds to, on each tick while
					// a game runs.
					counter = 0;
				}

				// Repaints on each tick that gets this far, which gives about ten animation frames
				// per second.
				Invalidate();
			}
		}

		/// <summary>
		/// Creates every custom control at a size in scale_factor units and adds it to the form.
		/// Their positions are set later by OnResize. endTurnBtn must be created first, because the
		/// fleet and navigation buttons take their sizes from it.
		/// </summary>
		public void InitUI()
		{		
			playerNameEdit = new gEdit();
			playerNameEdit.Size =   new Size(140*scale_factor, 20*scale_factor);
			playerNameEdit.TextAlign = HorizontalAlignment.Center;
			Controls.Add( playerNameEdit);

			this.endTurnBtn = new gButton();
			this.endTurnBtn.Size = new Size(80*scale_factor, 23*scale_factor);			
			this.endTurnBtn.Text = "End turn";
			endTurnBtn.Click +=new System.EventHandler(endTurnBtnClicked);
			this.Controls.Add(endTurnBtn);

			this.playGameBtn = new gButton();
			this.playGameBtn.Size = new Size(110*scale_factor, 23*scale_factor);
			playGameBtn.Text = "Play";
			playGameBtn.Click +=new System.EventHandler(playGameBtnClicked);
			this.Controls.Add(playGameBtn);

			this.loadGameBtn = new gButton();
			this.loadGameBtn.Size = new Size(110*scale_factor, 23*scale_factor);
			loadGameBtn.Text = "Load game";
			loadGameBtn.Click +=new System.EventHandler(this.loadGameBtnClicked);
			this.Controls.Add(loadGameBtn);

			this.mapSizeBtn = new gButton();
			this.mapSizeBtn.Size = new Size(140*scale_factor, 23*scale_factor);
			mapSizeBtn.Text = "Medium";
			mapSizeBtn.Click +=new System.EventHandler(mapSizeBtnClicked);
			this.Controls.Add(mapSizeBtn);

			this.playerCountSlider = new gTrackBar();
			this.playerCountSlider.Size = new System.Drawing.Size(140*scale_factor, 23*scale_factor);
			// The slider counts AI players, so 1 to 9 AI players plus the human gives 2 to 10
			// players. That matches owner indices 0 to 9 in the color tables and the ten
			// fleetBitmap entries.
			this.playerCountSlider.SetMinMax(1, 9);
			this.playerCountSlider.SetValue(2);
			this.playerCountSlider.SetScaleFactor(scale_factor);
			this.Controls.Add(playerCountSlider);

			this.planetCountSlider = new gTrackBar();
			this.planetCountSlider.Size = new System.Drawing.Size(140*scale_factor, 23*scale_factor);
			// The range 3 to 30 matches the default Medium map (mapSize 1). mapSizeBtnClicked
			// changes it with the map size.
			this.planetCountSlider.SetMinMax(3, 30);
			this.planetCountSlider.SetValue(10);
			this.Controls.Add(planetCountSlider);
			this.planetCountSlider.SetScaleFactor(scale_factor);

			makeFleetBtn = new gButton();
			this.makeFleetBtn.Text = "Make fleet";
			// The make and move buttons share one size and one position, and UpdateGameInterface
			// shows at most one of them.
			this.makeFleetBtn.Size = new System.Drawing.Size(this.endTurnBtn.Width, this.endTurnBtn.Height);
			makeFleetBtn.Click += new EventHandler(this.makeFleetBtnClicked);
			this.Controls.Add(makeFleetBtn);

			moveFleetBtn = new gButton();
			this.moveFleetBtn.Text = "Set target";
			this.moveFleetBtn.Size = new System.Drawing.Size(this.endTurnBtn.Width, this.endTurnBtn.Height);
			moveFleetBtn.Click += new EventHandler(this.moveFleetBtnClicked);
			this.Controls.Add(moveFleetBtn);

			okFleetBtn = new gButton();
			this.okFleetBtn.Text = "OK";
			// OK and Cancel are each two thirds of endTurnBtn's width, and the fleet slider takes
			// the rest of the row beside them.
			this.okFleetBtn.Size = new System.Drawing.Size(this.endTurnBtn.Width/3*2, this.endTurnBtn.Height);
			okFleetBtn.Click += new EventHandler(this.okFleetBtnClicked);
			this.Controls.Add(this.okFleetBtn);

			cancelFleetBtn = new gButton();
			this.cancelFleetBtn.Text = "Cancel";
			this.cancelFleetBtn.Size = new System.Drawing.Size(this.endTurnBtn.Width/3*2, this.endTurnBtn.Height);
			cancelFleetBtn.Click += new EventHandler(this.cancelFleetBtnClicked);
			this.Controls.Add(this.cancelFleetBtn);

			fleetSlider = new gTrackBar();
			// Width is recalculated in OnResize, since the client width here may not be final.
			this.fleetSlider.Size = new System.Drawing.Size(this.Width - this.okFleetBtn.Width - this.cancelFleetBtn.Width, this.okFleetBtn.Height);
			// The range is replaced by 0 up to the selected planet's ships in UpdateGameInterface
			// and okFleetBtnClicked before the player sees the slider.
			this.fleetSlider.SetMinMax(1, 2);
			this.fleetSlider.SetValue(1);
			this.fleetSlider.SetScaleFactor(scale_factor);
			this.Controls.Add(fleetSlider);

			nextFleetBtn = new gButton();
			this.nextFleetBtn.Size = new System.Drawing.Size(this.endTurnBtn.Width/2, this.endTurnBtn.Height);
			nextFleetBtn.Text = ">>";
			nextFleetBtn.Click +=new System.EventHandler(this.nextFleetBtnClicked);
			this.Controls.Add(nextFleetBtn);

			prevFleetBtn = new gButton();
			this.prevFleetBtn.Size = new System.Drawing.Size(this.endTurnBtn.Width/2, this.endTurnBtn.Height);
			prevFleetBtn.Text = "<<";
			prevFleetBtn.Click +=new System.EventHandler(prevFleetBtnClicked);
			this.Controls.Add(prevFleetBtn);
		
			nextPlanetBtn = new gButton();
			this.nextPlanetBtn.Size = new System.Drawing.Size(this.endTurnBtn.Width/2, this.endTurnBtn.Height);
			nextPlanetBtn.Text = ">>";
			nextPlanetBtn.Click +=new System.EventHandler(nextPlanetBtnClicked);
			this.Controls.Add(nextPlanetBtn);

			prevPlanetBtn = new gButton();
			this.prevPlanetBtn.Size = new System.Drawing.Size(this.endTurnBtn.Width/2, this.endTurnBtn.Height);
			prevPlanetBtn.Text = "<<";
			prevPlanetBtn.Click +=new System.EventHandler(prevPlanetBtnClicked);
			this.Controls.Add(prevPlanetBtn);

			closeReportsBtn = new gButton();
			this.closeReportsBtn.Size = new System.Drawing.Size(110*scale_factor, 22*scale_factor);
			closeReportsBtn.Text = "Close";
			closeReportsBtn.Click += new System.EventHandler(closeReportsBtnClicked);
			this.Controls.Add(closeReportsBtn);

			disableReportsBtn = new gButton();
			this.disableReportsBtn.Size = new System.Drawing.Size(110*scale_factor, 22*scale_factor);
			disableReportsBtn.Text = "Disable reports";
			disableReportsBtn.Click += new System.EventHandler(disableReportsBtnClicked);
			this.Controls.Add(this.disableReportsBtn);

			// OnResize checks this flag before positioning the controls created above.
			this.ui_initialized = 1;
		}	

		public void loadGameBtnClicked(System.Object sender, System.EventArgs e)
		{
			// Each gButton handler starts the same way: it plays the registered "click" sound when
			// the buttonSounds setting is nonzero.
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}

			LoadGame();
		}	

		/// <summary>
		/// Closes the report overlay and brings back End turn, which ShowReports hid. The list is
		/// cleared so the next turn's reports do not add to this one's.
		/// </summary>
		public void closeReportsBtnClicked(System.Object sender, System.EventArgs e)
		{
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}

			this.closeReportsBtn.Hide();
			this.endTurnBtn.Show();
			this.disableReportsBtn.Hide();
			this.listReports.Hide();
			this.listReports.Items.Clear();
		}

		public void disableReportsBtnClicked(System.Object sender, System.EventArgs e)
		{
			if (Settings.GetInstance().buttonSounds != 0)
			{
				SoundModule.GetInstance().Play("click");
			}

			// Turns off the showRaports setting on this form's Settings object, so ShowReports
			// shows nothing from now on. After that it closes the overlay the same way as the
			// Close button.
			this.settings.showRaports = 0;

			this.closeReportsBtn.Hide();
			this.endTurnBtn.Show();
			this.disableReportsBtn.Hide();
			this.listReports.Hide();
			this.listReports.Items.Clear();
		}

		public void nextFleetBtnClicked(System.Object sender, System.EventArgs e)
		{
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}

			NextFleet();
		}

		public void prevFleetBtnClicked(System.Object sender, System.EventArgs e)
		{
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}
			PrevFleet();
		}

		/// <summary>
		/// Walks the fleet list cyclically, starting just after the current selection, and selects
		/// the first fleet owned by player 0, then centers the view on it. For example, with four
		/// fleets and fleet 3 selected, the search starts at 0. The loop makes at most Count
		/// checks, so if the player owns no fleet the selection stays as it was. An empty list
		/// skips the loop.
		/// </summary>
		public void NextFleet()
		{
			int k = selectedFleet + 1;

			if(k < 0) 
			{
				k = 0;
			}
			if (k >= this.fleetList.Count)
			{
				k = 0;
			}

			for (int i = 0; i < this.fleetList.Count; ++i)
			{
				if (this.fleetList[k].owner == 0)
				{
					selectedFleet = k;
					selectedPlanet = -1;
					CenterOnFleet();
					break;
				}

				k++;

				if (k >= fleetList.Count)
				{
					k = 0;
				}
			}

			// Refreshes which fleet or planet buttons appear for the new selection.
			this.UpdateGameInterface();
		}

		/// <summary>
		/// Same cyclic search as NextFleet, but backwards. The early return matters here because an
		/// empty list would make the starting index -1.
		/// </summary>
		public void PrevFleet()
		{
			if(fleetList.Count <= 0) 
			{
				return;
			}

			int k = selectedFleet - 1;

			// With no fleet selected (-1), the start becomes -2 and is wrapped to the last fleet.
			if(k < 0) 
			{
				k = fleetList.Count - 1;
				if(k < 0) 
				{
					k = 0;
				}
			}

			for (int i = 0; i < fleetList.Count; ++i)
			{
				if (fleetList[k].owner == 0)
				{
					selectedFleet = k;
					selectedPlanet = -1;
					CenterOnFleet();
					break;
				}

				k--;

				if (k < 0)
				{
					k = fleetList.Count - 1;
				}
			}
			this.UpdateGameInterface();
		}

		public void nextPlanetBtnClicked(System.Object sender, System.EventArgs e)
		{
			if (Settings.GetInstance().buttonSounds != 0)
			{
				SoundModule.GetInstance().Play("click");
			}

			NextPlanet();
		}

		/// <summary>
		/// Selects the next planet owned by player 0, searching cyclically from the one after the
		/// current selection, and centers the view on it. StartGame calls this to select the
		/// human's home planet. Because the search covers all planets, a selection left over from
		/// an earlier game still finds it.
		/// </summary>
		public void NextPlanet() 
		{
			int k = this.selectedPlanet + 1;

			if(k < 0) 
			{
				k = 0;
			}

			if(k >= this.num_planets) 
			{
				k = 0;
			}

			for (int i = 0; i < this.num_planets; ++i)
			{
				if (this.planets[k].owner == 0)
				{
					selectedPlanet = k;
					this.selectedFleet = -1;
					CenterOnPlanet();
					break;
				}

				k++;

				if(k >= num_planets) 
				{
					k = 0;
				}
			}

			this.UpdateGameInterface();
		}

		/// <summary>
		/// Backward version of NextPlanet. It has no empty check; num_planets is at least 3 after
		/// playGameBtnClicked.
		/// </summary>
		public void PrevPlanet() 
		{
			int k = selectedPlanet - 1;

			if (k < 0)
			{
				k = num_planets-1;
			}

			for (int i = 0; i < this.num_planets; ++i)
			{
				if (this.planets[k].owner == 0)
				{
					selectedPlanet = k;
					this.selectedFleet = -1;

					CenterOnPlanet();

					break;
				}

				k--;

				if (k < 0)
				{
					k = this.num_planets-1;
				}
			}

			this.UpdateGameInterface();
		}

		/// <summary>
		/// Places the selected planet's position in the middle of the map area above the panel,
		/// then clamps the view to the map. For example, with Width 480 and the planet at x 100,
		/// vpx becomes 100-240 = -140 and is clamped to 0. With Height 640, panel 148 and map 1200,
		/// vpy can go up to 1200-640+148 = 708.
		/// </summary>
		public void CenterOnPlanet() 
		{
			vpx = this.planets[this.selectedPlanet].GetPx() - this.Width/2;
			vpy = this.planets[this.selectedPlanet].GetPy() - (this.Height-this.panelSize)/2;

			if (vpx < 0)
			{
				vpx = 0;
			}
			if (vpx > this.mapWidth - this.Width)
			{
				vpx = mapWidth - Width;
			}
			if (vpy < 0)
			{
				vpy = 0;
			}
			if (vpy > this.mapHeight - this.Height + this.panelSize)
			{
				vpy = this.mapHeight - this.Height + this.panelSize;
			}			
		}

		/// <summary>
		/// Same centering and clamping as CenterOnPlanet, using the selected fleet's position.
		/// selectedFleet must be a valid index into fleetList.
		/// </summary>
		public void CenterOnFleet() 
		{
			vpx = this.fleetList[selectedFleet].GetPx() - this.Width/2;
			vpy = this.fleetList[selectedFleet].GetPy() - (this.Height-this.panelSize)/2;

			if (vpx < 0)
			{
				vpx = 0;
			}
			if (vpx > mapWidth - Width)
			{
				vpx = mapWidth - Width;
			}
			if (vpy < 0)
			{
				vpy = 0;
			}
			if (vpy > mapHeight - Height + this.panelSize)
			{
				vpy = mapHeight - Height + panelSize;
			}			
		}

		public void prevPlanetBtnClicked(System.Object sender, System.EventArgs e)
		{
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}

			PrevPlanet();
		}
		
		/// <summary>
		/// Opens the fleet-size controls for the selected planet and presets the slider to three
		/// quarters of its ships, with integer division done first: 10 ships give 10/4*3 = 6. A
		/// planet with no ships opens nothing.
		/// </summary>
		public void makeFleetBtnClicked(System.Object sender, System.EventArgs e)
		{
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}

			if(this.planets[this.selectedPlanet].ships > 0) 
			{
				this.fleetSlider.SetValue(this.planets[this.selectedPlanet].ships/4*3);
				this.fleetSlider.Invalidate();
				this.fleetSlider.Show();
				this.okFleetBtn.Show();
				this.cancelFleetBtn.Show();
			}
		}

		/// <summary>
		/// Creates a player-0 fleet from the slider value and takes those ships off the selected
		/// planet. The fleet's destination is its own starting point, so it does not move until a
		/// target is set. At turn end, MoveFleets treats such a fleet as already arrived and,
		/// because it sits on its planet, adds it back to that planet. A slider value of 0 creates
		/// no fleet.
		/// </summary>
		public void okFleetBtnClicked(System.Object sender, System.EventArgs e)
		{
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}

			this.fleetSlider.Hide();
			this.okFleetBtn.Hide();
			this.cancelFleetBtn.Hide();

			if(this.fleetSlider.GetValue() > 0) 
			{
				Fleet fleet;

				fleet = new Fleet();

				fleet.owner		= 0;
				fleet.ships		= this.fleetSlider.GetValue();
				fleet.speed		= planets[selectedPlanet].GetShipSpeed();
				planets[this.selectedPlanet].ships -= fleet.ships;
				
				fleet.dest_x = this.planets[this.selectedPlanet].GetPx();
				fleet.dest_y = this.planets[this.selectedPlanet].GetPy();
				fleet.SetPos( fleet.dest_x,  fleet.dest_y);

				fleetList.Add(fleet);

				// Narrows the slider to the ships left on the planet, ready for another fleet.
				this.fleetSlider.SetMinMax(0, this.planets[this.selectedPlanet].ships);
			}
		}

		public void cancelFleetBtnClicked(System.Object sender, System.EventArgs e)
		{
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}

			this.fleetSlider.Hide();
			this.okFleetBtn.Hide();
			this.cancelFleetBtn.Hide();
		}

		/// <summary>
		/// Returns the controls to the menu state. It hides all game controls first and resets the
		/// name field to "Player".
		/// </summary>
		public void ShowMenuUI()
		{
			HideGameUI();

			playGameBtn.Show();

			playerCountSlider.Show();
			planetCountSlider.Show();
			playerNameEdit.Show();
			loadGameBtn.Show();

			mapSizeBtn.Show();
			
			playerNameEdit.Text = "Player";

			this.makeFleetBtn.Hide();

			// Focus goes to Play, so the keyboard starts on the start button.
			playGameBtn.Focus();
		}

		public void HideMenuUI()
		{
			playGameBtn.Hide();
			loadGameBtn.Hide();
			planetCountSlider.Hide();
				
			playerCountSlider.Hide();
			playerNameEdit.Hide();

			mapSizeBtn.Hide();
		}

		/// <summary>
		/// Shows the turn and navigation controls and enables Save game. The Make fleet and Set
		/// target buttons are left for UpdateGameInterface to choose.
		/// </summary>
		public void ShowGameUI()
		{
			this.endTurnBtn.Show();
			this.fleetSlider.Hide();
			this.okFleetBtn.Hide();
			this.cancelFleetBtn.Hide();			
			
			this.nextFleetBtn.Show();
			this.prevFleetBtn.Show();
			this.nextPlanetBtn.Show();
			this.prevPlanetBtn.Show();
			this.menuSave.Enabled = true;

			this.Focus();
		}

		/// <summary>
		/// Hides every in-game control, empties the report list and disables Save game. SaveGame
		/// also refuses to run outside a game.
		/// </summary>
		public void HideGameUI()
		{
			this.endTurnBtn.Hide();
			this.fleetSlider.Hide();
			this.okFleetBtn.Hide();
			this.cancelFleetBtn.Hide();
			this.makeFleetBtn.Hide();
			this.moveFleetBtn.Hide();
			this.nextPlanetBtn.Hide();
			this.nextFleetBtn.Hide();
			this.prevPlanetBtn.Hide();
			this.prevFleetBtn.Hide();
			this.closeReportsBtn.Hide();
			this.disableReportsBtn.Hide();
			this.listReports.Hide();
			this.listReports.Items.Clear();
			this.menuSave.Enabled = false;
		}

		public int GetSelectedPlanet()
		{
			return this.selectedPlanet;
		}

		public Planet[] GetPlanets()
		{
			return this.planets;
		}

		/// <summary>
		/// Builds a new game from mapSize, playersNum, num_planets and the name field. It sets the
		/// map dimensions and resets the end flag, reports and watching. It creates all players
		/// alive as "CompAI n", then renames player 0. It places the planets at random, gives each
		/// player one random neutral home planet with production 12, selects the human's home and
		/// clears the fleets.
		/// </summary>
		public void StartGame() 
		{						
			if(this.mapSize == 0) 
			{
				mapWidth  = 400;
				mapHeight = 400;
			}
			if(this.mapSize == 1) 
			{
				mapWidth  = 600;
				mapHeight = 600;
			}
			if(this.mapSize == 2) 
			{
				mapWidth  = 900;
				mapHeight = 900;
			}
			if(this.mapSize == 3) 
			{
				mapWidth  = 1200;
				mapHeight = 1200;
			}

			if(this.battleReportList != null) 
			{
				this.battleReportList.Clear();
			}

			m_endGame = false;

			// The table above gives base sizes, and scaling happens here. For example, Huge at
			// scale 2 is 2400 by 2400.
			mapWidth *= scale_factor;
			mapHeight *= scale_factor;

			m_backBitmap.Dispose();
			// The back buffer is sized to the map here. The next OnResize replaces it with one at
			// client size.
			m_backBitmap = new Bitmap(this.mapWidth, this.mapHeight);
			
			follow_ai_moves = false;

			players = new Player[playersNum];
			for(int i = 0; i < playersNum; ++i) 
			{
				players[i] = new Player();
				String name = "CompAI ";
				
				name += i;

				players[i].name = name;
				// A state above 0 means the player is still in the game. IsEndGame sets it to 0
				// when the player has no planets and no fleets.
				players[i].state = 1;
				players[i].ship_built = 0;
				players[i].planets_conquered = 0;
			}

			if(this.playerNameEdit.Text.Length > 0 ) 
			{
				players[0].name= this.playerNameEdit.Text;
			} 
			else 
			{
				players[0].name = "Player";
			}
			
			planets = new Planet[num_planets];
			for(int i = 0; i < num_planets; ++i) 
			{
				planets[i] = new Planet();
				// Random production from 5 to 19 per turn. Home planets are later set to 12.
				planets[i].production = r.Next(15) + 5;
				planets[i].SetShipSpeed(40*scale_factor);
				planets[i].curr_upgrade = -1;
				planets[i].curr_progress = -1;
				planets[i].defence = 0;
				planets[i].production_bonus = 0;
				planets[i].ship_speed_bonus = 0;

				bool planet_pos_ok = false;

				// Rejection sampling: keeps choosing a random spot until the planet is at least
				// 1.8*planetSize from every planet placed before it.
				while(planet_pos_ok == false) 
				{
					// Keeps a margin of planetSize from the left and top edges and 2*planetSize
					// from the right and bottom. For example, at map 400 with planetSize 40, x is
					// r.Next(280)+40, so it falls between 40 and 319.
					planets[i].SetPos( r.Next(mapWidth-planetSize*3) + planetSize, r.Next(mapHeight-planetSize*3) + planetSize);
					// Size varies by -8 to +7 units of scale_factor around planetSize.
					planets[i].size = planetSize + (r.Next(16)-8)*scale_factor;

					// About one planet in eight gets a moon of type 0 to 2 with orbit speed 1 to
					// 3. The others get moon -1, which DrawMoon skips.
					if(r.Next(8) == 0) 
					{
						planets[i].moon = r.Next(3);
						planets[i].moon_speed = r.Next(3) + 1;
					} 
					else 
					{
						planets[i].moon = -1;
					}

					planet_pos_ok = true;

					double dist;

					//check planet distance
					for(int j = 0; j < i; ++j) 
					{
						dist = Math.Sqrt((planets[i].GetPx() - planets[j].GetPx())*(planets[i].GetPx() - planets[j].GetPx()) + (planets[i].GetPy() - planets[j].GetPy())*(planets[i].GetPy() - planets[j].GetPy()));
						
						if(dist < planetSize*1.8) 
						{
							planet_pos_ok = false;
							break;
						}
					}					
				}

				planets[i].ships = 10;
				planets[i].owner = -1;

				planets[i].type = r.Next(this.planet_types_count);
			}

			// Gives each player a random unowned planet, trying again on a taken one. This ends
			// because playGameBtnClicked keeps num_planets at least playersNum+2.
			for(int i = 0; i < playersNum; ++i) 
			{
				int player_launched = 0;

				while(player_launched == 0) 
				{
					player_launched = 1;
					int current_planet = r.Next(num_planets);
					if(planets[current_planet].owner < 0) 
					{
						planets[current_planet].owner = i;
						planets[current_planet].production = 12;
					} 
					else 
					{
						player_launched = 0;
					}
				}
			}

			NextPlanet();
			fleetList.Clear();			
		}
		
		/// <summary>
		/// Loads every image from the data directory into fields. The planet sheets are planet_01
		/// to planet_05, the fleet sprites ship_01 to ship_10 (indexed by owner), the three moon
		/// images and the menu image. It sizes the first back buffer to the client area and always
		/// returns 0.
		/// </summary>
		public int InitBitmaps()
		{
			m_backBitmap = new Bitmap(this.Width, this.Height);

			planets_Bmp = new System.Drawing.Bitmap[planet_types_count];			
			for(int i = 0; i < this.planet_types_count; ++i) 
			{
				planets_Bmp[i] = new Bitmap(strDataDir + "planet_0" + (i+1) + ".png" );
			}

			if( scale_factor > 1)
			{
				universeBackBmp = new Bitmap(strDataDir + "universe_back_big.png");
			}
			else
			{
				universeBackBmp = new Bitmap(strDataDir + "universe_back.png");
			}
			
			fleetBitmap = new Bitmap[10];
			fleetBitmap[0] = new Bitmap(strDataDir + "ship_01.png");
			fleetBitmap[1] = new Bitmap(strDataDir + "ship_02.png");
			fleetBitmap[2] = new Bitmap(strDataDir + "ship_03.png");
			fleetBitmap[3] = new Bitmap(strDataDir + "ship_04.png");
			fleetBitmap[4] = new Bitmap(strDataDir + "ship_05.png");
			fleetBitmap[5] = new Bitmap(strDataDir + "ship_06.png");
			fleetBitmap[6] = new Bitmap(strDataDir + "ship_07.png");
			fleetBitmap[7] = new Bitmap(strDataDir + "ship_08.png");
			fleetBitmap[8] = new Bitmap(strDataDir + "ship_09.png");
			fleetBitmap[9] = new Bitmap(strDataDir + "ship_10.png");
		
			moonBmp = new Bitmap[3];
			moonBmp[0] = new Bitmap(strDataDir + "moon_01.png");
			moonBmp[1] = new Bitmap(strDataDir + "moon_02.png");
			moonBmp[2] = new Bitmap(strDataDir + "moon_03.png");
		
			menuBitmap = new Bitmap(strDataDir + "menu_image.jpg");
			
			return 0;
		}

		/// <summary>
		/// Draws a square minimap in the bottom-left corner with a 5-pixel margin. Map positions
		/// are scaled by minimapSize/mapWidth: with map 1200 and minimap 92, a planet at x 600
		/// lands 46 pixels in. The view rectangle is scaled the same way, so a 480-wide window on
		/// that map shows a 36-pixel-wide frame.
		/// </summary>
		public void DrawMiniMap(System.Drawing.Graphics gx)
		{
			System.Drawing.Pen whitePen   = System.Drawing.Pens.White;

			System.Drawing.Rectangle bgRect = new System.Drawing.Rectangle( 5, this.Height - 5 - minimapSize , minimapSize, minimapSize);
			
			gx.DrawImage( universeBackBmp, bgRect, new System.Drawing.Rectangle(0, 0, this.universeBackBmp.Width, this.universeBackBmp.Height), System.Drawing.GraphicsUnit.Pixel);
			gx.DrawRectangle(whitePen, bgRect);

			int playerView_w = (int)((float)this.Width/(float)mapWidth*minimapSize);
			int playerView_x = (int)((float)this.vpx/(float)mapWidth*minimapSize);

			int playerView_h = (int)((float)(this.Height-this.panelSize)/(float)mapHeight*minimapSize);
			int playerView_y = (int)((float)this.vpy/(float)mapHeight*minimapSize);

			System.Drawing.Rectangle playerView_rect = new System.Drawing.Rectangle( 5 + playerView_x, this.Height - this.minimapSize - 5 + playerView_y, playerView_w, playerView_h);
			
			int blip_x;
			int blip_y;
			int blip_w;
			int blip_h;

			for(int p = 0; p < this.num_planets; ++p) 
			{
				blip_x = (int)( (float)this.planets[p].GetPx()/(float)mapWidth*minimapSize);
				blip_y = (int)( (float)this.planets[p].GetPy()/(float)mapHeight*minimapSize); 
				
				blip_w = 2*this.scale_factor;
				blip_h = 2*this.scale_factor;

				// Owned planets get a slightly larger blip, 3 units instead of 2.
				if(this.planets[p].owner >= 0) 
				{
					blip_w = 3*this.scale_factor;
					blip_h = 3*this.scale_factor;
				}

				System.Drawing.Rectangle blip_rect = new System.Drawing.Rectangle(5 + blip_x, this.Height - this.minimapSize - 5 + blip_y, blip_w, blip_h);

				int owner = this.planets[p].owner;

				// White is drawn first, so an unowned planet (owner -1) stays white and an owned
				// one is painted over in its owner's color.
				gx.FillRectangle(this.white_brush, blip_rect);

				if(owner == 0) 
				{
					gx.FillRectangle(this.green_brush, blip_rect);
				}
				if(owner == 1) 
				{
					gx.FillRectangle(this.red_brush, blip_rect);								
				}
				if(owner == 2) 
				{
					gx.FillRectangle(this.blue_brush, blip_rect);								
				}
				if(owner == 3) 
				{
					gx.FillRectangle(this.yellow_brush, blip_rect);								
				}
				if(owner == 4) 
				{
					gx.FillRectangle(this.violet_brush, blip_rect);								
				}
				if(owner == 5) 
				{
					gx.FillRectangle(this.gray_brush, blip_rect);								
				}
				if(owner == 6) 
				{
					gx.FillRectangle(this.darkred_brush, blip_rect);								
				}
				if(owner == 7) 
				{
					gx.FillRectangle(this.lightblue_brush, blip_rect);								
				}
				if(owner == 8) 
				{
					gx.FillRectangle(this.orange_brush, blip_rect);								
				}
				if(owner == 9) 
				{
					gx.FillRectangle(this.lightgray_brush, blip_rect);								
				}
			}

			// Fleets use the same scaling and the same owner colors as planets, always at the
			// smaller blip size.
			foreach(Fleet fleet in this.fleetList) 
			{
				blip_x = (int)( (float)fleet.GetPx()/(float)mapWidth*minimapSize);
				blip_y = (int)( (float)fleet.GetPy()/(float)mapHeight*minimapSize); 
				blip_w = 2*this.scale_factor;
				blip_h = 2*this.scale_factor;

				System.Drawing.Rectangle blip_rect = new System.Drawing.Rectangle(5 + blip_x, this.Height - this.minimapSize - 5 + blip_y, blip_w, blip_h);

				int owner = fleet.owner;

				gx.FillRectangle(this.white_brush, blip_rect);

				if(owner == 0) 
				{
					gx.FillRectangle(this.green_brush, blip_rect);
				}
				if(owner == 1) 
				{
					gx.FillRectangle(this.red_brush, blip_rect);								
				}
				if(owner == 2) 
				{
					gx.FillRectangle(this.blue_brush, blip_rect);								
				}
				if(owner == 3) 
				{
					gx.FillRectangle(this.yellow_brush, blip_rect);								
				}
				if(owner == 4) 
				{
					gx.FillRectangle(this.violet_brush, blip_rect);								
				}
				if(owner == 5) 
				{
					gx.FillRectangle(this.gray_brush, blip_rect);								
				}
				if(owner == 6) 
				{
					gx.FillRectangle(this.darkred_brush, blip_rect);								
				}
				if(owner == 7) 
				{
					gx.FillRectangle(this.lightblue_brush, blip_rect);								
				}
				if(owner == 8) 
				{
					gx.FillRectangle(this.orange_brush, blip_rect);								
				}
				if(owner == 9) 
				{
					gx.FillRectangle(this.lightgray_brush, blip_rect);								
				}
			}
			gx.DrawRectangle(whitePen, playerView_rect);
		}

		/// <summary>
		/// Fills the bottom strip with black and right-aligns the "Planet:" and "Fleet:" labels so
		/// they end where the matching "&lt;&lt;" button begins.
		/// </summary>
		public void DrawPanel(System.Drawing.Graphics gx)
		{
			gx.FillRectangle(this.black_brush, new System.Drawing.Rectangle(0, this.Height - this.panelSize, this.Width, panelSize));

			System.Drawing.StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Far;
			gx.DrawString("Planet: ", gameFont, this.lightblue_brush, new System.Drawing.Rectangle(0, this.nextPlanetBtn.Top+2, this.prevPlanetBtn.Left , this.nextPlanetBtn.Height), format);
			gx.DrawString("Fleet: ", gameFont, this.lightblue_brush, new System.Drawing.Rectangle(0, this.nextFleetBtn.Top+2, this.prevFleetBtn.Left , this.nextFleetBtn.Height), format);
			format.Dispose();
		}

		/// <summary>
		/// Draws a moon on an elliptical orbit around the center (xc, yc) in map coordinates. The
		/// horizontal radius is 1.2*size and the vertical radius is 1.2*(size/4) after integer
		/// division: size 40 gives 48 and 12. At angle 0 the moon sits above the center, and at 180
		/// below it. A negative type means no moon.
		/// </summary>
		public void DrawMoon(System.Drawing.Graphics gx, int xc,  int yc, int type, int angle, int size)
		{
			if(type < 0 ) 
			{
				return;
			}

			double a = angle*Math.PI/180.0;

			int x = (int)(size * 1.2 * Math.Sin(a));
			int y = (int)(size/4 * 1.2 * Math.Cos(a));

			// Converts from map coordinates to screen coordinates by subtracting the viewport
			// origin.
			x = xc - vpx - x;
			y = yc - vpy - y;

			TranspColor = this.planets_Bmp[type].GetPixel(1,1);
			attr.SetColorKey(TranspColor, TranspColor);
			gx.DrawImage( moonBmp[type], new System.Drawing.Rectangle( x-5, y-5,12*scale_factor,12*scale_factor), 0, 0, moonBmp[type].Width, moonBmp[type].Height, System.Drawing.GraphicsUnit.Pixel, attr);		
		}

		/// <summary>
		/// Draws each planet that is near the view, with its animated sprite, moon, selection
		/// marker and label. The frame counter and the moon angles advance on every call, so
		/// animation speed follows the paint rate.
		/// </summary>
		public void DrawPlanets(System.Drawing.Graphics gx)
		{
			planetFrame++;
			if(this.planetFrame > 35) 
			{
				this.planetFrame = 0;
			}

			for(int i = 0; i < num_planets; ++i) 
			{
				// Culling test: a planet is drawn only if its area, widened by two planet sizes on
				// the left and top and one on the right and bottom, touches the client area. This
				// leaves room for the enlarged sprite and the orbit.
				if(planets[i].GetPx()-vpx + planetSize*2 >= 0 && planets[i].GetPx()-vpx-planetSize <= this.Width && planets[i].GetPy()-vpy + planetSize*2 >= 0 && planets[i].GetPy()-vpy+planetSize <= this.Height ) 
				{
					int type = planets[i].type;
					TranspColor = planets_Bmp[type].GetPixel(0, 0);
					attr.SetColorKey(TranspColor, TranspColor);
					int size = planets[i].size;
					int current_frame_x;
					int current_frame_y;

					// The sheet has 9 cells of 100 by 100 pixels per row, and 36 frames fill 4
					// rows. Frame 20 gives row 20/9 = 2, so y is 200, and x is 2000-1800 = 200.
					current_frame_y = planetFrame/9*100;
					current_frame_x = planetFrame*100 - planetFrame/9*900;

					// Advances and wraps the orbit angle here, before drawing, so the angle saved
					// with the game is the last one drawn.
					planets[i].angle += planets[i].moon_speed;

					if(planets[i].angle >= 360 ) 
					{
						planets[i].angle = 0;
					}

					// Angles up to 90 or from 270 put the moon on the upper half of the ellipse.
					// It is drawn before the planet so the planet covers it, and on the lower half
					// it is drawn after so it passes in front.
					if(planets[i].angle <= 90 || planets[i].angle >= 270) 
					{
						DrawMoon(gx,planets[i].GetPx()+size/2, planets[i].GetPy()+size/2, planets[i].moon, planets[i].angle, size);
					}

					// The sprite is drawn at 1.2 times the planet size and shifted up and left by
					// 0.1*size, so it stays centered on the size-by-size area used for hit tests
					// and arrivals.
					gx.DrawImage(planets_Bmp[type], new System.Drawing.Rectangle(this.planets[i].GetPx()-this.vpx-(int)(size*0.1),this.planets[i].GetPy()-this.vpy-(int)(size*0.1),(int)(size*1.2),(int)(size*1.2)), current_frame_x, current_frame_y, 100, 100, System.Drawing.GraphicsUnit.Pixel, attr);					

					if(planets[i].angle > 90 && planets[i].angle < 270) 
					{
						DrawMoon(gx,planets[i].GetPx()+size/2, planets[i].GetPy()+size/2, planets[i].moon, planets[i].angle, size);
					}

					if(this.selectedPlanet == i) 
					{												
						DrawSelected(gx, planets[i].GetPx()+size/2, planets[i].GetPy()+size/2, size);
					}

					// The label holds the owner name and, with showPlanetInfo on, production.
					// Player 0's planets also show their ship count and turn green only when
					// showPlanetInfo is 1; otherwise the label stays light gray like neutral
					// planets.
					string s = "";

					System.Drawing.Color col = System.Drawing.Color.LightGray;

					if(planets[i].owner >= 0) 
					{			
						s += this.players[planets[i].owner].name+"\n";

						if(planets[i].owner == 0 && settings.showPlanetInfo == 1) 
						{
							s += "Ships: "+planets[i].ships+"\n";
							col = System.Drawing.Color.Green;
						}
						if(planets[i].owner == 1) 
						{
							col = System.Drawing.Color.Red;
						}
						if(planets[i].owner == 2) 
						{
							col = System.Drawing.Color.Blue;
						}
						if(planets[i].owner == 3) 
						{
							col = System.Drawing.Color.Yellow;
						}
						if(planets[i].owner == 4) 
						{
							col = System.Drawing.Color.Violet;
						}
						if(planets[i].owner == 5) 
						{
							col = System.Drawing.Color.Gray;
						}
						if(planets[i].owner == 6) 
						{
							col = System.Drawing.Color.DarkRed;
						}
						if(planets[i].owner == 7) 
						{
							col = System.Drawing.Color.LightBlue;
						}
						if(planets[i].owner == 8) 
						{
							col = System.Drawing.Color.Orange;
						}
						if(planets[i].owner == 9) 
						{
							col = System.Drawing.Color.LightGray;
						}
					} 
					else 
					{
						s += "Owner: --\n";
					}

					if(settings.showPlanetInfo == 1) 
					{
						// Each production bonus level adds 10%. Production 15 with bonus 2 shows
						// (int)(15*1.2) = 18, the same amount EndTurn adds.
						double actual_prod = (100 + planets[i].production_bonus*10)/100.0;
						s += "Prod: " + ((int)(planets[i].production*actual_prod));
					}

					System.Drawing.SolidBrush label_brush = new System.Drawing.SolidBrush(col);
					gx.DrawString(s, this.smallFont, label_brush, new System.Drawing.Rectangle(planets[i].GetPx()-vpx+size, planets[i].GetPy()-vpy- (int)(size*0.3), 140, 100));
					label_brush.Dispose();
				}			
			}
		}

		/// <summary>
		/// Draws eight green dots chasing each other around a circle of radius 0.7*size. Dot i lags
		/// the lead dot by i*(20-i) degrees (0, 19, 36, 51, 64, 75, 84, 91) and has diameter
		/// 6*scale_factor/(i+1), so at scale 2 the sizes fall from 12 to 1. Each call turns the
		/// marker by 10 degrees.
		/// </summary>
		public void DrawSelected(System.Drawing.Graphics gx, int xc, int yc, int size) 
		{
			for(int i = 0; i < 8; ++i) 
			{
				double a = (lastSelectedAngle-i*(20-i))*Math.PI/180.0;
				int x = (int)(size*0.7 * Math.Sin(a));
				int y = (int)(size*0.7 * Math.Cos(a));

				x = xc - vpx - x;
				y = yc - vpy - y;

				System.Drawing.Rectangle dotRect = new System.Drawing.Rectangle(x - 3*scale_factor/(i+1), y - 3*scale_factor/(i+1), 6*scale_factor/(i+1), 6*scale_factor/(i+1));

				gx.FillEllipse(green_brush, dotRect);
			}

			lastSelectedAngle += 10;
			if(lastSelectedAngle >= 360) 
			{
				lastSelectedAngle = 0;
			}
		}

		/// <summary>
		/// Returns the direction of (x2, y2) as seen from (px, py) in whole degrees from 0 to 359,
		/// with screen y growing downward. A point straight below gives 0, straight left gives 90,
		/// straight above gives 180 and straight right gives 270. For example, (0,0) to (10,0)
		/// takes the else branch: asin(0) - 90 = -90, which wraps to 270.
		/// </summary>
		public int CalcAngle(int px, int py, int x2, int y2)
		{
			int ret_val = 0;

			double dist = Math.Sqrt((x2-px)*(x2-px)+(y2-py)*(y2-py));

			if(x2 < px) 
			{
				double a = Math.Asin((py-y2)/dist);
				ret_val = (int)(a*180.0/Math.PI);
				ret_val += 90;
			} 
			else 
			{
				double a = Math.Asin((y2-py)/dist);
				ret_val = (int)(a*180.0/Math.PI);
				ret_val -= 90;
			}

			// Brings the result into 0..359 whichever branch produced it.
			while(ret_val < 0) 
			{
				ret_val += 360;
			}

			while(ret_val >= 360) 
			{
				ret_val -= 360;
			}

			return ret_val;
		}

		/// <summary>
		/// Draws, for each fleet, an optional arrow path to its destination and then its sprite if
		/// it is near the view. The player's own fleets also show their ship count, and the
		/// selected fleet gets a dark green frame.
		/// </summary>
		public void DrawFleets(System.Drawing.Graphics gx)
		{
			int fleet_size = (int)(planetSize*0.9);

			foreach(Fleet fleet in this.fleetList) 
			{
				int owner = fleet.owner;

				if(settings.showFleetDest == 1) 
				{
					System.Drawing.Color xc = System.Drawing.Color.Wheat;

					if(owner == 0) 
					{
						xc = System.Drawing.Color.Green;
					}
					if(owner == 1) 
					{
						xc = System.Drawing.Color.Red;
					}
					if(owner == 2) 
					{
						xc = System.Drawing.Color.Blue;
					}
					if(owner == 3) 
					{
						xc = System.Drawing.Color.Yellow;
					}
					if(owner == 4) 
					{
						xc = System.Drawing.Color.Violet;
					}
					if(owner == 5) 
					{
						xc = System.Drawing.Color.Gray;
					}
					if(owner == 6) 
					{
						xc = System.Drawing.Color.DarkRed;
					}
					if(owner == 7) 
					{
						xc = System.Drawing.Color.LightBlue;
					}
					if(owner == 8) 
					{
						xc = System.Drawing.Color.Orange;
					}
					if(owner == 9) 
					{
						xc = System.Drawing.Color.LightGray;
					}

					// The destination is passed as the first point, so the angle is the direction
					// of the fleet as seen from where it is going.
					int arrow_angle = CalcAngle( fleet.dest_x-vpx, fleet.dest_y-vpy, fleet.GetPx()-vpx, fleet.GetPy()-vpy);

					SolidBrush fleet_brush = new SolidBrush(xc);
					arrow.SetBrush(fleet_brush);
					arrow.SetAngle(arrow_angle);

					double step_x = 0;
					double step_y = 0;

					// A fleet that is less than 2 pixels from its destination on both axes, such
					// as a new fleet without a target, draws no path. This also keeps sr above
					// zero for the divisions below.
					if( Math.Abs(fleet.dest_x - fleet.GetPx()) >= 2 || Math.Abs(fleet.dest_y - fleet.GetPy()) >= 2) 
					{

						double size = 1.5*arrow.GetSize();

						double r = (fleet.dest_x - fleet.GetPx())*(fleet.dest_x - fleet.GetPx()) + (fleet.dest_y - fleet.GetPy())*(fleet.dest_y - fleet.GetPy());
						double sr = Math.Sqrt(r);

						// Unit direction times the arrow spacing. For example, with arrow size 10
						// the spacing is 15, so a 300-pixel path gets 20 arrows and a dot at the
						// destination.
						step_x = size * (fleet.dest_x - fleet.GetPx())/sr;
						step_y = size * (fleet.dest_y - fleet.GetPy())/sr;

						// The number of steps is the path length over the arrow spacing, so a
						// purely vertical path gets its arrows too.
						int maxSteps = (int)(sr/size);
						
						for (int i = 1; i < maxSteps+1; ++i)
						{
							arrow.SetDrawingOffset((int)(fleet.GetPx() - vpx + step_x*i), (int)(fleet.GetPy() - vpy + step_y*i));
							arrow.Draw(gx);
						}

						System.Drawing.Rectangle crossRect = new System.Drawing.Rectangle(fleet.dest_x-vpx- (int)(size/6.0), fleet.dest_y-vpy - (int)(size/6.0), (int)(size/3.0), (int)(size/3.0));
						
						gx.FillEllipse(fleet_brush, crossRect);
					}
					fleet_brush.Dispose();
				}

				// Culls against the client area with a one-planetSize margin on the left and top.
				if(fleet.GetPx()-vpx+planetSize >= 0 && fleet.GetPx()-vpx <= this.Width && fleet.GetPy()-vpy+planetSize >= 0 && fleet.GetPy()-vpy <= this.Height) 
				{
					// fleetBitmap has ten entries, so the owner index must be between 0 and 9.
					this.TranspColor = fleetBitmap[owner].GetPixel(0, 0);
					attr.SetColorKey(TranspColor, TranspColor);
					gx.DrawImage( fleetBitmap[owner], new System.Drawing.Rectangle(fleet.GetPx()-this.vpx-fleet_size/2,fleet.GetPy()-this.vpy-fleet_size/2,fleet_size,fleet_size), 0, 0, fleetBitmap[owner].Width, fleetBitmap[owner].Height, System.Drawing.GraphicsUnit.Pixel, attr);

					if(fleet.owner == 0) 
					{
						gx.DrawString( fleet.ships.ToString(), this.smallFont, this.white_brush,  new System.Drawing.Rectangle(fleet.GetPx()-this.vpx-fleet_size/2,fleet.GetPy()-this.vpy-fleet_size/2,90,24));
					}

					// Identifies the selected fleet by its list position, the same index that
					// selectedFleet holds.
					if(this.fleetList.IndexOf(fleet) == this.selectedFleet) 
					{
						gx.DrawRectangle(System.Drawing.Pens.DarkGreen, new System.Drawing.Rectangle(fleet.GetPx()-this.vpx-fleet_size/2-1,fleet.GetPy()-this.vpy-fleet_size/2-1,fleet_size,fleet_size));
					}			
				}
			}
		}

		/// <summary>
		/// Draws each battle report as a two-line box anchored at the report's point in map
		/// coordinates, which MoveFleets sets to the bottom-right corner of the planet. result is
		/// the planet's owner after the battle, so "Win" on dark green means player 0 holds the
		/// planet, whichever side attacked.
		/// </summary>
		public void DrawReports(System.Drawing.Graphics gx)
		{
			foreach(BattleReport report in this.battleReportList) 
			{
				string str = "";
				System.Drawing.Color markCol;

				if(report.name1 != null) 
				{
					str += report.name + " vs " + report.name1;
				} 
				else 
				{
					str += report.name + " vs " + " --";
				}

				str += "\n";

				if(report.result == 0) 
				{
					str += "Status: Win";
					markCol = System.Drawing.Color.DarkGreen;
				} 
				else 
				{
					str += "Status: Lose";
					markCol = System.Drawing.Color.DarkRed;
				}
				
				System.Drawing.SizeF size = gx.MeasureString(str, smallFont);
				System.Drawing.SolidBrush sbrush = new System.Drawing.SolidBrush(markCol);
				gx.FillRectangle(sbrush, new System.Drawing.Rectangle(report.px-this.vpx-2, report.py-this.vpy-2, (int)size.Width+2, (int)size.Height+2));
				gx.DrawString(str, smallFont, white_brush, new System.Drawing.Rectangle(report.px-this.vpx, report.py-this.vpy, (int)size.Width, (int)size.Height));
				sbrush.Dispose();
				
				System.Drawing.Pen whitePen = System.Drawing.Pens.White;
				gx.DrawRectangle(whitePen, new System.Drawing.Rectangle(report.px-this.vpx-2, report.py-this.vpy-2, (int)size.Width+2, (int)size.Height+2));
			}
		}

		/// <summary>
		/// Double buffering: everything is drawn into m_backBitmap and then copied to the screen in
		/// one DrawImage, with OnPaintBackground left empty so the form is not erased first. The
		/// draw order puts reports over fleets and planets, and the panel, minimap and messages on
		/// top.
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if(m_backBitmap == null) 
			{
				return;
			}

			Graphics gx = Graphics.FromImage(m_backBitmap);

			if(this.gameState == GameState.MainMenu) 
			{
				DrawMainMenu(gx);
			}

			if(this.gameState == GameState.Game) 
			{
				// Parallax: the background image scrolls at a third of the view movement at scale
				// 2 and at half of it at scale 1, so it seems farther away than the planets.
				if( scale_factor > 1)
				{
					gx.DrawImage( this.universeBackBmp, -this.vpx/3, -this.vpy/3);
				}
				else
				{
					gx.DrawImage( this.universeBackBmp, -this.vpx/2, -this.vpy/2);
				}
				
				this.DrawPlanets(gx);
				this.DrawFleets(gx);
				DrawReports(gx);
				DrawPanel(gx);
				DrawMiniMap(gx);
				DrawMessages(gx);
			}

			gx.Dispose();
			e.Graphics.DrawImage(m_backBitmap, 0, 0);
		}

		/// <summary>
		/// Draws the first string returned by MessagesSystem in red at the top-left of the client
		/// area, using a font created and disposed on each paint.
		/// </summary>
		public void DrawMessages(Graphics g)
		{
			string[] message = MessagesSystem.GetInstance().GetMessages();

			System.Drawing.Font font = new System.Drawing.Font("uc2font", 12 , System.Drawing.FontStyle.Regular);

			g.DrawString(message[0], font, this.red_brush, new System.Drawing.Rectangle(0, 0, this.Width, this.Height));
			font.Dispose();
		}

		/// <summary>
		/// Draws the menu screen: a black fill, the menu image (full size at scale 2, half size at
		/// scale 1), the control labels and the title. In portrait the image starts 25*scale_factor
		/// pixels down; the variable named startX is passed as the image's y position.
		/// </summary>
		public void DrawMainMenu(System.Drawing.Graphics gx)
		{
			int x1 = menuBitmap.Width;			
			int y1 = menuBitmap.Height;
			
			int x2 = x1;
			int y2 = y1;

			if(scale_factor == 1) 
			{
				x2 = x1/2;
				y2 = y1/2;
			}

			int startX = 0;
			if(is_landscape == 0) 
			{
				startX = 25*scale_factor;
			}

			gx.FillRectangle(black_brush, new System.Drawing.Rectangle(0, 0, this.Width, this.Height));
			gx.DrawImage(menuBitmap, new System.Drawing.Rectangle(0, startX, x2, y2), new System.Drawing.Rectangle(0, 0, x1, y1), System.Drawing.GraphicsUnit.Pixel);
			System.Drawing.StringFormat rightFormat = new StringFormat();
			System.Drawing.StringFormat centerFormat = new StringFormat();
			rightFormat.Alignment = StringAlignment.Far;
			centerFormat.Alignment =StringAlignment.Center;
			// Each label is right-aligned to end 6 pixels before the name field's left edge, at
			// the height of the control it names. This works because OnResize stacks all those
			// controls in one right-aligned column.
			gx.DrawString("Name:", gameFont, blue_brush, new System.Drawing.Rectangle(0, this.playerNameEdit.Top+3, this.playerNameEdit.Left - 6 , this.playerNameEdit.Height), rightFormat);
			gx.DrawString("Map size: ", gameFont, blue_brush, new System.Drawing.Rectangle(0, this.mapSizeBtn.Top+3, this.playerNameEdit.Left - 6 , this.playerNameEdit.Height), rightFormat);
			gx.DrawString("AI players: ", gameFont, blue_brush, new System.Drawing.Rectangle(0, this.playerCountSlider.Top+3, this.playerNameEdit.Left - 6 , this.playerNameEdit.Height), rightFormat);
			gx.DrawString("Planets: ", gameFont, blue_brush, new System.Drawing.Rectangle(0, this.planetCountSlider.Top+3, this.playerNameEdit.Left - 6 , this.playerNameEdit.Height), rightFormat);
			SolidBrush title_brush = new SolidBrush(Color.FromArgb(70, 70, 250));
			gx.DrawString(this.appName, this.bigFont, title_brush, new System.Drawing.Rectangle(0, 0, this.Width, this.Height/2), centerFormat);			
			title_brush.Dispose();
			rightFormat.Dispose();
			centerFormat.Dispose();
		}

		/// <summary>
		/// Left empty because OnPaint covers the whole client area with the back buffer. Erasing
		/// the background first would only add flicker.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{

		}		

		/// <summary>
		/// On each size change: rebuilds the back buffer at client size, records the orientation,
		/// sizes the minimap and panel, clamps the view to the new size and, once InitUI has run,
		/// repositions every control and shows the ones that belong to the current state.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
			if(m_backBitmap != null) 
			{
				m_backBitmap.Dispose();
			}

			m_backBitmap  = new Bitmap(this.Width, this.Height);

			this.is_landscape = 0;
			if(this.Width > this.Height) 
			{
				this.is_landscape = 1;
			}

			// Height/5 is used only before endTurnBtn exists. After that the minimap is three
			// button heights in portrait or two in landscape: at scale 2, 46*3 = 138, which makes
			// the panel 148.
			this.minimapSize = this.Height/5;

			if(this.endTurnBtn !=null) 
			{
				if(is_landscape == 0) 
				{
					this.minimapSize = this.endTurnBtn.Height * 3;
				} 
				else 
				{
					this.minimapSize = this.endTurnBtn.Height * 2;
				}
			}

			this.panelSize = this.minimapSize + 10;

			// The upper bound is applied before the lower one, so when the map is smaller than the
			// window the view ends at 0 rather than a negative value.
			if (vpx > mapWidth - Width)
			{
				vpx = mapWidth - Width;
			}
			if (vpy > mapHeight - Height + this.panelSize)
			{
				vpy = mapHeight - Height + this.panelSize;
			}
			if (vpx < 0)
			{
				vpx = 0;
			}
			if (vpy < 0)
			{
				vpy = 0;
			}

			if(this.ui_initialized == 1) 
			{
				// Controls are hidden before they are moved and shown again below according to the
				// state. The map-size button and the name field are only moved here.
				this.endTurnBtn.Hide();
				this.endTurnBtn.Location = new Point(this.Width-this.endTurnBtn.Width-1, this.Height-1-this.endTurnBtn.Height);

				this.playGameBtn.Hide();
				this.loadGameBtn.Hide();
				this.planetCountSlider.Hide();
				
				this.playerCountSlider.Hide();
				
				this.nextPlanetBtn.Hide();
				this.nextFleetBtn.Hide();
				this.prevPlanetBtn.Hide();
				this.prevFleetBtn.Hide();

				// Portrait stacks the menu controls upward from the bottom-right corner, puts Make
				// fleet to the left of End turn, and places the four navigation buttons in two
				// rows inside the panel.
				if(this.is_landscape == 0) 
				{
					this.playGameBtn.Location = new Point(this.Width - this.playGameBtn.Width - 4, this.Height - 4 - this.playGameBtn.Height);
					this.loadGameBtn.Location = new Point(this.Width - 2*this.playGameBtn.Width - 4, this.Height - 4 - this.playGameBtn.Height);

					this.planetCountSlider.Location = new Point(this.Width - this.planetCountSlider.Width - 4, this.playGameBtn.Top - this.planetCountSlider.Height - 4);
					this.playerCountSlider.Location = new Point(this.Width - this.playerCountSlider.Width - 4, this.planetCountSlider.Top - this.playerCountSlider.Height - 4);
				
					this.mapSizeBtn.Location = new Point(this.Width - this.mapSizeBtn.Width - 4, this.playerCountSlider.Top - 4 -this.mapSizeBtn.Height);					
					this.playerNameEdit.Location = new Point(this.Width - this.playerNameEdit.Width - 4, this.mapSizeBtn.Top -4-this.playerNameEdit.Height);									
					
					this.makeFleetBtn.Location = new Point(this.endTurnBtn.Left-1-this.makeFleetBtn.Width, this.endTurnBtn.Top);
					this.moveFleetBtn.Location = new Point(this.endTurnBtn.Left-1-this.makeFleetBtn.Width, this.endTurnBtn.Top);
					this.cancelFleetBtn.Location = new Point(this.Width - this.cancelFleetBtn.Width, this.Height - this.cancelFleetBtn.Height - panelSize);
					this.okFleetBtn.Location = new Point(this.cancelFleetBtn.Left - okFleetBtn.Width, this.Height - okFleetBtn.Height - panelSize);

					this.fleetSlider.Location = new Point(0, this.okFleetBtn.Top);					
					this.fleetSlider.Size = new System.Drawing.Size(this.Width - this.okFleetBtn.Width - this.cancelFleetBtn.Width, this.okFleetBtn.Height);
									
					this.nextPlanetBtn.Location = new Point(this.Width - this.nextPlanetBtn.Width - 1, this.Height - this.panelSize + 1);					
					this.prevPlanetBtn.Location = new Point(this.Width - this.nextPlanetBtn.Width*2 - 2, this.Height - this.panelSize + 1);
					this.prevFleetBtn.Location = new Point(this.Width - this.nextPlanetBtn.Width*2 - 2, this.nextPlanetBtn.Bottom+1);
					this.nextFleetBtn.Location = new Point(this.Width - this.nextPlanetBtn.Width - 1, this.nextPlanetBtn.Bottom + 1);					
				} 
				else 
				{
					// Landscape keeps the same menu column but puts Make fleet above End turn and
					// the navigation buttons to the left of those two.
					this.playGameBtn.Location = new Point(this.Width - this.playGameBtn.Width - 4, this.Height - 4 - this.playGameBtn.Height);
					this.loadGameBtn.Location = new Point(this.Width - 2*this.playGameBtn.Width - 4, this.Height - 4 - this.playGameBtn.Height);

					this.planetCountSlider.Location = new Point(this.Width - this.planetCountSlider.Width - 4, this.playGameBtn.Top - this.planetCountSlider.Height - 4);
					this.playerCountSlider.Location = new Point(this.Width - this.playerCountSlider.Width - 4, this.planetCountSlider.Top - this.playerCountSlider.Height - 4);
				
					this.mapSizeBtn.Location = new Point(this.Width - this.mapSizeBtn.Width -4, this.playerCountSlider.Top -4 - this.mapSizeBtn.Height);					
					this.playerNameEdit.Location = new Point(this.Width - this.playerNameEdit.Width - 4, this.mapSizeBtn.Top - 4 - this.playerNameEdit.Height);									
					
					this.makeFleetBtn.Location = new Point(this.endTurnBtn.Left, this.endTurnBtn.Top-1-this.makeFleetBtn.Height);
					this.moveFleetBtn.Location = new Point(this.endTurnBtn.Left, this.endTurnBtn.Top-1-this.makeFleetBtn.Height);
					this.cancelFleetBtn.Location = new Point(this.Width - this.cancelFleetBtn.Width, this.Height - this.cancelFleetBtn.Height - panelSize);
					this.okFleetBtn.Location = new Point(this.cancelFleetBtn.Left - okFleetBtn.Width, this.Height - okFleetBtn.Height - panelSize);

					this.fleetSlider.Location = new Point(0, this.okFleetBtn.Top);					
					this.fleetSlider.Size = new System.Drawing.Size(this.Width - this.okFleetBtn.Width - this.cancelFleetBtn.Width, this.okFleetBtn.Height);
				
					this.nextPlanetBtn.Location = new Point(this.Width - this.nextPlanetBtn.Width - 2 - this.endTurnBtn.Width, this.makeFleetBtn.Top);					
					this.prevPlanetBtn.Location = new Point(this.Width - this.nextPlanetBtn.Width*2 - 3 - this.endTurnBtn.Width, this.makeFleetBtn.Top);
					this.prevFleetBtn.Location = new Point(this.Width - this.nextPlanetBtn.Width*2 - 3 - this.endTurnBtn.Width, this.endTurnBtn.Top);
					this.nextFleetBtn.Location = new Point(this.Width - this.nextPlanetBtn.Width - 2 - this.endTurnBtn.Width, this.endTurnBtn.Top);					
				}

				// Splits the space left beside the two report buttons into three equal gaps. For
				// example, Width 480 with 220-pixel buttons gives w = 13, so Disable starts at 13
				// and Close at 13+13+220 = 246.
				int w = (this.Width - closeReportsBtn.Width*2)/3;
				int h = this.Height - panelSize - 2 - closeReportsBtn.Height;

				disableReportsBtn.Location = new Point(w, h);
				closeReportsBtn.Location = new Point(w+w+disableReportsBtn.Width, h);

				listReports.Location = new Point( 10, 10);
				listReports.Size = new System.Drawing.Size(this.Width - 20, this.closeReportsBtn.Top - 10);

				if(this.gameState == GameState.MainMenu) 
				{
					this.playGameBtn.Show();
					this.loadGameBtn.Show();
					this.planetCountSlider.Show();

					this.playerCountSlider.Show();

				}

				if(this.gameState == GameState.Game) 
				{
					this.endTurnBtn.Show();
					this.nextFleetBtn.Show();
					this.prevFleetBtn.Show();
					this.nextPlanetBtn.Show();
					this.prevPlanetBtn.Show();
				}			
			}		
		}

		/// <summary>
		/// Handles a click released on the map area. Outside target mode it selects the planet
		/// under the pointer and then checks the fleets; a fleet hit replaces the planet selection,
		/// and the last matching fleet in the list wins. In target mode it sets the selected
		/// fleet's destination instead. UpdateGameInterface then updates the buttons, even for
		/// clicks on the panel.
		/// </summary>
		private void UniverseForm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(gameState == GameState.Game) 
			{
				if(e.Y < this.Height - this.panelSize) 
				{
					bool setTarget = false;

					if(this.movingFleet == 0) 
					{
						for(int i = 0; i < num_planets; ++i) 
						{
							int size = planets[i].size;

							// A planet's hit area is the size-by-size square starting at its
							// position, the same square MoveFleets uses for arrivals.
							if(e.X > this.planets[i].GetPx()-this.vpx && e.X < this.planets[i].GetPx()-this.vpx+size && e.Y > this.planets[i].GetPy()-this.vpy && e.Y < this.planets[i].GetPy()-this.vpy + size) 
							{
								this.selectedPlanet = i;
								this.selectedFleet = -1;
								this.movingFleet = 0;
								break;
							}
						}

						foreach( Fleet fleet in this.fleetList) 
						{
							// A fleet's hit area is a square 0.6*planetSize wide centered on the
							// fleet, smaller than the drawn sprite.
							int fleet_size = (int)(this.planetSize*0.6);

							if(e.X > fleet.GetPx()-this.vpx - fleet_size/2 && e.X < fleet.GetPx()-this.vpx + fleet_size/2 && e.Y > fleet.GetPy()-this.vpy - fleet_size/2 && e.Y < fleet.GetPy()-this.vpy + fleet_size/2) 
							{
								this.selectedFleet = this.fleetList.IndexOf(fleet);
								selectedPlanet = -1;
								setTarget = true;
								this.okFleetBtn.Hide();
								this.cancelFleetBtn.Hide();
								this.fleetSlider.Hide();
								this.movingFleet = 0;
								MessagesSystem.GetInstance().Add("Click 'Set target' button");
							}
						}
					}

					if(setTarget == false && selectedFleet >= 0 && this.movingFleet != 0) 
					{						
						// Pointer movement since the press. Only a press and release less than
						// 5*scale_factor pixels apart count as a target click, so ending a pan
						// drag does not move the fleet.
						double dist = Math.Sqrt((e.X - mouseXDown)*(e.X - mouseXDown) + (e.Y - mouseYDown)*(e.Y - mouseYDown));

						if(this.fleetList[selectedFleet].owner == 0) 
						{
							if(dist < 5*scale_factor) 
							{
								// Stores the destination in map coordinates by adding the viewport
								// origin to the click point.
								fleetList[selectedFleet].dest_x = e.X + vpx;
								fleetList[selectedFleet].dest_y = e.Y + vpy;
							}
						} 
						else 
						{
							// A selected fleet of another owner cannot be given a target, so the
							// Set target button is hidden.
							this.moveFleetBtn.Hide();									
						}
					}
				}
				this.UpdateGameInterface();
			}
		}

		public int GetScaleFactor() 
		{
			return scale_factor;
		}

		/// <summary>
		/// Switches target mode on or off and changes the button label to match. Turning it on also
		/// posts a hint to the message line.
		/// </summary>
		public void moveFleetBtnClicked(System.Object sender, System.EventArgs e)
		{
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}

			if(this.movingFleet == 0) 
			{
				this.movingFleet = 1;
				this.moveFleetBtn.Text = "Target OK";
				MessagesSystem.GetInstance().Add("Click on map to select target");
			} 
			else 
			{
				this.moveFleetBtn.Text = "Set target";
				this.movingFleet = 0;
			}
		}

		/// <summary>
		/// Chooses the fleet controls from the selection. One of the player's own planets shows
		/// Make fleet and limits the slider to 0 up to its ships. A selected fleet shows Set
		/// target. Anything else hides every fleet control.
		/// </summary>
		public void UpdateGameInterface()
		{
			if(this.selectedPlanet >= 0 && this.planets[this.selectedPlanet].owner == 0 ) 
			{
				this.makeFleetBtn.Show();
				this.moveFleetBtn.Hide();
				this.fleetSlider.SetMinMax(0, this.planets[this.selectedPlanet].ships);
			} 
			else if(this.selectedFleet >= 0) 
			{
				this.makeFleetBtn.Hide();
				this.moveFleetBtn.Show();
			} 
			else 
			{
				this.makeFleetBtn.Hide();
				this.moveFleetBtn.Hide();
				this.fleetSlider.Hide();
				this.okFleetBtn.Hide();
				this.cancelFleetBtn.Hide();
			}
		}

		/// <summary>
		/// Dragging on the map pans at twice the mouse movement. Dragging over the minimap jumps
		/// the view there. A move without the left button held does nothing.
		/// </summary>
		private void UniverseForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(this.gameState == GameState.Game && e.Button == MouseButtons.Left) 
			{
				if(e.Y < this.Height - this.panelSize) 
				{
					// Movement is doubled and subtracted, so the map follows the pointer at twice
					// its speed. The stored position is updated at once, so the next event adds
					// only the new movement.
					vpx -= (e.X - m_startPanningX)*2;
					m_startPanningX = e.X;

					if (vpx < 0)
					{
						vpx = 0;
					}

					if (vpx > this.mapWidth - this.Width)
					{
						vpx = this.mapWidth - this.Width;
					}

					vpy -= (e.Y - m_startPanningY)*2;
					m_startPanningY = e.Y;

					if (vpy < 0)
					{
						vpy = 0;
					}
					if (vpy > this.mapHeight - this.Height + this.panelSize)
					{
						vpy = mapHeight - Height + this.panelSize;
					}
				}

				// Only runs for pointer positions below the map area; the panning block above only
				// runs above it.
				if(e.Y > this.Height - panelSize) 
				{
					int w = this.minimapSize;
					int h = this.minimapSize;

					if(e.Y > this.Height-5-h && e.Y < this.Height-5 && e.X > 5 && e.X < 5+w) 
					{
						int mx =  e.X-5;
						int my = e.Y-(this.Height-5-h);

						// Maps the pointer to a fraction of the map, then subtracts half the
						// view's width fraction so the view centers horizontally on that spot. For
						// example, minimap 92, mx 46, Width 480 and map 1200 give 0.5-0.2 = 0.3,
						// so newX is 360 and the view spans 360 to 840 around 600. Vertically the
						// offset is Height/mapHeight/4.
						float scalex = (float)mx/(float)w - ((float)this.Width/(float)this.mapWidth/2);
						float scaley = (float)my/(float)h - ((float)this.Height/(float)this.mapHeight/4);

						int newX = (int)(mapWidth*scalex);
						int newY = (int)(mapHeight*scaley);

						if(newX < 0) 
						{
							newX = 0;
						}
						if(newX > mapWidth - Width) 
						{
							newX = mapWidth - Width;
						}
						if(newY < 0) 
						{
							newY = 0;
						}
						if(newY > mapHeight - Height + panelSize) 
						{
							newY = mapHeight - Height + panelSize;
						}
						
						vpx = newX;
						vpy = newY;
					}					
				}
				this.Invalidate();
			}
		}

		/// <summary>
		/// Records the press point in the map area both for the click-distance test in MouseUp and
		/// as the starting point for panning.
		/// </summary>
		private void UniverseForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(this.gameState == GameState.Game) 
			{
				if(e.Y < this.Height - this.panelSize) 
				{
					mouseXDown = e.X;
					mouseYDown = e.Y;
					this.m_startPanningX = e.X;
					this.m_startPanningY = e.Y;
				}
			}
		}

		/// <summary>
		/// Asks for confirmation with No as the default button before shutting down.
		/// </summary>
		private void menuExit_Click(object sender, System.EventArgs e)
		{
			if( MessageBox.Show("Do you really want exit game?", appName,
			MessageBoxButtons.YesNo , MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes )
			{
				ExitGame();
			}
		}

		/// <summary>
		/// Disposes the back buffer, background, fleet sprites, menu image and timer, then clears
		/// the sounds and closes the form through ForceExit.
		/// </summary>
		public void ExitGame() 
		{
			m_backBitmap.Dispose();

			universeBackBmp.Dispose();

			for(int i = 0; i < fleetBitmap.Length; ++i) 
			{
				fleetBitmap[i].Dispose();
			}

			menuBitmap.Dispose();

			timer.Dispose();

			this.ForceExit();
		}
	
		/// <summary>
		/// Does nothing once the game has ended. Otherwise, each living AI player gives each of its
		/// planets a 1 in 15 chance per turn to launch when it holds more than twice its
		/// production. The fleet takes half the ships plus a random part of the other half: 40
		/// ships give 20 + r.Next(20), which is 20 to 39.
		/// </summary>
		public void MakeAIMoves()
		{
			if(IsEndGame() > 0) 
			{
				return;
			}

			for(int i = 1; i < this.playersNum; ++i) 
			{				
				if(players[i].state > 0) 
				{
					//AI moves

					for(int j = 0; j < this.planets.Length; ++j) 
					{
						if( planets[j].owner == i ) 
						{
							int k = r.Next(15);

							if(k == 0 && planets[j].ships > planets[j].production*2) 
							{
								Fleet fleet = new Fleet();
								fleet.owner = i;
								fleet.ships = planets[j].ships/2+r.Next(planets[j].ships/2);
								planets[j].ships -= fleet.ships;

								fleet.dest_x = planets[j].GetPx();
								fleet.dest_y = planets[j].GetPy();
								fleet.SetPos( fleet.dest_x,  fleet.dest_y);

								fleet.speed = planets[j].GetShipSpeed();

								bool destOk = false;
								int infinity_loop = 0;

								// Picks random destination planets, relaxing the rules as attempts
								// go on. The launch planet is always refused. Attempts 0 to 5 also
								// refuse any planet owned by an AI player, which leaves neutral
								// planets and the human's; attempts 6 and 7 refuse only the
								// player's own planets; and attempts up to 9 refuse planets more
								// than half the map width away. From attempt 10 on, any other
								// planet is accepted.
								while(destOk == false) 
								{
									destOk = true;

									int dst_pl = r.Next(num_planets);

									if(dst_pl == j) 
									{
										destOk = false;
									}

									if(infinity_loop < 8) 
									{
										if(planets[dst_pl].owner == i) 
										{
											destOk = false;

											if(infinity_loop < 0) 
											{
												infinity_loop = 0;
											}
										}
									}

									if(infinity_loop < 6) 
									{
										if(planets[dst_pl].owner > 0) 
										{
											destOk = false;
										}
									}

									double pl_dist = Math.Sqrt((planets[dst_pl].GetPx() - planets[j].GetPx())*(planets[dst_pl].GetPx() - planets[j].GetPx()) + (planets[dst_pl].GetPy() - planets[j].GetPy())*(planets[dst_pl].GetPy() - planets[j].GetPy()));
									
									if(pl_dist > this.mapWidth*0.5 && infinity_loop < 10) 
									{
										destOk = false;
									}
									infinity_loop++;

									// Targets the planet's center, its position plus half its
									// size. The coordinates are written on every attempt, and the
									// accepted attempt writes last.
									fleet.dest_x = planets[dst_pl].GetPx()+planets[dst_pl].size/2;
									fleet.dest_y = planets[dst_pl].GetPy()+planets[dst_pl].size/2;
								}
								fleetList.Add(fleet);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gives each AI-owned planet (owner above 0) with no upgrade in progress a random upgrade:
		/// 1 production, 2 ship speed or 3 defence. The duration in turns is twice the current
		/// level plus one, so production bonus 2 takes 5 turns. A new Random is created on each
		/// call.
		/// </summary>
		public void MakeAIUpgrades() 
		{
			Random ai_rand = new Random();

			for(int i = 0; i < planets.Length; ++i) 
			{
				if(this.planets[i].owner > 0 && this.planets[i].curr_upgrade <= 0) 
				{
					int up_num = ai_rand.Next(3);

					if(up_num == 0) 
					{
						planets[i].curr_upgrade = 1;
						planets[i].curr_progress = planets[i].production_bonus*2+1;
					}

					if(up_num == 1) 
					{
						planets[i].curr_upgrade = 2;
						planets[i].curr_progress = planets[i].ship_speed_bonus*2+1;
					}

					if(up_num == 2) 
					{
						planets[i].curr_upgrade = 3;
						planets[i].curr_progress = planets[i].defence*2+1;					
					}
				}
			}
		}

		/// <summary>
		/// Counts down every planet's running upgrade, whoever started it. At zero or below it
		/// raises the matching bonus by one and marks the planet idle with -1. An upgrade with
		/// progress 1 completes in the same call that lowers it to 0.
		/// </summary>
		public void UpgradePlanets() 
		{
			for(int i = 0; i < planets.Length; ++i) 
			{
				if(this.planets[i].curr_upgrade > 0) 
				{
					planets[i].curr_progress --;

					if(planets[i].curr_progress <= 0) 
					{
						planets[i].curr_progress = -1;

						if(planets[i].curr_upgrade == 1) 
						{
							planets[i].production_bonus++;
						}

						if(planets[i].curr_upgrade == 2) 
						{
							planets[i].ship_speed_bonus++;
						}

						if(planets[i].curr_upgrade == 3) 
						{
							planets[i].defence ++;							
						}

						planets[i].curr_upgrade = -1;
					}
				}
			}
		}

		/// <summary>
		/// Runs one turn. It resets target mode and clears the reports, grows ships on every
		/// planet, remembers the selected fleet, runs AI upgrades, AI launches and fleet movement,
		/// completes upgrades and restores the selection. It then asks the human, once on the turn
		/// they are eliminated, whether to keep watching.
		/// </summary>
		public void EndTurn() 
		{
			int old_player_state = this.players[0].state;

			movingFleet = 0;
			moveFleetBtn.Text = "Set target";
			moveFleetBtn.Invalidate();
			this.battleReportList.Clear();
			fleetSlider.Hide();
			okFleetBtn.Hide();
			cancelFleetBtn.Hide();

			for(int i = 0; i < this.num_planets; ++i) 
			{
				if(planets[i].owner >=0) 
				{
					// Owned planets gain production plus 10% per bonus level: 15 with bonus 2
					// gives 18. The player's ship_built total counts only the base production.
					// Neutral planets gain half their production with integer division, so 7 gives
					// 3.
					double actual_prod = (100 + planets[i].production_bonus*10)/100.0;

					planets[i].ships += (int)(planets[i].production*actual_prod);
					players[planets[i].owner].ship_built += planets[i].production;
				} 
				else 
				{
					planets[i].ships += planets[i].production/2;
				}
			}

			foreach(Fleet fleet in fleetList) 
			{
				// MoveFleets removes emptied fleets and shifts list positions, so the selected
				// fleet is marked by a flag and found again by that flag instead of by index.
				fleet.selected = 0;
			}

			if(selectedFleet >= 0) 
			{
				fleetList[this.selectedFleet].selected = 1;
			}

			MakeAIUpgrades();
			MakeAIMoves();
			MoveFleets();

			// A game that ended in MoveFleets has gone back to the menu: nothing of it shows now.
			if(this.gameState != GameState.Game) 
			{
				return;
			}

			UpgradePlanets();
			UpdateGameInterface();
			this.Invalidate();

			// If the flagged fleet was removed this turn, nothing is selected.
			this.selectedFleet = -1;

			foreach(Fleet fleet in this.fleetList) 
			{
				if(fleet.selected > 0) 
				{
					this.selectedFleet = this.fleetList.IndexOf(fleet);
					break;
				}
			}

			// Only true on the turn the human's state falls from alive to 0. Watching turns on
			// follow_ai_moves for Timer_Tick, and declining returns to the menu.
			if(this.players[0].state == 0 && old_player_state > 0) 
			{
				if( MessageBox.Show("You have been eliminated.\nDo you want watch game?", appName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					follow_ai_moves = true;
				} 
				else 
				{
					ExitToMenu();
				}
			}
		}

		/// <summary>
		/// End turn from the button also shows the battle reports. Turns run by Timer_Tick while
		/// watching do not.
		/// </summary>
		public void endTurnBtnClicked(System.Object sender, System.EventArgs e) 
		{
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}

			this.EndTurn();
			this.ShowReports();
		}

		/// <summary>
		/// With the showRaports setting on and a game running, writes one line per battle report
		/// into listReports. If there is at least one, End turn is hidden until the player presses
		/// Close or Disable reports.
		/// </summary>
		public void ShowReports() 
		{
			if(this.settings.showRaports == 1 && this.gameState == GameState.Game) 
			{
				int counter = 0;
				foreach(BattleReport report in this.battleReportList) 
				{

					string str ="";

					if(report.name1 != null) 
					{
						str += report.name + " vs " + report.name1;
					} 
					else 
					{
						str += report.name + " vs " + " --";
					}

					str += ",   ";

					if(report.result == 0) 
					{
						str += "Status: Win";
					} 
					else 
					{
						str += "Status: Lost";
					}

					this.listReports.Items.Add(str);
					counter++;
				}

				if(counter > 0) 
				{
					this.endTurnBtn.Hide();
					closeReportsBtn.Show();
					disableReportsBtn.Show();
					listReports.Show();
				}
			}
		}

		/// <summary>
		/// Moves every fleet in four sub-steps of a quarter of its speed each, repainting after
		/// each one. A fleet that stands exactly on its destination is handled on arrival. If the
		/// destination lies inside a planet's square, the fleet either joins a planet of the same
		/// owner or fights it, and in both cases its ships drop to 0 so the removal pass deletes
		/// it.
		/// </summary>
		public void MoveFleets()
		{
			int numSpeedLevels = 4;
			int i;
			int j;
			int k;

			for (i = 0; i < numSpeedLevels; ++i)
			{
				foreach (Fleet fleet in this.fleetList)
				{
					// Fleets whose position still differs from their destination take a step along
					// the straight line toward it.
					if (fleet.GetPx() != fleet.dest_x || fleet.GetPy() != fleet.dest_y )
					{
						double dist = Math.Sqrt((fleet.GetPx() - fleet.dest_x) * (fleet.GetPx() - fleet.dest_x) + (fleet.GetPy() - fleet.dest_y) * (fleet.GetPy() - fleet.dest_y));

						if (dist < fleet.speed)
						{
							fleet.SetPos( fleet.dest_x,  fleet.dest_y);
						}

						double a = (fleet.GetPy() - fleet.dest_y)/dist;
						double b = (fleet.GetPx() - fleet.dest_x)/dist;

						fleet.SetPos(fleet.GetDoublePx() - fleet.speed/numSpeedLevels*b, fleet.GetDoublePy() - fleet.speed/numSpeedLevels*a);
					}

					// Checked after the step, so a fleet that reaches its destination in this
					// sub-step is resolved at once.
					if (fleet.GetPx() == fleet.dest_x && fleet.GetPy() == fleet.dest_y)
					{
						int px_begin = fleet.GetPx();
						int py_begin = fleet.GetPy();

						for (j = 0; j < num_planets; ++j)
						{
							if (px_begin >= planets[j].GetPx() &&
								px_begin <= planets[j].GetPx()+planets[j].size &&
								py_begin >= planets[j].GetPy() &&
								py_begin <= planets[j].GetPy()+planets[j].size)
							{
								if(fleet.owner == planets[j].owner) 
								{									
									planets[j].ships += fleet.ships;								
								} 
								else 
								{									
									BattleReport report;
									report = new BattleReport();

									// Defence adds 10% of the planet's ships per level: 20 ships
									// with defence 3 give 20+6 = 26. Both sides then roll a random
									// number below their strength. Next(0) gives 0, so a planet
									// with no ships rolls 0.
									int def = planets[j].ships;
									def += (int)(planets[j].ships*(planets[j].defence/10.0));
									int off = fleet.ships;

									int defrand = r.Next(def);
									int offrand = r.Next(off);

									// The side with less strength keeps its full roll, and the
									// stronger side's roll is halved; on equal strength the
									// attacker is the one halved. The attacker wins only when its
									// roll is strictly higher, so a 1-ship fleet, which always
									// rolls 0, loses even against an empty planet.
									if(def < off) 
									{
										defrand = defrand/2;
									}

									if(def >= off) 
									{
										offrand = offrand/2;
									}
								
									// Anchors the report label at the bottom-right corner of the
									// planet's square in map coordinates.
									report.px = planets[j].GetPx()+planets[j].size;
									report.py = planets[j].GetPy()+planets[j].size;

									if(planets[j].owner >= 0) 
									{
										report.name1 = players[planets[j].owner].name;
									} 

									report.name = players[fleet.owner].name;

									if(offrand > defrand) 
									{
										// A winning attacker takes the planet and keeps its ships
										// minus the defence strength, with at least 1 left.
										planets[j].owner = fleet.owner;
										players[planets[j].owner].planets_conquered++;
										planets[j].ships = fleet.ships-def;

										if(planets[j].ships <= 0) 
										{
											planets[j].ships = 1;
										}
									} 
									else 
									{
										// A lost attack removes the fleet's ship count from the
										// defenders, without the defence bonus, with a floor of 0.
										planets[j].ships -= fleet.ships;

										if(planets[j].ships < 0 ) 
										{
											planets[j].ships = 0;
										}
									}

									// Checked after every battle so that players who have been
									// wiped out are marked at once. The return value is not used
									// here. A finished game opens the finish dialog once, from
									// inside this loop.
									IsEndGame();

									report.result = planets[j].owner;
									this.battleReportList.Add(report);
								}
								fleet.ships = 0;
							}
						}
					}
				}

				// Fleets with zero ships are removed in a separate pass because fleetList cannot
				// change while the foreach above is enumerating it. It runs backwards so that a
				// removal does not skip the fleet after it.
				for (k = fleetList.Count - 1; k >= 0; --k)
				{
					if (fleetList[k].ships == 0)
					{
						fleetList.Remove(fleetList[k]);
					}
				}

				this.Invalidate();
				this.Update();
			}
		}

		/// <summary>
		/// Marks each living player with no planets and no fleets as out, then counts who is left.
		/// With fewer than two left it opens the finish dialog once with the winner's name and
		/// per-player statistics, returns to the menu if the dialog ends with Cancel, and returns
		/// 1. Otherwise it returns 0. If nobody is left, the winner name stays empty.
		/// </summary>
		public int IsEndGame()
		{
			int players_left = 0;
			for(int i = 0; i < this.playersNum; ++i) 
			{
				if(this.players[i].state > 0) 
				{
					int no_planets = 1;
					int no_fleets = 1;					

					for(int j = 0; j < this.num_planets; ++j) 
					{
						if(this.planets[j].owner == i) 
						{
							no_planets = 0;
						}
					}

					foreach(Fleet fleet in fleetList) 
					{
						if(fleet.owner == i) 
						{
							no_fleets = 0;
						}
					}

					// A player with no planets but at least one fleet in flight is still in the
					// game.
					if(no_fleets > 0 ) 
					{
						if(no_planets > 0 ) 
						{
							this.players[i].state = 0;
						}
					}
				}
			}

			String winner_name = "";

			for(int i = 0; i < this.playersNum; ++i) 
			{
				if(players[i].state > 0 ) 
				{
					players_left++;
					winner_name = players[i].name;
				}
			}

			if(players_left < 2) 
			{
				// The finish screen opens once per game; later calls only report the end.
				if(m_endGame == true) 
				{
					return 1;
				}

				m_endGame = true;

				FinishGame finishGameForm = new FinishGame();

				finishGameForm.SetWinnerName(winner_name);

				// A flat list with three strings per player in player order: name, ships built,
				// planets conquered.
				List<string> gameInfo = new List<string>();
				for(int pl = 0; pl < playersNum; pl++) 
				{
					gameInfo.Add(players[pl].name);
					gameInfo.Add(players[pl].ship_built.ToString());
					gameInfo.Add(players[pl].planets_conquered.ToString());					
				}

				finishGameForm.SetGameInfo(gameInfo);

				if(finishGameForm.ShowDialog() == DialogResult.Cancel) 
				{
					ExitToMenu();
				}
				finishGameForm.Dispose();
				return 1;
			}
			return 0;
		}
		/// <summary>
		/// Reads the menu settings and starts a game. playersNum is the AI count plus the human. If
		/// there are not more planets than players, the planet count is raised to playersNum+2: 9
		/// AI players give 10 players and at least 12 planets.
		/// </summary>
		public void playGameBtnClicked(System.Object sender, System.EventArgs e)
		{
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}

			num_planets = planetCountSlider.GetValue();
			playersNum = playerCountSlider.GetValue()+1;

			if(num_planets <= playersNum) 
			{
				num_planets = playersNum+2;
				planetCountSlider.SetValue(num_planets);
			}

			// In demo mode, more than 6 AI players or more than 30 planets shows a message and
			// returns without starting, once the message is closed with OK.
			if(demoVersion) 
			{
				if(playersNum > 7) 
				{
					if(MessageBox.Show( "Demo version is limited to maximum 6 AI players.") == DialogResult.OK) 
					{
						return;
					}
				}

				if(num_planets > 30) 
				{
					if(MessageBox.Show( "Demo version is limited to maximum 30 planets.") == DialogResult.OK) 
					{
						return;
					}
				}
			}

			// The game is set up before the state changes, since hiding the menu repaints the form
			// at once and Timer_Tick treats the game as running right away.
			this.StartGame();
			this.gameState = GameState.Game;
			this.HideMenuUI();
			this.ShowGameUI();
			this.Invalidate();
		}

		/// <summary>
		/// Cycles the map size Small, Medium, Big, Huge and back to Small. It updates the label and
		/// the planet slider's maximum to 10, 30, 50 or 100 to match.
		/// </summary>
		public void mapSizeBtnClicked(System.Object sender, System.EventArgs e)
		{
			if(Settings.GetInstance().buttonSounds != 0) 
			{
				SoundModule.GetInstance().Play("click");
			}

			this.mapSize++;
			if(mapSize > 3) 
			{
				mapSize = 0;
			}

			if(mapSize == 0) 
			{
				mapSizeBtn.Text = "Small";
				planetCountSlider.SetMinMax(3, 10);
			}
			if(mapSize == 1) 
			{
				mapSizeBtn.Text = "Medium";
				planetCountSlider.SetMinMax(3, 30);
			}
			if(mapSize == 2) 
			{
				mapSizeBtn.Text = "Big";
				planetCountSlider.SetMinMax(3, 50);
			}
			if(mapSize == 3) 
			{
				mapSizeBtn.Text = "Huge";
				planetCountSlider.SetMinMax(3, 100);
			}

			this.playerCountSlider.UpdateValueBtn();
			this.Invalidate();
		}
		
		/// <summary>
		/// Opens About without blocking the game window.
		/// </summary>
		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			AboutForm about = new AboutForm();
			about.Show();
		}

		/// <summary>
		/// Returns to the menu. Game data stays in memory, but OnPaint, Timer_Tick and the mouse
		/// handlers skip it once the state is MainMenu.
		/// </summary>
		public void ExitToMenu() 
		{
			this.gameState = GameState.MainMenu;
			this.HideGameUI();
			this.ShowMenuUI();
			this.Invalidate();
		}

		private void menuExittomenu_Click(object sender, System.EventArgs e)
		{
			// Asks with No as the default button, since leaving drops the unsaved game.
			if( MessageBox.Show("Do you really want exit current game?", appName,
				MessageBoxButtons.YesNo , MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes )
			{
				ExitToMenu();
			}
		}

		/// <summary>
		/// Writes the game to save.sv in the data directory, replacing any earlier save. The layout
		/// is: eleven header integers, then for each player the name length, its characters, id,
		/// state, ships built and planets conquered, then sixteen integers per planet, then the
		/// fleet count and eight values per fleet. LoadGame reads these in exactly this order, so
		/// any change must be made to both.
		/// </summary>
		public void SaveGame() 
		{
			if(this.gameState != GameState.Game) 
			{
				return;
			}

			FileInfo fileInfo = new FileInfo(this.strDataDir+"save.sv");
			fileInfo.Delete();

			FileStream fileStream = new FileStream(this.strDataDir+"save.sv", FileMode.Create);

			BinaryWriter writer = new BinaryWriter(fileStream);

			writer.Write(playersNum);
			writer.Write(mapSize);
			writer.Write(planetFrame);

			writer.Write(mapWidth);
			writer.Write(mapHeight);

			writer.Write(num_planets);
			writer.Write(planetSize);

			writer.Write(selectedPlanet);
			writer.Write(selectedFleet);

			writer.Write(vpx);
			writer.Write(vpy);

			for(int i = 0; i < playersNum; ++i) 
			{
				writer.Write(players[i].name.Length);

				// The name's length in characters is written first so LoadGame knows how many
				// characters to read back one at a time.
				writer.Write(players[i].name.ToCharArray());

				writer.Write(players[i].id);
				writer.Write(players[i].state);
				writer.Write(players[i].ship_built);
				writer.Write(players[i].planets_conquered);
			}

			for(int i = 0; i < num_planets; ++i) 
			{
				writer.Write(planets[i].GetPx());
				writer.Write(planets[i].GetPy());
				writer.Write(planets[i].production);
				writer.Write(planets[i].ships);
				writer.Write(planets[i].owner);
				writer.Write(planets[i].type);
				writer.Write(planets[i].size);
				writer.Write(planets[i].moon);
				writer.Write(planets[i].angle);
				writer.Write(planets[i].moon_speed);
				// Stores the planet's basic ship speed. LoadGame passes it back to SetShipSpeed,
				// and the speed bonus is stored separately.
				writer.Write(planets[i].GetBasicShipSpeed());

				writer.Write(planets[i].defence);
				writer.Write(planets[i].production_bonus);				
				writer.Write(planets[i].ship_speed_bonus);

				writer.Write(planets[i].curr_upgrade);
				writer.Write(planets[i].curr_progress);
			}

			writer.Write(fleetList.Count);

			for(int i = 0; i < fleetList.Count; ++i) 
			{
				writer.Write(fleetList[i].ships);
				writer.Write(fleetList[i].owner);

				writer.Write(fleetList[i].dest_x);
				writer.Write(fleetList[i].dest_y);

				writer.Write(fleetList[i].GetPx());
				writer.Write(fleetList[i].GetPy());

				// The fleet's selected flag is saved too, so the mark EndTurn uses survives a save
				// and load.
				writer.Write(fleetList[i].selected);
				writer.Write(fleetList[i].speed);
			}

			writer.Close();
			fileStream.Close();
			MessageBox.Show( "Game Saved");
		}

		/// <summary>
		/// Loads the single save file. A missing file only shows a message. It resets per-game
		/// state, reads the save and, when called from the menu, then switches into game mode.
		/// </summary>
		public void LoadGame() 
		{
			FileInfo fileInfo = new FileInfo(this.strDataDir+"save.sv");

			if(fileInfo.Exists == false) 
			{
				MessageBox.Show( "There is no saved game");
				return;
			}

			// Loading from the menu also resizes the back buffer and switches into game mode at
			// the end; loading during a game only replaces the data.
			bool from_menu = this.gameState != GameState.Game;

			if(from_menu) 
			{
				m_backBitmap.Dispose();
				m_backBitmap = new Bitmap(this.mapWidth, this.mapHeight);
			}

			// From the menu or during a game, a load leaves behind the old game's reports, its end
			// and the watching of the computer players.
			this.battleReportList.Clear();
			m_endGame = false;
			follow_ai_moves = false;
			fleetList.Clear();

			FileStream fileStream = new FileStream(this.strDataDir+"save.sv", FileMode.Open);
			BinaryReader reader = new BinaryReader(fileStream);

			// Each read must match the order of the writes in SaveGame. The map size and viewport
			// come from the file and replace the current values.
			playersNum = reader.ReadInt32();

			mapSize    = reader.ReadInt32();
			planetFrame = reader.ReadInt32();

			mapWidth   = reader.ReadInt32();
			mapHeight  = reader.ReadInt32();

			num_planets = reader.ReadInt32();
			planetSize = reader.ReadInt32();

			selectedPlanet = reader.ReadInt32();
			selectedFleet  = reader.ReadInt32();

			vpx = reader.ReadInt32();
			vpy = reader.ReadInt32();

			this.players = new Player[this.playersNum];

			for(int i = 0; i < playersNum; ++i) 
			{
				int str_len = reader.ReadInt32();

				string str= "";
				// Rebuilds the name from the exact number of characters written after its length.
				for(int j = 0; j < str_len; ++j) 
				{
					str += reader.ReadChar();
				}

				players[i] = new Player();
				players[i].name = str;

				players[i].id = reader.ReadInt32();
				players[i].state = reader.ReadInt32();
				players[i].ship_built = reader.ReadInt32();
				players[i].planets_conquered = reader.ReadInt32();
			}

			// The planet and fleet arrays are rebuilt from scratch, so nothing from the previous
			// game stays apart from settings and controls.
			planets = new Planet[num_planets];
			for(int i = 0; i < num_planets; ++i) 
			{
				planets[i] = new Planet();
				planets[i].SetPos(reader.ReadInt32(), reader.ReadInt32());
				planets[i].production = reader.ReadInt32();
				planets[i].ships = reader.ReadInt32();
				planets[i].owner = reader.ReadInt32();
				planets[i].type = reader.ReadInt32();
				planets[i].size = reader.ReadInt32();
				planets[i].moon = reader.ReadInt32();
				planets[i].angle = reader.ReadInt32();
				planets[i].moon_speed = reader.ReadInt32();
				planets[i].SetShipSpeed(reader.ReadInt32());
				
				planets[i].defence = reader.ReadInt32();
				planets[i].production_bonus = reader.ReadInt32();				
				planets[i].ship_speed_bonus = reader.ReadInt32();

				planets[i].curr_upgrade = reader.ReadInt32();
				planets[i].curr_progress = reader.ReadInt32();
			}

			int flt_len = reader.ReadInt32();

			for(int i = 0; i < flt_len; ++i) 
			{
				Fleet fleet = new Fleet();

				fleet.ships = reader.ReadInt32();

				fleet.owner = reader.ReadInt32();

				fleet.dest_x = reader.ReadInt32();

				fleet.dest_y = reader.ReadInt32();

				fleet.SetPos(reader.ReadInt32(), reader.ReadInt32());

				fleet.selected = reader.ReadInt32();

				fleet.speed = reader.ReadInt32();

				fleetList.Add(fleet);
			}
				
			reader.Close();
			fileStream.Close();

			// Switches to game mode only when the load started from the menu. In a running game
			// the controls are already in place.
			if(from_menu) 
			{
				this.gameState = GameState.Game;
				this.HideMenuUI();
				this.ShowGameUI();
			}
			this.Invalidate();
		}

		/// <summary>
		/// Opens Options without blocking the game window.
		/// </summary>
		private void menuOptions_Click(object sender, System.EventArgs e)
		{
			OptionsForm options = new OptionsForm();
			options.Show();
		}

		/// <summary>
		/// Reloads this form's Settings object, the one the drawing and report code read.
		/// </summary>
		public void ReloadSettings()
		{
			this.settings.Load();
		}

		/// <summary>
		/// Clears the loaded sounds before closing the form.
		/// </summary>
		public void ForceExit() 
		{
			SoundModule.GetInstance().ClearSounds();
			this.Close();
		}
	
		public string GetDataDir() 
		{
			return strDataDir;
		}

		/// <summary>
		/// Public count of the player's planets, built in menuPlanet_Click. Timer_Tick resets it to
		/// 0 on each tick while a game runs.
		/// </summary>
		public int counter = 0;

		/// <summary>
		/// Opens the planet dialog only for a selected planet owned by player 0, passing its type+1
		/// (matching the planet_01 to planet_05 image numbers) and the number of planets the player
		/// owns. Otherwise it posts a hint to the message line.
		/// </summary>
		private void menuPlanet_Click(object sender, System.EventArgs e)
		{
			
			if(this.selectedPlanet >= 0 && this.planets[this.selectedPlanet].owner == 0) 
			{
				PlanetForm planetForm = new PlanetForm();
				planetForm.SetPlanetBack(this.planets[this.selectedPlanet].type+1);

				for(int i = 0; i < this.planets.Length; ++i) 
				{
					if(this.planets[i].owner == 0) 
					{
						counter++;
					}
				}

				planetForm.SetPlanetCount(counter);

				if(planetForm.ShowDialog() == DialogResult.Cancel) 
				{
					planetForm.Dispose();
				}
			} 
			else 
			{
				MessagesSystem.GetInstance().Add("Select your planet first");
			}
		}

		/// <summary>
		/// Returns the selected planet's base production, or -1 when no planet is selected. The
		/// accessors below follow the same rule for speed, ships, defence and type.
		/// </summary>
		public int GetCurrShipProduction() 
		{
			if(this.selectedPlanet >= 0) 
			{
				return this.planets[this.selectedPlanet].production;
			} 
			else 
			{
				return -1;
			}
		}

		public int GetCurrShipSpeed() 
		{
			if(this.selectedPlanet >= 0) 
			{
				return this.planets[this.selectedPlanet].GetShipSpeed();
			} 
			else 
			{
				return -1;
			}	
		}

		public int GetCurrShipCount() 
		{
			if(this.selectedPlanet >= 0) 
			{
				return this.planets[this.selectedPlanet].ships;
			} 
			else 
			{
				return -1;
			}	
		}

		public int GetCurrShipDefence() 
		{
			if(this.selectedPlanet >= 0) 
			{
				return this.planets[this.selectedPlanet].defence;
			} 
			else 
			{
				return -1;
			}	
		}

		public int GetCurrPlanetType() 
		{
			if(this.selectedPlanet >= 0) 
			{
				return this.planets[this.selectedPlanet].type;
			} 
			else 
			{
				return -1;
			}	
		}

		/// <summary>
		/// MainMenu is the zero value, so a new form starts in the menu state.
		/// </summary>
		private enum GameState 
		{
			MainMenu = 0,
			Game = 1
		}

		/// <summary>
		/// Opens the help dialog and blocks the game window until it closes.
		/// </summary>
		private void menuHowToPlay_Click(object sender, System.EventArgs e)
		{
			HowToPlay howto = new HowToPlay();
			howto.ShowDialog();
		}

		/// <summary>
		/// SaveGame itself returns without writing outside a game, and HideGameUI also disables
		/// this menu item there.
		/// </summary>
		private void menuSave_Click(object sender, System.EventArgs e)
		{
			SaveGame();		
		}

		private void menuLoad_Click(object sender, System.EventArgs e)
		{
			LoadGame();
		}
	
	}
}
