using System;
using System.Linq;
using Xunit;
using static Session;

/// <summary>Jobs 4 to 9 and 18: playing, shooting, enemies, dying, finishing and props.</summary>
public class LevelTests
{
    static string Repeat(string s, int n) => string.Concat(Enumerable.Repeat(s, n));
    const string Watch = "wait 0.25\nscreen\n";
    const string Right = "down MoveRight\nwait 0.2\nup MoveRight\n";
    static float Dist(float[] a, float[] b) => MathF.Sqrt(MathF.Pow(a[0] - b[0], 2) + MathF.Pow(a[2] - b[2], 2));

    [Fact]
    public void LevelRunsForwardWithSegmentsMusicLanesProgressAndCamera()
    {
        var s = Play(Enter(1) + "up Fire1\nscreen\nwait 1\n" + Right + "wait 1\nscreen\n");
        var (a, b) = (s.Screens[0], s.Screens[1]);
        Assert.Contains("\"Music1\" volume 1.0 playing", a[0]);
        Assert.Equal(new[] { 0f, 10, 20, 30 }, All(a, "LevelSegment(Clone)").Select(l => Pos(l)[2]).Take(4));
        var (p, q) = (Pos(Line(a, "Player(Clone)")), Pos(Line(b, "Player(Clone)")));
        Assert.InRange(q[2] - p[2], 3 * 2.2f - 0.2f, 3 * 2.2f + 0.2f);
        Assert.Equal(0, p[0]);
        Assert.InRange(q[0], 0.9f, 1.01f);
        Assert.Equal(new[] { 0f, 5, q[2] - 6 }, Pos(Line(b, "Main Camera")), (x, y) => MathF.Abs(x - y) < 0.05f);
        var (barA, barB) = (Size(Line(a, "Canvas/ProgressView/ProgressBar")).x, Size(Line(b, "Canvas/ProgressView/ProgressBar")).x);
        Assert.InRange(barB - barA, 280 * 2.2f / 20 - 1, 280 * 2.2f / 20 + 1);
    }

    [Fact]
    public void EquippedPistolShootsStraightOnItsCooldownWithinItsRange()
    {
        var s = Play(Enter(1) + "wait 2\nscreen\nwait 0.1\nscreen\n");
        var player = Pos(Line(s.Screens[0], "Player(Clone)"));
        var shots = All(s.Screens[0], "PistolShot(Clone)").Select(Pos).OrderBy(p => p[2]).ToArray();
        Assert.True(shots.Length >= 2);
        Assert.All(shots, p => Assert.Equal(player[0], p[0]));
        Assert.All(shots, p => Assert.InRange(p[2] - player[2], 0.6f, 10.6f + 0.5f));
        // Shots leave every 0.5 s at 10 a second while the runner follows at 3.
        Assert.InRange(shots[1][2] - shots[0][2], 3.3f, 3.7f);
        var later = All(s.Screens[1], "PistolShot(Clone)").Select(Pos).OrderBy(p => p[2]).ToArray();
        Assert.InRange(later.Last()[2] - shots.Last()[2], 0.9f, 1.1f);
    }

    [Fact]
    public void SniperShotsFlyTwiceAsFast()
    {
        var s = Play(Enter(1) + "wait 0.2\nscreen\nwait 0.1\nscreen\n", "{\"unlockedWeapons\":[4],\"equippedWeapon\":4}");
        var (a, b) = (Pos(Line(s.Screens[0], "SniperShot(Clone)")), Pos(Line(s.Screens[1], "SniperShot(Clone)")));
        Assert.InRange(b[2] - a[2], 1.9f, 2.1f);
    }

    [Fact]
    public void ShotgunFiresFivePelletsFannedLeftToRight()
    {
        var s = Play(Enter(1) + Repeat("wait 0.1\nscreen\n", 10), "{\"unlockedWeapons\":[2],\"equippedWeapon\":2}");
        var pellets = s.Screens.Select(sc => All(sc, "ShotgunShot(Clone)").Select(Pos).ToArray()).Where(p => p.Length == 5)
            .OrderBy(p => p[0][0]).First();
        var x = pellets.Select(p => p[0]).ToArray();
        Assert.Equal(x.OrderBy(v => v), x);
        Assert.True(x[0] < -0.5f);
        Assert.Equal(0, x[2], 0.1);
        Assert.Equal(-x[0], x[4], 0.1);
        Assert.Equal(x[4] / 2, x[3], 0.1);
    }

    [Fact]
    public void ShotsKillEnemiesForPoppedMoneyAndCombo()
    {
        var s = Play(Enter(1) + Right + Repeat(Watch, 40));
        var first = s.Screens.First(sc => Line(sc, "PointPopText(Clone)") != null);
        Assert.Equal("$10", Text(first, "PointPopText(Clone)"));
        Assert.Equal("$10", Text(first, "Canvas/CurrencyView/CurrencyText"));
        Assert.Equal("X2", Text(first, "Canvas/ComboViewPanel/ComboText"));
        Assert.NotNull(Line(first, "Level1(Clone)/DefaultEnemy_deathDecal(Clone)"));
        Assert.NotNull(Line(first, "Level1(Clone)/DefaultEnemy_damageDecal(Clone)"));
        Assert.Contains("\"Blood2\"", first[0]);
        Assert.Contains("\"CurrencyDrop\"", first[0]);
        // The second kill pays ten times the combo of 2.
        Assert.Contains(s.Screens, sc => Text(sc, "PointPopText(Clone)") == "$20" &&
                                         Text(sc, "Canvas/CurrencyView/CurrencyText") == "$30" &&
                                         Text(sc, "Canvas/ComboViewPanel/ComboText") == "X3");
    }

