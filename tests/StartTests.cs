using Xunit;

namespace UniverseConquest2.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void StartsOnTheMainMenu()
        {
            Assert.True(Shown("playGameBtn"));
            Assert.True(Shown("loadGameBtn"));
            Assert.False(Shown("endTurnBtn"));
            Assert.False(Shown("makeFleetBtn"));
            Assert.False(Shown("nextPlanetBtn"));
            // The defaults are the name "Player", two computer players, ten planets and a Medium
            // map.
            Assert.Equal("Player", Field<gEdit>("playerNameEdit").Text);
            Assert.Equal(2, Field<gTrackBar>("playerCountSlider").GetValue());
            Assert.Equal(10, Field<gTrackBar>("planetCountSlider").GetValue());
            Assert.Equal("Medium", Field<gButton>("mapSizeBtn").Text);
            // Scaled from the 800x600 screen that the window is maximized to, not its first size.
            Assert.Equal(2, form.GetScaleFactor());
        }

        [Fact]
        public void MapSizeButtonCyclesSizesWithThePlanetRange()
        {
            gTrackBar planets = Field<gTrackBar>("planetCountSlider");
            // Starting from Medium, each click moves on one size and sets the planet slider's
            // maximum: Big 50, Huge 100, Small 10, then Medium 30 again.
            string[] names = { "Big", "Huge", "Small", "Medium" };
            int[] most = { 50, 100, 10, 30 };
            for (int i = 0; i < 4; i++)
            {
                Click("mapSizeBtn");
                Assert.Equal(names[i], Field<gButton>("mapSizeBtn").Text);
                Assert.Equal(most[i], Get(planets, "max"));
            }
        }

        [Fact]
        public void PlayMakesPlayersAndPlanetsAndSelectsTheHumansPlanet()
        {
            Play(2, 12, "Ann");

            Assert.Equal("Game", State);
            Assert.True(Shown("endTurnBtn"));
            Assert.False(Shown("playGameBtn"));
            Assert.Equal(3, Players.Length);
            Assert.Equal("Ann", Players[0].name);
            Assert.Equal(12, Planets.Length);
            // Each of the three players starts with exactly one planet, and the human's planet is
            // selected.
            for (int p = 0; p < 3; p++)
                Assert.Single(Planets, delegate(Planet pl) { return pl.owner == p; });
            Assert.Equal(0, Planets[form.GetSelectedPlanet()].owner);
            // The game screen's bottom row lies inside the client area.
            Assert.True(Field<gButton>("endTurnBtn").Bottom <= form.ClientSize.Height);
        }

        [Fact]
        public void PlayNamesAnEmptyNamePlayerAndRaisesTooFewPlanets()
        {
            // Nine computer players and the human make ten. Three planets are too few for them and
            // become twelve, and an empty name becomes "Player".
            Play(9, 3, "");

            Assert.Equal("Player", Players[0].name);
            Assert.Equal(10, Players.Length);
            Assert.Equal(12, Planets.Length);
        }

        [Fact]
        public void StartingMapTakesAtMostItsOwnPlanetCount()
        {
            // The Medium map caps the slider at 30, and Play creates that many planets.
            Field<gTrackBar>("planetCountSlider").SetValue(40);
            Assert.Equal(30, Field<gTrackBar>("planetCountSlider").GetValue());

            Click("playGameBtn");
            Assert.Equal(30, Planets.Length);
        }
    }
}
