using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace UniverseConquest2.Tests
{
    public class SaveTests : GameTest
    {
        public SaveTests()
        {
            // Each test starts with no save file, and the load test depends on that.
            File.Delete(SaveFile);
        }

        /// <summary>
        /// Flattens players, planets with their moon and bonus fields, fleets, the selected planet
        /// and the map width into one string. A loaded game must match it field by field.
        /// </summary>
        string Snapshot()
        {
            StringBuilder s = new StringBuilder();
            foreach (Player p in Players)
                s.AppendFormat("{0} {1} {2} {3};", p.name, p.state, p.ship_built, p.planets_conquered);
            foreach (Planet p in Planets)
                s.AppendFormat("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12} {13} {14};", p.GetPx(), p.GetPy(), p.production, p.ships, p.owner,
                    p.type, p.size, p.moon, p.moon_speed, p.GetBasicShipSpeed(), p.defence, p.production_bonus, p.ship_speed_bonus, p.curr_upgrade, p.curr_progress);
            foreach (Fleet f in Fleets)
                s.AppendFormat("{0} {1} {2} {3} {4} {5} {6};", f.ships, f.owner, f.dest_x, f.dest_y, f.GetPx(), f.GetPy(), f.speed);
            s.AppendFormat("{0} {1}", form.GetSelectedPlanet(), Get(form, "mapWidth"));
            return s.ToString();
        }

        [Fact]
        public void ASavedGameLoadsAgainAsTheSameGameWithItsMoonsTurning()
        {
            Play(2, 10, "Ann");
            Planets[3].moon = 1;
            Planets[3].moon_speed = 2;
            Planets[4].ship_speed_bonus = 3;
            AddFleet(1, 9, 10, 20, 300, 400);
            string saved = Snapshot();

            Assert.Equal(new string[] { "Game Saved" }, Answering(delegate { Menu("menuSave"); }, Close));
            // The form is forced shut and a new one started, so the reload has only the file to go
            // on.
            form.ForceExit();
            form.Dispose();

            form = Start();
            // A load that finds the file raises no dialog and goes straight to the game screen.
            Assert.Empty(Answering(delegate { Click("loadGameBtn"); }));
            Assert.Equal("Game", State);
            Assert.True(Shown("endTurnBtn"));
            Assert.Equal(saved, Snapshot());
            // Removes the save so it cannot reach other tests.
            File.Delete(SaveFile);
        }

        [Fact]
        public void LoadWithoutASaveSaysSoAndStaysOnTheMenu()
        {
            Assert.Equal(new string[] { "There is no saved game" }, Answering(delegate { Click("loadGameBtn"); }, Close));
            Assert.Equal("MainMenu", State);
            Assert.True(Shown("playGameBtn"));
            Assert.False(Shown("endTurnBtn"));
        }
    }
}
