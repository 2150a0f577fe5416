using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace UniverseConquest2.Tests
{
    public class RuleTests : GameTest
    {
        [Fact]
        public void SliderKeepsItsValueInRange()
        {
            gTrackBar t = new gTrackBar();
            // A range whose max equals its min is widened so that max is min + 1.
            t.SetMinMax(5, 5);
            Assert.Equal(6, Get(t, "max"));
            // SetValue clamps into [min, max], and the up and down buttons stop at the ends.
            t.SetValue(15);
            Assert.Equal(6, t.GetValue());
            t.upBtn_Click(null, EventArgs.Empty);
            Assert.Equal(6, t.GetValue());
            t.SetValue(-3);
            Assert.Equal(5, t.GetValue());
            t.downBtn_Click(null, EventArgs.Empty);
            Assert.Equal(5, t.GetValue());
            // A new range pulls the current value of 5 up to its new minimum.
            t.SetMinMax(7, 9);
            Assert.Equal(7, t.GetValue());
        }

        [Fact]
        public void SliderMapsThePointerAndMovesOnlyWhileDragged()
        {
            gTrackBar t = new gTrackBar();
            t.Size = new Size(252, 23);
            t.SetMinMax(0, 9);
            t.SetValue(2);
            // Without the left button held, a move changes nothing. With it held, the middle of
            // the 252 px track picks 5 of 0..9.
            Call(t, "OnMouseMove", Mouse(MouseButtons.None, 126, 5));
            Assert.Equal(2, t.GetValue());
            Call(t, "OnMouseMove", Mouse(MouseButtons.Left, 126, 5));
            Assert.Equal(5, t.GetValue());
            Call(t, "OnMouseUp", Mouse(MouseButtons.Left, 10, 5));
            Assert.Equal(5, t.GetValue());
            Call(t, "OnMouseUp", Mouse(MouseButtons.Left, 240, 5));
            Assert.Equal(9, t.GetValue());

            // A range above 0 draws the slider where the pointer that picks the value stands.
            t.SetMinMax(10, 19);
            Call(t, "OnMouseUp", Mouse(MouseButtons.Left, 126, 5));
            Assert.Equal(15, t.GetValue());
            Assert.Equal(126, Get(t, "sliderPos"));
        }

        [Fact]
        public void CalcAngleTurnsTheDirectionIntoDegrees()
        {
            // Y grows downward and angles run clockwise from straight down: down is 0, left 90, up
            // 180 and right 270.
            Assert.Equal(270, form.CalcAngle(0, 0, 10, 0));
            Assert.Equal(90, form.CalcAngle(0, 0, -10, 0));
            Assert.Equal(0, form.CalcAngle(0, 0, 0, 10));
            Assert.Equal(180, form.CalcAngle(0, 0, 0, -10));
        }

        [Fact]
        public void SinCosTableWrapsAnyAngle()
        {
            SinCosTable t = SinCosTable.GetInstance();
            // Angles wrap modulo 360 either way: -90 is 270, and 725 is 2 * 360 + 5. Results are
            // compared to 9 decimals.
            Assert.Equal(t.Sin(270), t.Sin(-90));
            Assert.Equal(-1, t.Sin(270), 9);
            Assert.Equal(t.Cos(5), t.Cos(725));
            Assert.Equal(1, t.Cos(360), 9);
        }

        [Fact]
        public void ArrowTurnsAboutItsCentreAndIsCentredOnTheOffset()
        {
            Arrow a = new Arrow();
            // The array is fetched once. Rotate and MoveDrawingOffset overwrite it in place, so
            // later asserts see the new points.
            Point[] points = (Point[])Get(a, "drawing_points");
            a.SetAngle(90);
            // Rotate starts from the base shape each time, so two turns at 90 match one. At 180
            // the tip (8, 0) mirrors through the centre (8, 14) to (8, 28).
            a.Rotate();
            a.Rotate();
            Assert.Equal(new Point(22, 14), points[0]);
            a.SetAngle(180);
            a.Rotate();
            Assert.Equal(new Point(8, 28), points[0]);
            a.SetAngle(0);
            // The offset marks the centre: the points span 92..108 and 36..64 around (100, 50).
            a.SetDrawingOffset(100, 50);
            a.Rotate();
            a.MoveDrawingOffset();
            Assert.Equal(new Point[] { new Point(100, 36), new Point(108, 64), new Point(100, 56), new Point(92, 64) }, points);
        }

        [Fact]
        public void ShipSpeedAddsTenPercentABonusLevelAndTruncates()
        {
            Planet p = new Planet();
            // Each bonus level adds 10 % of the basic speed, then the result is truncated: 10 + 5
            // * 1 = 15, and 15 + 1.5 = 16.5 gives 16.
            p.SetShipSpeed(10);
            p.ship_speed_bonus = 5;
            Assert.Equal(15, p.GetShipSpeed());
            p.SetShipSpeed(15);
            p.ship_speed_bonus = 1;
            Assert.Equal(16, p.GetShipSpeed());
            Assert.Equal(15, p.GetBasicShipSpeed());
        }

        [Fact]
        public void SettingsLoadWritesDefaultsWhenTheKeyIsMissing()
        {
            // Passing false makes the delete pass quietly when the key is already absent, so Load
            // never finds one.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\SellaVex\UC2", false);
            Settings s = new Settings();
            s.Load();
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SellaVex\UC2");
            foreach (string name in new string[] { "showFleetDest", "showRaports", "showPlanetInfo", "soundEnabled", "backgroundMusicEnabled", "buttonSounds" })
                Assert.Equal(1, key.GetValue(name));
            Assert.Equal(1, s.showRaports);
        }

        [Fact]
        public void SoundsAreFoundByTheirFirstName()
        {
            SoundModule sounds = SoundModule.GetInstance();
            sounds.ClearSounds();
            // Two sounds share the name "twice". Lookups take the first, so Stop marks only list
            // entry 0.
            sounds.AddSound(form.GetDataDir() + "click.wav", "twice");
            sounds.AddSound(form.GetDataDir() + "click.wav", "twice");
            sounds.AddSound(form.GetDataDir() + "click.wav", "other");
            System.Collections.IList list = (System.Collections.IList)Get(sounds, "sound_list");
            try
            {
                // Stop reaches the player at once (Mono's SoundPlayer marks it stopped); Play
                // hands the player to a pool thread.
                sounds.Stop("unknown");
                // An unknown name throws nothing, on Stop or on Play.
                sounds.Stop("twice");
                bool[] stopped = new bool[3];
                for (int i = 0; i < 3; i++)
                    stopped[i] = (bool)Get(Get(list[i], "snd_player"), "stopped");
                Assert.Equal(new bool[] { true, false, false }, stopped);

                sounds.Play("unknown");
                // With sound on, a null name throws. With sound off, Play and PlayLoop take null
                // without throwing.
                Assert.Throws<NullReferenceException>(delegate { sounds.Play(null); });
                sounds.EnableSound(false);
                sounds.Play(null);
                sounds.PlayLoop(null);
            }
            finally
            {
                // The module is one instance shared by all tests, so it is left enabled and empty.
                sounds.EnableSound(true);
                sounds.ClearSounds();
            }
            Assert.Empty(list);
        }

        [Fact]
        public void MessagesShowTheLastOneUntilCleared()
        {
            // GetMessages hands back the live array, so Add and Clear show in it without a fresh
            // call. Only the newest message fills slot 0.
            string[] shown = MessagesSystem.GetInstance().GetMessages();
            MessagesSystem.GetInstance().Add("a");
            MessagesSystem.GetInstance().Add("b");
            Assert.Equal(new string[] { "b", null, null }, shown);
            MessagesSystem.GetInstance().Clear();
            Assert.Equal(new string[] { null, null, null }, shown);
        }

        [Fact]
        public void TrialCountIsReadBackUnderItsNameAndTicksOnlyInADemo()
        {
            ExpirationManager demo = new ExpirationManager(true);
            ExpirationManager full = new ExpirationManager(false);
            object demoTimer = Get(demo, "expTimer");
            object fullTimer = Get(full, "expTimer");
            // Both timers are disposed at the end so they never tick into later tests.
            try
            {
                // A demo reports 60 minutes here, and each tick stores one less under minutesLeft.
                Assert.Equal(60, demo.CheckExpirationTime());
                demo.expTimer_Tick(demoTimer, EventArgs.Empty);
                Assert.Equal(59, Registry.LocalMachine.OpenSubKey(@"Software\SellaVex\UC2").GetValue("minutesLeft"));
                Assert.Equal(59, demo.CheckExpirationTime());

                // The full version reads the same stored count, but its tick leaves it at 59.
                Assert.Equal(59, full.CheckExpirationTime());
                full.expTimer_Tick(fullTimer, EventArgs.Empty);
                Assert.Equal(59, full.GetMinutesLeft());
                Assert.Equal(59, Registry.LocalMachine.OpenSubKey(@"Software\SellaVex\UC2").GetValue("minutesLeft"));

                // Any stored count below zero comes back as -1.
                Registry.LocalMachine.CreateSubKey(@"Software\SellaVex\UC2").SetValue("minutesLeft", -5);
                Assert.Equal(-1, demo.CheckExpirationTime());
            }
            finally
            {
                ((Timer)demoTimer).Dispose();
                ((Timer)fullTimer).Dispose();
            }
        }
    }
}
