/*
 * Exercises the weapon store: display, buying, equipping, upgrading and how these persist across
 * restarts. Weapon(n) clicks the n-th weapon button, while the saved unlockedWeapons and
 * equippedWeapon store n - 1 for the same weapon, so button 2 (Uzi) is saved as 1. Most tests seed
 * currency or unlocked weapons as JSON, then read currency, level, costs and bar widths from the
 * printed screens.
 */
using System.Linq;
using Xunit;
using static Session;

/// <summary>Jobs 10 to 13: browsing, buying, equipping and upgrading weapons.</summary>
public class StoreTests
{
    const string Store = "click StartGameButton\nclick StoreMenuButton\n";
    const string Panel = "Canvas/StoreMenuPanel/";

    static string Weapon(int n) => $"click WeaponButton(Clone) {n}\n";

    [Fact]
    public void StoreShowsEachWeaponWithPreviewStatusLevelAndCosts()
    {
        var s = Play(Store + "screen\n" + Weapon(3) + "screen\n");
        var pistol = s.Screens[0];
        Assert.Equal("Pistol", Text(pistol, Panel + "WeaponName"));
        Assert.NotNull(Line(pistol, Panel + "WeaponPreviewContainer/PistolModel(Clone)"));
        Assert.Equal("Equipped", Text(pistol, Panel + "WeaponSelectButton/Text"));
        Assert.Null(Line(pistol, Panel + "WeaponLockedPanel"));
        // Six weapon buttons but five cost texts: only the equipped pistol has no locked panel on
        // its button.
        Assert.Equal(6, All(pistol, Panel + "WeaponContent/WeaponButton(Clone)").Length);
        Assert.Equal(new[] { "$2800", "$4000", "$6000", "$4500", "$99000" },
            All(pistol, Panel + "WeaponContent/WeaponButton(Clone)/WeaponLockedPanel/CostText").Select(l => l.Split('"')[1]));

        var shotgun = s.Screens[1];
        Assert.Equal("Shotgun", Text(shotgun, Panel + "WeaponName"));
        // Exactly one model sits in the preview container, so selecting a weapon replaces the
        // pistol preview rather than adding to it.
        Assert.Single(shotgun, l => l.StartsWith(Panel + "WeaponPreviewContainer/"));
        Assert.NotNull(Line(shotgun, Panel + "WeaponPreviewContainer/ShotgunModel(Clone)"));
        Assert.Equal("Equip", Text(shotgun, Panel + "WeaponSelectButton/Text"));
        Assert.Equal("$4000", Text(shotgun, Panel + "WeaponLockedPanel/CostText"));
        Assert.Equal("Lv. 1", Text(shotgun, Panel + "WeaponLevel"));
        // With 4000 as the base, the level 1 upgrade costs 4000 × 1 × 3 = 12000.
        Assert.Equal("$12000", Text(shotgun, Panel + "WeaponUpgradeCost"));
        // Bars: damage 3 of 5, cooldown 0.8 as (2.1 - 0.8) / 2, range 6 of 10, of 205 wide.
        Assert.Equal(123, Size(Line(shotgun, Panel + "DamageStatusEntry/Image/DamageImage")).width, 0.1);
        Assert.Equal(133.25, Size(Line(shotgun, Panel + "SpeedStatusEntry/Image/SpeedImage")).width, 0.1);
        Assert.Equal(123, Size(Line(shotgun, Panel + "RangeStatusEntry/Image/RangeImage")).width, 0.1);
    }

    [Fact]
    public void BuyingSpendsTheCostAndSurvivesAnExitAtOnce()
    {
        const string BuyUzi = Store + "click WeaponButton(Clone) 2\nclick WeaponSelectButton\nscreen\n";
        // Exiting right after the purchase, with no level played, must still leave 5000 - 2800 =
        // 2200 in the save.
        var s = Play(BuyUzi + "click CloseStoreMenuButton\nclick SettingsMenuButton\nclick ExitGameButton\n", "{\"currency\":5000}");
        Assert.Equal("$2200", Text(s.Screen, "Canvas/CurrencyView/CurrencyText"));
        Assert.Null(Line(s.Screen, Panel + "WeaponLockedPanel"));
        Assert.Equal(4, All(s.Screen, Panel + "WeaponContent/WeaponButton(Clone)/WeaponLockedPanel").Length);
        s.Run(Store + "screen\n");
        Assert.Equal("$2200", Text(s.Screen, "Canvas/CurrencyView/CurrencyText"));
        // Only the Uzi is listed; the pistol, owned from the start, is not stored in
        // unlockedWeapons.
        Assert.Equal(new[] { 1 }, s.Saved.GetProperty("unlockedWeapons").EnumerateArray().Select(e => e.GetInt32()));

        // 1000 is below the 2800 price, so the purchase is refused: money, price label and all
        // five locked panels stay.
        var poor = Play(BuyUzi, "{\"currency\":1000}");
        Assert.Equal("$1000", Text(poor.Screen, "Canvas/CurrencyView/CurrencyText"));
        Assert.Equal("$2800", Text(poor.Screen, Panel + "WeaponLockedPanel/CostText"));
        Assert.Equal(5, All(poor.Screen, Panel + "WeaponContent/WeaponButton(Clone)/WeaponLockedPanel").Length);
    }

