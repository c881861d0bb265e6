/*
 * Checks that a fresh boot reaches the menu with a generated Drifter_ name, zero points, 500 cash,
 * and a PersistentData that survives later frames.
 */
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void BootReachesTheMenuWithANewPlayer()
    {
        PersistentData data = Data;
        Assert.Equal(Levels.Menu, UnityEngine.Application.loadedLevel);
        Assert.StartsWith("Drifter_", Text("PlayerName"));
        Assert.Equal(Text("PlayerName"), Text("WelcomePlayerName"));
        Assert.Equal("0", Text("TotalPoints"));
        Assert.Equal("500", Text("Cash"));
        Run("wait 2");
        Assert.Same(data, Data);
    }
}
