using System.Windows.Forms;
using Xunit;

namespace UniverseConquest2.Tests
{
    public class MapTests : GameTest
    {
        public MapTests()
        {
            // Every test here runs inside a game of the human and two computer players on ten
            // planets.
            Play(2, 10, "Ann");
        }

        /// <summary>
        /// Sets the viewport origin directly. A screen point maps onto the map by adding vpx and
        /// vpy, as in the target test, where 100 + 33 gives 133.
        /// </summary>
        void View(int x, int y)
        {
            Set(form, "vpx", x);
            Set(form, "vpy", y);
        }

        /// <summary>
        /// Equal points make a click. Distinct points make a drag, which the map treats as a pan.
        /// </summary>
        void Press(int x, int y, int x2, int y2)
        {
            Call(form, "OnMouseDown", Mouse(MouseButtons.Left, x, y));
            Call(form, "OnMouseUp", Mouse(MouseButtons.Left, x2, y2));
        }

        [Fact]
        public void PlanetAndFleetButtonsWalkTheHumansOwnAndWrap()
        {
            // The human owns planets 1 and 4. Next from 1 gives 4 and then wraps to 1; prev from 1
            // wraps back to 4.
            Owners(-1, 0, 1, -1, 0, 2);
            Set(form, "selectedPlanet", 1);
            Click("nextPlanetBtn");
            Assert.Equal(4, form.GetSelectedPlanet());
            Click("nextPlanetBtn");
            Assert.Equal(1, form.GetSelectedPlanet());
            Click("prevPlanetBtn");
            Assert.Equal(4, form.GetSelectedPlanet());

            // Only fleets 1 and 3 belong to the human. Selecting a fleet clears the planet
            // selection.
            AddFleet(1, 5, 100, 100, 100, 100);
            AddFleet(0, 5, 200, 100, 200, 100);
            AddFleet(2, 5, 300, 100, 300, 100);
            AddFleet(0, 5, 400, 100, 400, 100);
            Click("nextFleetBtn");
            Assert.Equal(1, Field<int>("selectedFleet"));
            Assert.Equal(-1, form.GetSelectedPlanet());
            Click("nextFleetBtn");
            Assert.Equal(3, Field<int>("selectedFleet"));
            Click("nextFleetBtn");
            Assert.Equal(1, Field<int>("selectedFleet"));
            Click("prevFleetBtn");
            Assert.Equal(3, Field<int>("selectedFleet"));
        }

        [Fact]
        public void ClickOnTheMapSelectsAPlanetOrAFleet()
        {
            Planet p = Planets[5];
            // The viewport sits 10 px above and left of planet 5, so screen (20, 20) is the
            // planet's position plus 10 on both axes.
            View(p.GetPx() - 10, p.GetPy() - 10);
            Press(20, 20, 20, 20);
            Assert.Equal(5, form.GetSelectedPlanet());

            // Offsets of 90 and 40 from the planet put this fleet at screen (100, 50) under the
            // same viewport.
            AddFleet(0, 5, p.GetPx() + 90, p.GetPy() + 40, 0, 0);
            Press(100, 50, 100, 50);
            Assert.Equal(0, Field<int>("selectedFleet"));
            Assert.Equal(-1, form.GetSelectedPlanet());
            Assert.True(Shown("moveFleetBtn"));
            Assert.Equal("Click 'Set target' button", MessagesSystem.GetInstance().GetMessages()[0]);
        }

        [Fact]
        public void MakeFleetProposesThreeQuartersAndOkOrCancelDecides()
        {
            Planet home = Planets[form.GetSelectedPlanet()];
            home.ships = 20;
            Click("nextPlanetBtn");

            Click("makeFleetBtn");
            // Three quarters of the 20 ships gives 15.
            Assert.Equal(15, Field<gTrackBar>("fleetSlider").GetValue());
            Assert.True(Shown("okFleetBtn"));
            Click("okFleetBtn");
            Assert.Single(Fleets);
            Assert.Equal(15, Fleets[0].ships);
            Assert.Equal(5, home.ships);
            // A new fleet is first aimed at its home planet's position.
            Assert.Equal(home.GetPx(), Fleets[0].dest_x);

            Click("makeFleetBtn");
            // Cancel builds no fleet and leaves the planet's ships alone.
            Click("cancelFleetBtn");
            Assert.Single(Fleets);
            Assert.Equal(5, home.ships);
            Assert.False(Shown("fleetSlider"));
        }

        [Fact]
        public void SetTargetTakesAClickAndLeavesAPan()
        {
            Fleet f = AddFleet(0, 5, 150, 150, 150, 150);
            Click("nextFleetBtn");
            Click("moveFleetBtn");
            View(100, 100);
            Assert.Equal("Target OK", Field<gButton>("moveFleetBtn").Text);

            // The release point is what counts. A 3 and 4 px slip is still a click, and 100 + 33
            // and 100 + 34 give the target.
            Press(30, 30, 33, 34);
            Assert.Equal(133, f.dest_x);
            Assert.Equal(134, f.dest_y);

            // Travel of 30 and 40 px is a pan and leaves the target as it was.
            Press(30, 30, 60, 70);
            Assert.Equal(133, f.dest_x);
            Assert.Equal(134, f.dest_y);
        }

        [Fact]
        public void PanAndMinimapJumpActOnlyWhileTheButtonIsHeld()
        {
            View(300, 300);
            Call(form, "OnMouseDown", Mouse(MouseButtons.Left, 100, 100));
            Call(form, "OnMouseMove", Mouse(MouseButtons.None, 60, 70));
            Assert.Equal(300, Field<int>("vpx"));
            Assert.Equal(300, Field<int>("vpy"));
            // The viewport moves opposite to the pointer by twice its travel: 40 and 30 px give
            // 380 and 360.
            Call(form, "OnMouseMove", Mouse(MouseButtons.Left, 60, 70));
            Assert.Equal(380, Field<int>("vpx"));
            Assert.Equal(360, Field<int>("vpy"));

            int m = Field<int>("minimapSize");
            View(0, 0);
            // Aims 3/4 across and 1/4 up the minimap, taken to sit 5 px in from the form's
            // bottom-left corner.
            Call(form, "OnMouseMove", Mouse(MouseButtons.None, 5 + m * 3 / 4, form.Height - 5 - m / 4));
            Assert.Equal(0, Field<int>("vpx"));
            Call(form, "OnMouseMove", Mouse(MouseButtons.Left, 5 + m * 3 / 4, form.Height - 5 - m / 4));
            Assert.True(Field<int>("vpx") > 0);
            Assert.True(Field<int>("vpy") > 0);
        }
    }
}
