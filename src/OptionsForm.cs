/*
 * Settings screen that mirrors stored integer flags onto checkboxes and writes them back when OK
 * is chosen. The constructor loads Settings and ticks each box whose flag is above zero.
 * menuOK_Click stores each box as 0 or 1, starts or stops sound through SoundModule, saves, asks
 * the main form to reload its settings and closes. The Click handlers keep checkSound consistent
 * with the music and button-sound boxes, and Cancel closes without saving.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace UniverseConquest2
{
    public class OptionsForm : Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Loaded in the constructor and saved only from menuOK_Click, so choices made before
        /// Cancel are dropped.
        /// </summary>
        Settings set = new Settings();

        public OptionsForm()
        {
            InitializeComponent();

            set.Load();
            // Any value above zero counts as on; other boxes keep the unchecked state they start
            // with.
            if (set.showFleetDest > 0)
            {
                checkFleetDest.Checked = true;
            }
            if (set.showPlanetInfo > 0)
            {
                checkPlanetInfo.Checked = true;
            }           
            if (set.showRaports > 0)
            {
                checkShowRaports.Checked = true;
            }            
            if (set.backgroundMusicEnabled > 0)
            {
                checkMusic.Checked = true;                
            }
            if (set.soundEnabled > 0)
            {
                checkSound.Checked = true;
            }
            if (set.buttonSounds > 0)
            {
                checkButtonSounds.Checked = true;
            }
        }

        private void menuCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void checkBox2_CheckStateChanged(object sender, EventArgs e)
        {
            
        }

        private void menuOK_Click(object sender, EventArgs e)
        {
            // Each flag is reset first and raised only for a ticked box, so these six saved values
            // are 0 or 1.
            set.showFleetDest = 0;
            if (checkFleetDest.Checked)
            {
                set.showFleetDest = 1;
            }

            set.showPlanetInfo = 0;
            if (checkPlanetInfo.Checked)
            {
                set.showPlanetInfo = 1;
            }

            set.showRaports = 0;
            if (checkShowRaports.Checked)
            {
                set.showRaports = 1;
            }
            
            set.backgroundMusicEnabled = 0;
            if (checkMusic.Checked)
            {
                set.backgroundMusicEnabled = 1;
                SoundModule.GetInstance().Play("back_music");
                // Ticking music forces checkSound on here so the sound block below enables sound;
                // that block must stay after both this one and the button-sound block.
                checkSound.Checked = true;
            }
            else
            {
                SoundModule.GetInstance().Stop("back_music");
            }

            set.buttonSounds = 0;
            if (checkButtonSounds.Checked)
            {
                set.buttonSounds = 1;
                checkSound.Checked = true;
            }

            set.soundEnabled = 0;
            if (checkSound.Checked)
            {
                SoundModule.GetInstance().EnableSound(true);
                if (checkMusic.Checked)
                {
                    // Play is called again here, after EnableSound(true), whenever music is
                    // ticked.
                    SoundModule.GetInstance().Play("back_music");
                }                
                set.soundEnabled = 1;
            }
            else
            {
                SoundModule.GetInstance().EnableSound(false);
                SoundModule.GetInstance().StopAll();
            }

            set.Save();

            UniverseForm.GetInstance().ReloadSettings();

            this.Close();
        }

        private void checkSound_CheckStateChanged(object sender, EventArgs e)
        {

        }

        private void checkSound_Click(object sender, EventArgs e)
        {
            // Both sub-options are cleared and then ticked only if checkSound is checked, so they
            // follow the master box either way.
            checkMusic.Checked = false;
            checkButtonSounds.Checked = false;

            if (checkSound.Checked)
            {
                checkMusic.Checked = true;
                checkButtonSounds.Checked = true;
            }
        }

        private void checkMusic_Click(object sender, EventArgs e)
        {
            // Turning music on also ticks checkSound; turning it off leaves checkSound alone.
            if (checkMusic.Checked)
            {
                checkSound.Checked = true;
            }
        }

        private void checkButtonSounds_Click(object sender, EventArgs e)
        {
            if (checkButtonSounds.Checked)
            {
                checkSound.Checked = true;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menu = new System.Windows.Forms.MainMenu();
            this.menuOK = new System.Windows.Forms.MenuItem();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.checkFleetDest = new System.Windows.Forms.CheckBox();
            this.checkPlanetInfo = new System.Windows.Forms.CheckBox();
            this.checkShowRaports = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.checkMusic = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.checkButtonSounds = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.checkSound = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // menu
            // 
            this.menu.MenuItems.Add(this.menuOK);
            this.menu.MenuItems.Add(this.menuCancel);
            // 
            // menuOK
            // 
            this.menuOK.Text = "OK";
            this.menuOK.Click += new System.EventHandler(this.menuOK_Click);
            // 
            // menuCancel
            // 
            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new System.EventHandler(this.menuCancel_Click);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Black;
            this.label3.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.label3.Location = new System.Drawing.Point(52, 110);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(172, 20);
            this.label3.Text = "Show fleet destinations";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Black;
            this.label2.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.label2.Location = new System.Drawing.Point(52, 87);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(172, 20);
            this.label2.Text = "Show planet info";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Black;
            this.label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.label1.Location = new System.Drawing.Point(52, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(172, 33);
            this.label1.Text = "Show battle reports at end of turn";
            // 
            // checkFleetDest
            // 
            this.checkFleetDest.BackColor = System.Drawing.Color.Black;
            this.checkFleetDest.Location = new System.Drawing.Point(20, 110);
            this.checkFleetDest.Name = "checkFleetDest";
            this.checkFleetDest.Size = new System.Drawing.Size(26, 20);
            this.checkFleetDest.TabIndex = 8;
            // 
            // checkPlanetInfo
            // 
            this.checkPlanetInfo.BackColor = System.Drawing.Color.Black;
            this.checkPlanetInfo.Location = new System.Drawing.Point(20, 87);
            this.checkPlanetInfo.Name = "checkPlanetInfo";
            this.checkPlanetInfo.Size = new System.Drawing.Size(26, 20);
            this.checkPlanetInfo.TabIndex = 5;
            // 
            // checkShowRaports
            // 
            this.checkShowRaports.BackColor = System.Drawing.Color.Black;
            this.checkShowRaports.Location = new System.Drawing.Point(20, 50);
            this.checkShowRaports.Name = "checkShowRaports";
            this.checkShowRaports.Size = new System.Drawing.Size(26, 20);
            this.checkShowRaports.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Black;
            this.label4.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Regular);
            this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.label4.Location = new System.Drawing.Point(30, 14);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(172, 33);
            this.label4.Text = "Settings";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Black;
            this.label5.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
            this.label5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.label5.Location = new System.Drawing.Point(59, 155);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(176, 20);
            this.label5.Text = "Enable background music";
            // 
            // checkMusic
            // 
            this.checkMusic.BackColor = System.Drawing.Color.Black;
            this.checkMusic.Location = new System.Drawing.Point(33, 155);
            this.checkMusic.Name = "checkMusic";
            this.checkMusic.Size = new System.Drawing.Size(26, 20);
            this.checkMusic.TabIndex = 12;
            this.checkMusic.Click += new System.EventHandler(this.checkMusic_Click);
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.Black;
            this.label6.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
            this.label6.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.label6.Location = new System.Drawing.Point(59, 177);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(172, 20);
            this.label6.Text = "Enable buttons sound";
            // 
            // checkButtonSounds
            // 
            this.checkButtonSounds.BackColor = System.Drawing.Color.Black;
            this.checkButtonSounds.Location = new System.Drawing.Point(33, 177);
            this.checkButtonSounds.Name = "checkButtonSounds";
            this.checkButtonSounds.Size = new System.Drawing.Size(26, 20);
            this.checkButtonSounds.TabIndex = 15;
            this.checkButtonSounds.Click += new System.EventHandler(this.checkButtonSounds_Click);
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.Black;
            this.label7.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(1)));
            this.label7.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.label7.Location = new System.Drawing.Point(52, 132);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(172, 20);
            this.label7.Text = "Enable sound";
            // 
            // checkSound
            // 
            this.checkSound.BackColor = System.Drawing.Color.Black;
            this.checkSound.Location = new System.Drawing.Point(20, 132);
            this.checkSound.Name = "checkSound";
            this.checkSound.Size = new System.Drawing.Size(26, 20);
            this.checkSound.TabIndex = 18;
            this.checkSound.CheckStateChanged += new System.EventHandler(this.checkSound_CheckStateChanged);
            this.checkSound.Click += new System.EventHandler(this.checkSound_Click);
            // 
            // OptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.checkSound);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.checkButtonSounds);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.checkMusic);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkFleetDest);
            this.Controls.Add(this.checkPlanetInfo);
            this.Controls.Add(this.checkShowRaports);
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.menu;
            this.Name = "OptionsForm";
            this.Text = "OptionsForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.MainMenu menu;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkFleetDest;
        private System.Windows.Forms.CheckBox checkPlanetInfo;
        private System.Windows.Forms.CheckBox checkShowRaports;
        private System.Windows.Forms.MenuItem menuOK;
        private System.Windows.Forms.MenuItem menuCancel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox checkMusic;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox checkButtonSounds;
        private System.Windows.Forms.Label label7;
        /// <summary>
        /// Master sound switch: its Click handler sets checkMusic and checkButtonSounds to match
        /// it, and ticking either of those ticks it back on.
        /// </summary>
        private System.Windows.Forms.CheckBox checkSound;
    }
}