    [Fact]
    public void EquippedWeaponIsCarriedIntoTheNextLevel()
    {
        var s = Play(Enter(1).Replace("click StartGameButton\n",
            Store + Weapon(2) + "click WeaponSelectButton\nscreen\nclick CloseStoreMenuButton\n") + "wait 0.3\nscreen\n",
            "{\"unlockedWeapons\":[1]}");
        // With the Uzi already unlocked by the saved data, the select button equips it instead of
        // buying it.
        Assert.Equal("Equipped", Text(s.Screens[0], Panel + "WeaponSelectButton/Text"));
        Assert.NotNull(Line(s.Screen, "Player(Clone)/Hand/Uzi(Clone)"));
        Assert.Null(Line(s.Screen, "Player(Clone)/Hand/Pistol(Clone)"));
        // An UziShot appears because Enter leaves Fire1 held down inside the level.
        Assert.NotNull(Line(s.Screen, "UziShot(Clone)"));
        Assert.Equal(1, s.Saved.GetProperty("equippedWeapon").GetInt32());
    }

    [Fact]
    public void UpgradesCostBaseTimesLevelTimesThreeUpToLevelThree()
    {
        var s = Play(Store + "click WeaponUpgradeButton\nscreen\nclick WeaponUpgradeButton\nscreen\n" + Weapon(6) + "screen\n",
            "{\"currency\":20000}");
        var (two, three, minigun) = (s.Screens[0], s.Screens[1], s.Screens[2]);
        // Pistol to level 2 costs 1200 × 1 × 3 = 3600 (20000 → 16400); the next costs 1200 × 2 × 3
        // = 7200, leaving 9200 at level 3.
        Assert.Equal("$16400", Text(two, "Canvas/CurrencyView/CurrencyText"));
        Assert.Equal("Lv. 2", Text(two, Panel + "WeaponLevel"));
        Assert.Equal("$7200", Text(two, Panel + "WeaponUpgradeCost"));
        // Level 2 is the midpoint of the base and level 3 numbers: damage 1.5, cooldown 0.4, range 11.
        Assert.Equal(61.5, Size(Line(two, Panel + "DamageStatusEntry/Image/DamageImage")).width, 0.1);
        Assert.Equal(174.25, Size(Line(two, Panel + "SpeedStatusEntry/Image/SpeedImage")).width, 0.1);
        // Range 11 of 10 gives 1.1 × 205 = 225.5, wider than the 205 full bar.
        Assert.Equal(225.5, Size(Line(two, Panel + "RangeStatusEntry/Image/RangeImage")).width, 0.1);
        Assert.Equal("$9200", Text(three, "Canvas/CurrencyView/CurrencyText"));
        Assert.Equal("Lv. 3", Text(three, Panel + "WeaponLevel"));
        Assert.Null(Line(three, Panel + "WeaponUpgradeButton"));
        Assert.Null(Line(three, Panel + "WeaponUpgradeCost"));
        // The minigun shows level 3 with no upgrades bought, so it offers no upgrade either.
        Assert.Equal("Lv. 3", Text(minigun, Panel + "WeaponLevel"));
        Assert.Null(Line(minigun, Panel + "WeaponUpgradeButton"));
    }

    [Fact]
    public void LockedOrUnaffordableUpgradesAreRefused()
    {
        // Button 2 is the still locked Uzi: the upgrade is refused even with enough money.
        var locked = Play(Store + Weapon(2) + "click WeaponUpgradeButton\nscreen\n", "{\"currency\":20000}");
        Assert.Equal("$20000", Text(locked.Screen, "Canvas/CurrencyView/CurrencyText"));
        Assert.Equal("Lv. 1", Text(locked.Screen, Panel + "WeaponLevel"));
        var poor = Play(Store + "click WeaponUpgradeButton\nscreen\n", "{\"currency\":1000}");
        Assert.Equal("$1000", Text(poor.Screen, "Canvas/CurrencyView/CurrencyText"));
        Assert.Equal("Lv. 1", Text(poor.Screen, Panel + "WeaponLevel"));
    }

    [Fact]
    public void PistolUpgradeSurvivesARestart()
    {
        // The upgrade takes 3600 of 5000, then a short level is played before the process ends;
        // the restart must read 1400 and level 2 back from the save.
        var s = Play(Store + "click WeaponUpgradeButton\nclick CloseStoreMenuButton\n" +
                     Enter(1).Replace("click StartGameButton\n", "") + "up Fire1\nwait 0.5\n", "{\"currency\":5000}");
        s.Run(Store + "screen\n");
        Assert.Equal("$1400", Text(s.Screen, "Canvas/CurrencyView/CurrencyText"));
        Assert.Equal("Lv. 2", Text(s.Screen, Panel + "WeaponLevel"));
    }
}
