using System.Linq;
using Xunit;
using static Session;

/// <summary>Jobs 1 to 3: the main menu, entering the map and walking it.</summary>
public class MenuAndMapTests
{
    const string Step = "down MoveRight\nwait 0.1\nup MoveRight\nwait 1.2\n";
    const string Back = "down MoveLeft\nwait 0.1\nup MoveLeft\nwait 1.2\n";

    [Fact]
    public void StartsAtTheMainMenu()
    {
        var s = Play("screen\n");
        Assert.Empty(s.States);
        Assert.Equal("Start", Text(s.Screen, "Canvas/StartGameButton/Text"));
        Assert.Null(Line(s.Screen, "Canvas/CurrencyView"));
        Assert.Null(Line(s.Screen, "Canvas/StoreMenuButton"));
        Assert.Null(Line(s.Screen, "Map(Clone)/LevelSelectPlayer"));
    }

    [Fact]
    public void StartButtonEntersTheMap()
    {
        var s = Play("click StartGameButton\nscreen\n");
        Assert.Equal(new[] { "InitLevelSelect", "LevelSelect" }, s.States);
        Assert.Null(Line(s.Screen, "Canvas/StartGameButton"));
        Assert.Equal("$0", Text(s.Screen, "Canvas/CurrencyView/CurrencyText"));
        Assert.NotNull(Line(s.Screen, "Canvas/StoreMenuButton"));
        Assert.Equal(new[] { 0f, 0, 0 }, Pos(Line(s.Screen, "Map(Clone)/LevelSelectPlayer")));
        Assert.Equal(new[] { 0f, 5, -6 }, Pos(Line(s.Screen, "Main Camera")));
    }

    [Fact]
    public void WalkingToTheFirstStageAndFiringEntersIt()
    {
        var s = Play("click StartGameButton\ndown MoveRight\nwait 1.5\nup MoveRight\nscreen\ndown Fire1\nwait 2\nscreen\n");
        Assert.Equal(new[] { 5f, 0, 0 }, Pos(Line(s.Screens[0], "Map(Clone)/LevelSelectPlayer")));
        Assert.Equal(new[] { 5f, 5, -6 }, Pos(Line(s.Screens[0], "Main Camera")));
        Assert.Equal(new[] { "InitLevelSelect", "LevelSelect", "InitLevel", "PlayLevel" }, s.States);
        Assert.Null(Line(s.Screen, "Map(Clone)/LevelSelectPlayer"));
        Assert.NotNull(Line(s.Screen, "Player(Clone)"));
    }

    [Fact]
    public void LockedStageIsRefusedAndTheAvatarStaysOnTheMap()
    {
        var s = Play("click StartGameButton\n" + Step + Step + "down Fire1\nwait 2\nup Fire1\nscreen\n" +
                     string.Concat(Enumerable.Repeat(Step, 4)) + "screen\n" +
                     string.Concat(Enumerable.Repeat(Back, 6)) + "screen\n");
        Assert.Equal(new[] { "InitLevelSelect", "LevelSelect" }, s.States);
        Assert.Equal(new[] { 10f, 0, 0 }, Pos(Line(s.Screens[0], "Map(Clone)/LevelSelectPlayer")));
        Assert.NotNull(Line(s.Screens[0], "Map(Clone)/LevelSelect_2/LockImage"));
        Assert.Equal(new[] { 20f, 0, 0 }, Pos(Line(s.Screens[1], "Map(Clone)/LevelSelectPlayer")));
        Assert.Equal(new[] { 0f, 0, 0 }, Pos(Line(s.Screens[2], "Map(Clone)/LevelSelectPlayer")));
    }
}
