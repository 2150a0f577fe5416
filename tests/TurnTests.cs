/*
 * Covers end-of-turn behaviour on the game form: production, fleet movement and landing, battle
 * rules and reports, AI launches and upgrades, and end-game detection. Each test sets up a board
 * with the shared helpers, fixes random rolls with Roll, and then either clicks endTurnBtn or
 * calls one phase method on the form directly. Garrison overwrites a planet's stock, and Answering
 * scripts replies to the dialogs that open while its delegate runs. The last tests check that
 * after the finish screen the form goes back to the main menu with the in-game controls hidden.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;

namespace UniverseConquest2.Tests
{
    public class TurnTests : GameTest
    {
        /// <summary>
        /// Overwrites a planet's ships, production and defence in one call, so each test controls
        /// those three stats exactly.
        /// </summary>
        void Garrison(int planet, int ships, int production, int defence)
        {
            Planets[planet].ships = ships;
            Planets[planet].production = production;
            Planets[planet].defence = defence;
        }

        [Fact]
        public void EndTurnProducesGrowsMovesAndLands()
        {
            Play(1, 10, "Ann");
            Owners(0, 1);
            Roll(1);
            Garrison(0, 10, 12, 0);
            Planets[0].production_bonus = 2;
            Garrison(2, 10, 5, 0);
            Fleet moving = AddFleet(0, 7, 1, 1, 301, 1);
            Attack(0, 0, 6);

            Click("endTurnBtn");

            // The planet keeps its 10 ships, adds production 12 plus bonus 2, and takes in the
            // 6-ship fleet it sent to itself.
            Assert.Equal(10 + 14 + 6, Planets[0].ships);
            // Only the base production of 12 counts toward ship_built; the bonus does not.
            Assert.Equal(12, Players[0].ship_built);
            Assert.Equal(12, Planets[2].ships);
            // The fleet from AddFleet has not arrived, so it is the only fleet still listed, while
            // the 6-ship fleet has landed and been removed.
            Assert.Equal(new Fleet[] { moving }, Fleets.ToArray());
            Assert.Equal(41, moving.GetPx());
            Assert.False(Shown("listReports"));
        }

        [Fact]
        public void BattlesAreReportedUntilReportsAreDisabled()
        {
            Play(1, 10, "Ann");
            Owners(0, 1, 1, 1);
            Roll(1);
            Garrison(1, 0, 0, 0);
            Garrison(2, 40, 0, 0);
            Attack(0, 1, 30);
            Attack(0, 2, 10);

            Click("endTurnBtn");

            ListBox list = Field<ListBox>("listReports");
            Assert.True(list.Visible);
            // Reports appear in the order the fleets were sent: 30 ships against an empty planet,
            // then 10 ships against 40.
            Assert.Equal(new object[] { "Ann vs CompAI 1,   Status: Win", "Ann vs CompAI 1,   Status: Lost" }, new List<object>(Items(list)));
            // The end-turn button stays hidden until the reports are closed.
            Assert.False(Shown("endTurnBtn"));
            Click("closeReportsBtn");
            Assert.False(list.Visible);
            Assert.Empty(list.Items);
            Assert.True(Shown("endTurnBtn"));

            Attack(0, 3, 5);
            Click("endTurnBtn");
            Assert.True(list.Visible);
            // After reports are disabled, later battles no longer open the list.
            Click("disableReportsBtn");
            Assert.False(list.Visible);
            Attack(0, 3, 5);
            Click("endTurnBtn");
            Assert.False(list.Visible);
            Assert.True(Shown("endTurnBtn"));
        }

        [Fact]
        public void BattleRulesForTheWinnerAndTheLoser()
        {
            Play(1, 10, "Ann");
            Owners(0, 1, 1, 1, 1);
            for (int p = 1; p <= 3; p++)
                Garrison(p, 20, 0, 3);

            // Strength with defence 3 is 20 + 6: the winner keeps its ships minus 26.
            Roll(1);
            Attack(0, 1, 30);
            form.MoveFleets();
            Assert.Equal(0, Planets[1].owner);
            // The remaining ships are 30 - 26 = 4.
            Assert.Equal(4, Planets[1].ships);
            Assert.Equal(1, Players[0].planets_conquered);
            Assert.Empty(Fleets);

            // A win by fewer ships than the strength still leaves one.
            Roll(0, 1);
            Attack(0, 2, 20);
            form.MoveFleets();
            Assert.Equal(0, Planets[2].owner);
            Assert.Equal(1, Planets[2].ships);

            // The loser's planet loses the fleet's ships, never going below zero.
            Roll(0);
            Attack(0, 3, 30);
            form.MoveFleets();
            Assert.Equal(1, Planets[3].owner);
            Assert.Equal(0, Planets[3].ships);
            // Each of the three battles, won or lost, adds one report.
            Assert.Equal(3, Field<List<BattleReport>>("battleReportList").Count);
        }

        [Fact]
        public void AiSkipsItsOwnPlanetsAndTheSourceAndSendsAShare()
        {
            Play(1, 10, "Ann");
            Owners(-1, 1, 0, 1);
            Garrison(1, 40, 5, 0);
            Garrison(3, 0, 5, 0);
            Planets[2].SetPos(Planets[1].GetPx() + 100, Planets[1].GetPy());

            // Rolls: launch, the smallest share, then planet 3 (own), 1 (source), 2 (the human's).
            Roll(0, 0, 0.35, 0.1, 0.25);
            form.MakeAIMoves();

            Assert.Single(Fleets);
            Fleet f = Fleets[0];
            Assert.Equal(1, f.owner);
            // With 40 ships, the smallest share sends 20 and leaves 20 behind.
            Assert.Equal(20, f.ships);
            Assert.Equal(20, Planets[1].ships);
            Assert.Equal(Planets[1].GetShipSpeed(), f.speed);
            // The fleet aims at the centre of the target planet, its left edge plus half its size.
            Assert.Equal(Planets[2].GetPx() + Planets[2].size / 2, f.dest_x);

            // The largest share leaves one ship; no launch without the 1 in 15 roll.
            Planets[1].ships = 40;
            Roll(0, 1, 0.25);
            form.MakeAIMoves();
            // The largest share of 40 sends 39, which matches the comment above.
            Assert.Equal(39, Fleets[1].ships);
            Roll(1);
            form.MakeAIMoves();
            Assert.Equal(2, Fleets.Count);
        }

        [Fact]
        public void UpgradesStartForIdleAiPlanetsAndFinishWithTheirBonus()
        {
            Play(1, 10, "Ann");
            Owners(0, 1, 1);
            Planets[2].curr_upgrade = 2;
            Planets[2].curr_progress = 3;

            form.MakeAIUpgrades();
            Planet ai = Planets[1];
            // The idle AI planet starts an upgrade of kind 1 to 3 at progress 1. The human's
            // planet is left alone, and planet 2, which is already upgrading, keeps its progress.
            Assert.InRange(ai.curr_upgrade, 1, 3);
            Assert.Equal(1, ai.curr_progress);
            Assert.Equal(-1, Planets[0].curr_upgrade);
            Assert.Equal(3, Planets[2].curr_progress);

            int kind = ai.curr_upgrade;
            // At progress 1 the upgrade finishes: both fields reset to -1 and a bonus of 1 goes to
            // production, ship speed or defence, depending on the kind.
            form.UpgradePlanets();
            Assert.Equal(-1, ai.curr_upgrade);
            Assert.Equal(-1, ai.curr_progress);
            Assert.Equal(new int[] { kind == 1 ? 1 : 0, kind == 2 ? 1 : 0, kind == 3 ? 1 : 0 },
                new int[] { ai.production_bonus, ai.ship_speed_bonus, ai.defence });
            // An upgrade still running counts down by one each call.
            Assert.Equal(2, Planets[2].curr_progress);
        }

        [Fact]
        public void IsEndGameMarksTheBeatenAndOpensTheFinishScreenOnce()
        {
            Play(2, 10, "Ann");
            Owners(0, 1);
            AddFleet(2, 5, 1, 1, 301, 1);
            // Player 2 owns no planet, but its fleet keeps all three players active.
            Assert.Equal(0, form.IsEndGame());
            Assert.Equal(new int[] { 1, 1, 1 }, new int[] { Players[0].state, Players[1].state, Players[2].state });

            Owners(0, 0);
            int first = 0, second = 0;
            List<string> seen = Answering(delegate
            {
                first = form.IsEndGame();
                second = form.IsEndGame();
            }, Close);

            Assert.Equal(new string[] { "FinishGame" }, seen);
            Assert.Equal(1, first);
            Assert.Equal(1, second);
            Assert.Equal(0, Players[2].state);
            Assert.Equal("MainMenu", State);
        }

        [Fact]
        public void AWonGameShowsTheFinishScreenOnceThenACleanMenu()
        {
            Play(1, 10, "Ann");
            Owners(0, 1);
            // A selected planet is set before the winning turn so the test checks that the menu
            // afterwards still shows no in-game controls.
            Set(form, "selectedPlanet", 0);
            Roll(1);
            Garrison(1, 0, 0, 0);
            Garrison(2, 0, 0, 0);
            Attack(0, 1, 10);
            Attack(0, 2, 10);

            List<string> seen = Answering(delegate { Click("endTurnBtn"); }, Close);

            Assert.Equal(new string[] { "FinishGame" }, seen);
            AssertCleanMenu();
        }

        [Fact]
        public void TheEliminatedWatchesTheComputerPlayersToTheFinish()
        {
            Play(2, 10, "Ann");
            // Planet 3 is the only one player 2 owns, and Ann owns none, so she is eliminated on
            // the first end turn.
            Owners(1, 1, 1, 2, 1, 1, 1, 1, 1, 1);
            Garrison(3, 0, 0, 0);

            List<string> seen = Answering(delegate
            {
                Click("endTurnBtn");
                Stopwatch clock = Stopwatch.StartNew();
                // Pumps the message loop for up to 120 seconds so the computer players keep taking
                // turns until the form reaches the main menu.
                while (State == "Game" && clock.Elapsed.TotalSeconds < 120)
                    Application.DoEvents();
            }, Yes, Close);

            Assert.Equal(new string[] { "You have been eliminated.\nDo you want watch game?", "FinishGame" }, seen);
            Assert.Equal(0, Players[0].state);
            AssertCleanMenu();
        }

        /// <summary>
        /// Copies the ListBox items into an enumerable so Assert.Equal can compare them with an
        /// ordinary array.
        /// </summary>
        static IEnumerable<object> Items(ListBox list)
        {
            foreach (object o in list.Items)
                yield return o;
        }

        /// <summary>
        /// Checks the menu state after a finished game: the play button is shown and every in-game
        /// control is hidden.
        /// </summary>
        void AssertCleanMenu()
        {
            Assert.Equal("MainMenu", State);
            Assert.True(Shown("playGameBtn"));
            foreach (string c in new string[] { "listReports", "endTurnBtn", "makeFleetBtn", "closeReportsBtn" })
                Assert.False(Shown(c), c);
        }
    }
}
