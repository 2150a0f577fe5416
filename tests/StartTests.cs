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
            Assert.Equal("Player", Field<gEdit>("playerNameEdit").Text);
            Assert.Equal(2, Field<gTrackBar>("playerCountSlider").GetValue());
            Assert.Equal(10, Field<gTrackBar>("planetCountSlider").GetValue());
            Assert.Equal("Medium", Field<gButton>("mapSizeBtn").Text);
        }
    }
}
