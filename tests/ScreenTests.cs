using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace UniverseConquest2.Tests
{
    public class ScreenTests : GameTest
    {
        /// <summary>
        /// Returns the first open form of type T, or null. It serves forms that are still open
        /// after their menu item returns.
        /// </summary>
        static T Find<T>() where T : Form
        {
            foreach (Form f in Application.OpenForms)
                if (f is T)
                    return (T)f;
            return null;
        }

        [Fact]
        public void PlanetScreenShowsTheSelectedPlanetAndRunsItsUpgrades()
        {
            Play(1, 10, "Ann");
            // The human owns planets 0, 1 and 2 and the computer owns 3, so the planet screen
            // counts 3.
            Owners(0, 0, 0, 1);
            Roll(1);
            Set(form, "selectedPlanet", 0);
            Planets[0].production_bonus = 1;
            Planets[2].defence = 2;
            object count = null;
            int[] walked = new int[2];
            List<string> seen = Answering(delegate { Menu("menuPlanet"); }, delegate(Form f)
            {
                count = Get(f, "planet_count");
                // Upgrade kinds 1, 2 and 3 are production, speed and defence. Next and prev also
                // move the main form's selection.
                Click(f, "upgradeProductionBtn");
                Click(f, "nextPlanet");
                walked[0] = form.GetSelectedPlanet();
                Click(f, "upgradeSpeedBtn");
                Click(f, "nextPlanet");
                Click(f, "upgradeDefenceBtn");
                Click(f, "prevPlanet");
                walked[1] = form.GetSelectedPlanet();
                f.Close();
            });

            Assert.Equal(new string[] { "PlanetForm" }, seen);
            Assert.Equal(3, count);
            Assert.Equal(new int[] { 1, 1 }, walked);
            Assert.Equal(new int[] { 1, 2, 3 }, new int[] { Planets[0].curr_upgrade, Planets[1].curr_upgrade, Planets[2].curr_upgrade });
            // Each lasts bonus*2+1 turns: 3 for production, 1 for speed, 5 for defence.
            int[] done = new int[3];
            for (int turn = 1; turn <= 5; turn++)
            {
                form.EndTurn();
                // The starting levels are taken off, so a value of 1 means that planet's upgrade
                // has landed.
                int[] bonus = { Planets[0].production_bonus - 1, Planets[1].ship_speed_bonus, Planets[2].defence - 2 };
                for (int p = 0; p < 3; p++)
                    if (bonus[p] == 1 && done[p] == 0)
                        done[p] = turn;
            }
            Assert.Equal(new int[] { 3, 1, 5 }, done);

            // Planet 3 belongs to the computer, so the menu opens nothing and posts a message.
            Set(form, "selectedPlanet", 3);
            Assert.Empty(Answering(delegate { Menu("menuPlanet"); }));
            Assert.Equal("Select your planet first", MessagesSystem.GetInstance().GetMessages()[0]);
        }

        [Fact]
        public void OptionsOkStoresTheSettingsAndCancelDoesNot()
        {
            Menu("menuOptions");
            OptionsForm options = Find<OptionsForm>();
            ((CheckBox)Get(options, "checkPlanetInfo")).Checked = false;
            ((CheckBox)Get(options, "checkFleetDest")).Checked = false;
            ((MenuItem)Get(options, "menuOK")).PerformClick();

            // OK writes all six values: the two unchecked boxes as 0 and the rest as 1. The form's
            // own settings object follows.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SellaVex\UC2");
            Assert.Equal(new object[] { 0, 0, 1, 1, 1, 1 }, new object[] { key.GetValue("showPlanetInfo"), key.GetValue("showFleetDest"),
                key.GetValue("showRaports"), key.GetValue("soundEnabled"), key.GetValue("backgroundMusicEnabled"), key.GetValue("buttonSounds") });
            Settings read = Field<Settings>("settings");
            Assert.Equal(0, read.showPlanetInfo);
            Assert.Equal(0, read.showFleetDest);

            Menu("menuOptions");
            options = Find<OptionsForm>();
            // The reopened form reads the stored values back. Cancel writes nothing.
            Assert.False(((CheckBox)Get(options, "checkPlanetInfo")).Checked);
            ((CheckBox)Get(options, "checkPlanetInfo")).Checked = true;
            ((MenuItem)Get(options, "menuCancel")).PerformClick();
            Assert.Equal(0, Registry.CurrentUser.OpenSubKey(@"Software\SellaVex\UC2").GetValue("showPlanetInfo"));
        }

        [Fact]
        public void AboutShowsTheTitleAndItsSiteButtonRunsTheBrowser()
        {
            // The About button runs a fixed executable under /windows. A shell script placed there
            // records its arguments in a temp file, and any existing /windows is moved aside and
            // restored in finally.
            string dir = Path.Combine(Path.GetTempPath(), "game-tests-browser");
            string args = Path.Combine(dir, "args");
            bool had = File.Exists("/windows") || Directory.Exists("/windows");
            if (had)
                Directory.Move("/windows", "/windows.game-tests");
            try
            {
                Directory.CreateDirectory("/windows");
                File.WriteAllText("/windows/Opera9.exe", "#!/bin/sh\necho \"$@\" > " + args + "\n");
                Process.Start("chmod", "+x /windows/Opera9.exe").WaitForExit();
                Directory.CreateDirectory(dir);
                // Clears any arguments file from an earlier run before the click.
                File.Delete(args);

                Menu("menuAbout");
                AboutForm about = Find<AboutForm>();
                Assert.Equal("Universe conquest 2", Get(about, "mTitle"));
                Click(about, "sellavexUrlBtn");
                // Waits up to 100 * 50 ms = 5 s for the script to start writing, then 100 ms more
                // so it can finish.
                for (int i = 0; i < 100 && !File.Exists(args); i++)
                    Thread.Sleep(50);
                Thread.Sleep(100);
                Assert.Equal("http://www.mobihand.com\n", File.ReadAllText(args));
            }
            finally
            {
                Directory.Delete("/windows", true);
                if (had)
                    Directory.Move("/windows.game-tests", "/windows");
            }
        }

        [Fact]
        public void HowToPlayPagesForwardAndBackAndStopsAtBothEnds()
        {
            List<int> pages = new List<int>();
            List<bool> buttons = new List<bool>();
            Answering(delegate { Menu("menuHowToPlay"); }, delegate(Form f)
            {
                HowToPlay h = (HowToPlay)f;
                // Five steps each way from page 0 reach the last page, 4, and then return to 0.
                // Next is hidden on the last page and prev on the first.
                for (int i = 0; i < 5; i++)
                    h.nextBtnClicked(null, EventArgs.Empty);
                pages.Add((int)Get(h, "currFragment"));
                buttons.Add(((Control)Get(h, "nextBtn")).Visible);
                buttons.Add(((Control)Get(h, "prevBtn")).Visible);
                for (int i = 0; i < 5; i++)
                    h.prevBtnClicked(null, EventArgs.Empty);
                pages.Add((int)Get(h, "currFragment"));
                buttons.Add(((Control)Get(h, "nextBtn")).Visible);
                buttons.Add(((Control)Get(h, "prevBtn")).Visible);
                f.Close();
            });
            Assert.Equal(new int[] { 4, 0 }, pages);
            Assert.Equal(new bool[] { false, true, true, false }, buttons);
        }

        [Fact]
        public void ExitToMenuAsksAndLeavesNothingOfTheGame()
        {
            Play(1, 10, "Ann");
            Owners(0, 1, 1);
            Roll(1);
            // One battle at end of turn brings up the reports list.
            Attack(0, 1, 5);
            Click("endTurnBtn");
            Assert.True(Shown("listReports"));

            // No keeps the game running. Yes returns to the menu with the reports list hidden and
            // emptied.
            Assert.Equal(new string[] { "Do you really want exit current game?" }, Answering(delegate { Menu("menuExittomenu"); }, No));
            Assert.Equal("Game", State);
            Answering(delegate { Menu("menuExittomenu"); }, Yes);
            Assert.Equal("MainMenu", State);
            Assert.True(Shown("playGameBtn"));
            Assert.False(Shown("listReports"));
            Assert.Empty(Field<ListBox>("listReports").Items);
            Assert.False(Shown("closeReportsBtn"));
        }

        [Fact]
        public void ExitAsksAndClosesTheGame()
        {
            Assert.Equal(new string[] { "Do you really want exit game?" }, Answering(delegate { Menu("menuExit"); }, No));
            Assert.False(form.IsDisposed);
            // Yes disposes the main form.
            Answering(delegate { Menu("menuExit"); }, Yes);
            Assert.True(form.IsDisposed);
        }
    }
}