    [Fact]
    public void ComboRisesByTheStageMultiplierAndResetsOnAStateChange()
    {
        var s = Play(Enter(2) + Right + Repeat(Watch, 60), "{\"unlockedLevels\":1}");
        var first = s.Screens.First(sc => Line(sc, "PointPopText(Clone)") != null);
        Assert.Equal("$20", Text(first, "PointPopText(Clone)"));
        Assert.Equal("X3", Text(first, "Canvas/ComboViewPanel/ComboText"));
        Assert.Contains("DeadLevel", s.States);
        Assert.Equal("X1", Text(s.Screen, "Canvas/ComboViewPanel/ComboText"));
    }

    [Fact]
    public void BloodOffLeavesNoDecals()
    {
        var s = Play(Enter(1) + Right + Repeat(Watch, 40),
            "{\"settings\":[{\"name\":\"MusicVolume\",\"value\":1},{\"name\":\"SoundVolume\",\"value\":1},{\"name\":\"BloodEnabled\",\"value\":0}]}");
        Assert.NotEqual("$0", Text(s.Screen, "Canvas/CurrencyView/CurrencyText"));
        Assert.DoesNotContain(s.Screens.SelectMany(sc => sc), l => l.Contains("deathDecal") || l.Contains("damageDecal"));
    }

    [Fact]
    public void EnemiesWalkShootAndExplode()
    {
        // Walkers come straight at the runner; a turret's shot flies at it and kills it.
        var turret = Play(Enter(1) + "wait 1\nup Fire1\n" + Repeat(Watch, 45));
        var walker = turret.Screens.Select(sc => Line(sc, "Level1(Clone)/DefaultEnemy(Clone)/Mesh")).Where(l => l != null)
            .Select(Pos).ToArray();
        Assert.True(walker[^1][2] < walker[0][2]);
        var shot = turret.Screens.FindIndex(sc => Line(sc, "Level1(Clone)/EnemyShot(Clone)") != null);
        Assert.True(Pos(Line(turret.Screens[shot + 1], "Level1(Clone)/EnemyShot(Clone)"))[2] <
                    Pos(Line(turret.Screens[shot], "Level1(Clone)/EnemyShot(Clone)"))[2]);
        Assert.Equal("DeadLevel", turret.States.Last());
        var dead = turret.Screens.First(sc => Line(sc, "PlayerDeathDecal(Clone)") != null);
        Assert.True(Dist(Pos(Line(dead, "PlayerDeathDecal(Clone)")), Pos(Line(dead, "Level1(Clone)/EnemyShot(Clone)"))) < 1);

        // An exploder that reaches the runner stops, then its blast kills the walkers beside it.
        var chain = Play(Enter(2) + Repeat(Watch, 60), "{\"unlockedLevels\":1}");
        var blast = chain.Screens.FindIndex(sc => Line(sc, "Level2(Clone)/ExplodingEnemy_explosionDecal(Clone)") != null);
        var at = Pos(Line(chain.Screens[blast], "Level2(Clone)/ExplodingEnemy_explosionDecal(Clone)"));
        Assert.Contains(All(chain.Screens[blast - 2], "Level2(Clone)/ExplodingEnemy(Clone)/Mesh"),
            l => Dist(Pos(l), at) < 0.2f);
        Assert.Contains(All(chain.Screens[blast - 1], "Level2(Clone)/ExplodingEnemy(Clone)/Mesh"),
            l => Dist(Pos(l), at) < 0.2f);
        Assert.True(All(chain.Screens[blast], "Level2(Clone)/DefaultEnemy_deathDecal(Clone)").Count(l => Dist(Pos(l), at) < 2.5f) >
                    All(chain.Screens[blast - 1], "Level2(Clone)/DefaultEnemy_deathDecal(Clone)").Count(l => Dist(Pos(l), at) < 2.5f));
        Assert.DoesNotContain("DeadLevel", chain.States);

        // An exploder waits until the runner comes within 16, also when it comes back from the pool.
        var sniper = Play(Enter(3) + Repeat(Watch, 60), "{\"unlockedLevels\":2,\"unlockedWeapons\":[4],\"equippedWeapon\":4}");
        for (var i = 1; i < sniper.Screens.Count; i++)
        {
            var runner = Pos(Line(sniper.Screens[i], "Player(Clone)"))[2];
            foreach (var e in All(sniper.Screens[i], "Level3(Clone)/ExplodingEnemy(Clone)/Mesh").Select(Pos).Where(e => e[2] - runner > 16.5f))
                Assert.DoesNotContain(All(sniper.Screens[i - 1], "Level3(Clone)/ExplodingEnemy(Clone)/Mesh").Select(Pos),
                    b => b[0] == e[0] && e[2] < b[2] - 0.05f && e[2] > b[2] - 1);
        }
    }

