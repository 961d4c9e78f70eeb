/*
 * Drives the settings, about and exit buttons and the save file through scripted runs, then checks
 * what each `screen` command printed. Tests that call Run a second time reuse the same directory,
 * so the new process loads the PlayerPrefs.json the first one wrote. Saved data can also be seeded
 * as JSON to start from a given state.
 */
using System;
using Xunit;
using static Session;

/// <summary>Jobs 14 to 17: settings, about, exit and saved progress.</summary>
public class SettingsTests
{
    const string Settings = "click SettingsMenuButton\n";
    /// <summary>
    /// Path prefix shared by every control inside the settings panel; each assert adds the
    /// control's own path to it.
    /// </summary>
    const string Content = "Canvas/SettingsMenuPanel/SettingsContentPanel/";

    [Fact]
    public void SettingsPauseTheGameAndSetVolumesAndBlood()
    {
        // Three screens: right after opening settings in stage 1, one second later with the new
        // values set, and one second after closing.
        var s = Play(Enter(1) + "up Fire1\n" + Settings + "screen\nwait 1\nset MusicSlider 0.3\nset SoundSlider 0.5\n" +
                     "set BloodToggle off\nscreen\nclick CloseSettingsButton\nwait 1\nscreen\n");
        var (open, set, closed) = (s.Screens[0], s.Screens[1], s.Screens[2]);
        Assert.Contains("\"Music1\" volume 1.0 paused", open[0]);
        // The player line is unchanged across the one-second wait, so the level is frozen while
        // settings are open.
        Assert.Equal(Line(open, "Player(Clone)"), Line(set, "Player(Clone)"));
        Assert.Equal("0.3", Line(set, Content + "MusicSliderSetting/MusicSlider").Split(' ')[1]);
        Assert.Equal("0.5", Line(set, Content + "SoundSliderSetting/SoundSlider").Split(' ')[1]);
        Assert.EndsWith("off", Line(set, Content + "BloodToggleSetting/BloodToggle"));
        Assert.Contains("\"Music1\" volume 0.3 playing", closed[0]);
        Assert.Contains("\"Pistol\" volume 0.5", closed[0]);
        Assert.Null(Line(closed, "Canvas/SettingsMenuPanel"));
        // Index 2 is z; after closing, the player must advance by more than 2 within one second,
        // showing that play resumed.
        Assert.True(Pos(Line(closed, "Player(Clone)"))[2] > Pos(Line(set, "Player(Clone)"))[2] + 2);
    }

    [Fact]
    public void SavedSettingsApplyAtTheNextStart()
    {
        var s = Play("click StartGameButton\n" + Settings + "set MusicSlider 0.3\nset SoundSlider 0.5\nset BloodToggle off\n" +
                     "click CloseSettingsButton\n" + Enter(1).Replace("click StartGameButton\n", ""));
        // Second process in the same directory: the values set in the first run must come back
        // from the save file.
        s.Run(Enter(1) + Settings + "screen\n");
        Assert.Equal("0.3", Line(s.Screen, Content + "MusicSliderSetting/MusicSlider").Split(' ')[1]);
        Assert.EndsWith("off", Line(s.Screen, Content + "BloodToggleSetting/BloodToggle"));
        Assert.Contains("\"Music1\" volume 0.3 paused", s.Screen[0]);
        Assert.Contains("\"Pistol\" volume 0.5", s.Screen[0]);
    }

    [Fact]
    public void AboutWindowOpensAndCloses()
    {
        var s = Play("click StartGameButton\n" + Settings + "click AboutButton\nscreen\nclick CloseAboutButton\nscreen\n");
        Assert.StartsWith("A runner-shooter", Text(s.Screens[0], "Canvas/AboutMenuPanel/AboutText"));
        Assert.Null(Line(s.Screens[1], "Canvas/AboutMenuPanel/AboutText"));
    }

    [Fact]
    public void ExitButtonQuitsTheGame()
    {
        var s = Play("click StartGameButton\n" + Settings + "click ExitGameButton\nscreen\n");
        // ExitGameButton ends the process before the scripted `screen` runs, so no sound line and
        // hence no screen is printed.
        Assert.Equal("quit", s.Lines[^1]);
        Assert.Empty(s.Screens);
    }

    [Fact]
    public void MoneyEarnedSurvivesARestart()
    {
        var s = Play(Enter(1) + "down MoveRight\nwait 0.2\nup MoveRight\nwait 20\nscreen\n");
        var money = Text(s.Screen, "Canvas/CurrencyView/CurrencyText");
        Assert.NotEqual("$0", money);
        s.Run("click StartGameButton\nscreen\n");
        Assert.Equal(money, Text(s.Screen, "Canvas/CurrencyView/CurrencyText"));
    }

    [Fact]
    public void SavedDataMissingAFieldKeepsItsDefault()
    {
        var s = Play("click StartGameButton\n" + Settings + "screen\n", "{\"currency\":5000}");
        Assert.Equal("$5000", Text(s.Screen, "Canvas/CurrencyView/CurrencyText"));
        Assert.Equal("1.0", Line(s.Screen, Content + "MusicSliderSetting/MusicSlider").Split(' ')[1]);
        Assert.EndsWith("on", Line(s.Screen, Content + "BloodToggleSetting/BloodToggle"));
        // Saved is read after the run, so these fields exist only because the game wrote them back
        // with their defaults filled in.
        Assert.Equal(0, s.Saved.GetProperty("equippedWeapon").GetInt32());
        Assert.Equal(3, s.Saved.GetProperty("settings").GetArrayLength());
    }
}