    [Fact]
    public void BlastKillsTheRunnerNearAndItsKillPaysNothing()
    {
        var s = Play(Enter(1) + Right + Repeat(Watch, 80));
        Assert.Equal("DeadLevel", s.States.Last());
        var dead = s.Screens.FindIndex(sc => Line(sc, "PlayerDeathDecal(Clone)") != null);
        var after = s.Screens[dead + 1];
        Assert.True(Dist(Pos(Line(after, "PlayerDeathDecal(Clone)")), Pos(Line(after, "Level1(Clone)/ExplodingEnemy_explosionDecal(Clone)"))) < 1.5f);
        Assert.Equal(Text(s.Screens[dead - 1], "Canvas/CurrencyView/CurrencyText"), Text(s.Screen, "Canvas/CurrencyView/CurrencyText"));
    }

    [Fact]
    public void DyingShowsGameOverThenRetryOrBackToTheMap()
    {
        const string ToTrap = "down MoveLeft\nwait 1\nup MoveLeft\nwait 3\nscreen\n";
        var s = Play(Enter(1) + ToTrap + "click RetryLevelButton\nscreen\n" + ToTrap + "click LevelSelectButton\nscreen\n");
        Assert.Equal(new[] { "InitLevelSelect", "LevelSelect", "InitLevel", "PlayLevel", "DeadLevel", "InitLevel", "PlayLevel",
            "DeadLevel", "InitLevelSelect", "LevelSelect" }, s.States);
        var over = s.Screens[0];
        Assert.Equal("Game Over", Text(over, "Canvas/GameOverText"));
        Assert.NotNull(Line(over, "Canvas/RetryLevelButton"));
        Assert.NotNull(Line(over, "Canvas/LevelSelectButton"));
        Assert.Null(Line(over, "Player(Clone)"));
        Assert.Equal(-3, Pos(Line(over, "PlayerDeathDecal(Clone)"))[0], 1);
        Assert.Null(Line(s.Screens[1], "Canvas/GameOverText"));
        Assert.InRange(Pos(Line(s.Screens[1], "Player(Clone)"))[2], 0, 0.1f);
        Assert.Equal(new[] { 5f, 0, 0 }, Pos(Line(s.Screen, "Map(Clone)/LevelSelectPlayer")));
    }

    [Fact]
    public void FinishLineCompletesTheLevelAndUnlocksTheNextStage()
    {
        var s = Play(Enter(1) + "wait 22\nscreen\nclick LevelSelectButton\nscreen\n");
        Assert.Equal(new[] { "InitLevelSelect", "LevelSelect", "InitLevel", "PlayLevel", "FinishLevel", "InitLevelSelect", "LevelSelect" },
            s.States);
        var done = s.Screens[0];
        Assert.Equal("Level Complete", Text(done, "Canvas/LevelCompleteText"));
        Assert.NotNull(Line(done, "Canvas/LevelSelectButton"));
        Assert.Null(Line(done, "Canvas/RetryLevelButton"));
        Assert.NotNull(Line(done, "Level1(Clone)/FinishLine(Clone)"));
        Assert.Equal(1, s.Saved.GetProperty("unlockedLevels").GetInt32());
        Assert.Null(Line(s.Screen, "Map(Clone)/LevelSelect_2/LockImage"));
        Assert.NotNull(Line(s.Screen, "Map(Clone)/LevelSelect_3/LockImage"));
    }

    [Fact]
    public void FinishingAnEarlierStageKeepsLaterStagesOpen()
    {
        var s = Play(Enter(1) + "wait 22\n", "{\"unlockedLevels\":2}");
        Assert.Equal("FinishLevel", s.States.Last());
        Assert.Equal(2, s.Saved.GetProperty("unlockedLevels").GetInt32());
    }

    [Fact]
    public void PropsBreakAfterSixHitsAndPowerupsAreTakenOnTouch()
    {
        // In the right lane: the crates ahead take the pistol's shots, one damage each.
        var s = Play(Enter(1) + "down MoveRight\nwait 0.6\nup MoveRight\n" + Repeat("wait 0.5\nscreen\n", 16));
        var player = s.Screens.Select(sc => Pos(Line(sc, "Player(Clone)"))[2]).ToArray();
        var crates = s.Screens.Select(sc => All(sc, "LevelSegment(Clone)/Crate").Select(l => Pos(l)[2]).ToArray()).ToArray();
        var broken = Enumerable.Range(1, crates.Length - 1).First(i => crates[i - 1].Except(crates[i]).Any(z => z > player[i]));
        Assert.True(broken >= 5);
        var powerups = s.Screens.Select(sc => All(sc, "LevelSegment(Clone)/Powerup").Length).ToArray();
        Assert.True(powerups.Last() < powerups.First());
    }
}
