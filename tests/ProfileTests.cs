/*
 * Checks that PlayerProfile keeps its values in PlayerPrefs across a simulated restart, and that a
 * corrupt entry leaves a new, saved profile. It also checks how energy refills from the saved fill
 * start time and that only the best match score is kept. MatchQuickSave is checked for a round
 * trip through a file and for a damaged file. Tests change the profile, Save it, then Restart or
 * overwrite a pref directly, and only after that Load and assert, so the values must come from
 * storage.
 */
using System;
using System.IO;
using GALBEVIA;
using GALBEVIA.BullRide;
using UnityEngine;
using Xunit;
using Cat = GALBEVIA.GearDB.Category;

public class ProfileTests : GameTest
{
    // As the next start of the game: the engine reads the prefs file again.
    static void Restart()
    {
        EngineHost.Reset();
        Host.Scenes.Install();
    }

    [Fact]
    public void ProfileIsCreatedSavedAndLoaded()
    {
        // Loading the first scene gives a profile with pref version 1 and the starting chips.
        EngineHost.LoadFirstScene("Event Select");
        Assert.Equal(1, PlayerPrefs.GetInt("version"));
        Assert.Equal(GameConfig.PlayerStartChips, PlayerProfile.bullChips);

        PlayerProfile.name = "Tex";
        PlayerProfile.riderSkin = "Kira";
        PlayerProfile.lastEventSelected = "big_sky";
        // The prize, purchase, equip, skin unlock, scores, records, lesson flag and one fall each
        // set a value that the reload below must return.
        PlayerProfile.AwardPrize(1000);
        PlayerProfile.PurchaseGear(Cat.HATS, "felt");
        PlayerProfile.EquipGear(Cat.HATS, "felt");
        PlayerProfile.UnlockSkin("Cecil");
        PlayerProfile.SetMatchScore("rock_bar", "angus", 25000);
        PlayerProfile.SetMatchScore("big_sky", "kiss", 31000);
        PlayerProfile.UpdateBullVsRecord("angus", 3, 1);
        PlayerProfile.UpdateBullVsRecord("kiss", 2, 4);
        PlayerProfile.SetSpurTutorialComplete();
        PlayerProfile.AnotherOneBitesTheDust();
        // Save comes before Restart so that Load reads these values from prefs.
        PlayerProfile.Save();
        Restart();

        Assert.True(PlayerProfile.Load());
        Assert.Equal("Tex", PlayerProfile.name);
        Assert.Equal("Kira", PlayerProfile.riderSkin);
        Assert.Equal("big_sky", PlayerProfile.lastEventSelected);
        // 400 is what is left of the prize after the hat purchase, while totalEarnedMoney keeps
        // the full 1000.
        Assert.Equal(400, PlayerProfile.money);
        Assert.Equal(1000, PlayerProfile.totalEarnedMoney);
        Assert.Equal(1, PlayerProfile.totalBuckedOff);
        Assert.True(PlayerProfile.InventoryContainsGear(Cat.HATS, "felt"));
        Assert.False(PlayerProfile.InventoryContainsGear(Cat.HATS, "straw"));
        Assert.True(PlayerProfile.IsSkinUnlocked("Cecil"));
        Assert.Equal("felt", PlayerProfile.GetEquippedGear(Cat.HATS));
        Assert.Null(PlayerProfile.GetEquippedGear(Cat.BOOTS));
        Assert.Equal(2, PlayerProfile.balance);
        Assert.Equal(1, PlayerProfile.spur);
        Assert.Equal(25000, PlayerProfile.GetMatchScore("rock_bar", "angus"));
        // The event score covers the only match on big_sky, while score sums both matches: 25000 +
        // 31000 = 56000.
        Assert.Equal(31000, PlayerProfile.GetEventScore("big_sky"));
        Assert.Equal(56000, PlayerProfile.score);
        // Exactly one of the two recorded matches counts as perfect.
        Assert.Equal(1, PlayerProfile.GetPerfectMatchCount());
        Assert.Equal(3, PlayerProfile.GetWinsVsBull("angus"));
        Assert.Equal(4, PlayerProfile.GetLossesVsBull("kiss"));
        // Total rides add wins and losses over every bull: 3 + 1 + 2 + 4 = 10.
        Assert.Equal(10, PlayerProfile.GetTotalRides());
        Assert.True(PlayerProfile.spurTutorialComplete);
        // Only the spur lesson was marked done, so the grip flag stays false.
        Assert.False(PlayerProfile.gripTutorialComplete);
    }

    [Fact]
    public void CorruptEntryGivesANewSavedProfile()
    {
        PlayerProfile.CreateNew();
        PlayerProfile.AwardPrize(500);
        PlayerProfile.Save();
        // This bullVsRecord value is written after Save and replaces the good entry with one that
        // Load is expected to reject.
        PlayerPrefs.SetString("bullVsRecord", "{\"angus\":\"3\"}");
        PlayerPrefs.Save();
        Restart();

        // Load reports false and leaves a new profile with no money.
        Assert.False(PlayerProfile.Load());
        Assert.Equal(0, PlayerProfile.money);
        // A second restart shows the new profile was itself saved: Load succeeds, and the earlier
        // prize is gone from the totals.
        Restart();
        Assert.True(PlayerProfile.Load());
        Assert.Equal(0, PlayerProfile.totalEarnedMoney);
    }

    [Fact]
    public void EnergyRefillsOneUnitPerPeriod()
    {
        PlayerProfile.CreateNew();
        // Starting from a full GameConfig.EnergyMax, 3 units leave 2.
        PlayerProfile.UseEnergy(3);
        Assert.Equal(2, PlayerProfile.energy);
        // No unit has come back yet, so UpdateEnergy returns false and the wait is just under the
        // 10-minute period.
        Assert.False(PlayerProfile.UpdateEnergy());
        Assert.InRange(PlayerProfile.GetTimeUntilNextEnergy().TotalMinutes, 9.9, 10);
        PlayerProfile.Save();

        // Closed for 25 minutes: two units back, the next one half way.
        PlayerPrefs.SetString("energyFillStartTime", DateTime.Now.AddMinutes(-25).Ticks.ToString());
        // At one unit per 10 minutes, 25 minutes give 2 + 2 = 4 units, and 25 - 20 = 5 minutes are
        // left until the next one.
        PlayerProfile.Load();
        Assert.Equal(4, PlayerProfile.energy);
        Assert.InRange(PlayerProfile.GetTimeUntilNextEnergy().TotalMinutes, 4.9, 5);

        // Two hours is 12 periods, more than the 3 missing units, so energy stops at the maximum
        // and no wait is left.
        PlayerPrefs.SetString("energyFillStartTime", DateTime.Now.AddHours(-2).Ticks.ToString());
        PlayerProfile.Load();
        Assert.Equal(GameConfig.EnergyMax, PlayerProfile.energy);
        Assert.Equal(TimeSpan.Zero, PlayerProfile.GetTimeUntilNextEnergy());

        // UseEnergy(6) asks for more than the full bar holds; BoostEnergy then brings it back to
        // the maximum, and UpdateEnergy returns true.
        PlayerProfile.UseEnergy(6);
        PlayerProfile.BoostEnergy();
        Assert.True(PlayerProfile.UpdateEnergy());
        Assert.Equal(GameConfig.EnergyMax, PlayerProfile.energy);
    }

    [Fact]
    public void OnlyTheBestMatchScoreIsKept()
    {
        PlayerProfile.CreateNew();
        // -1 stands for a match with no score yet.
        Assert.Equal(-1, PlayerProfile.GetMatchScore("rock_bar", "angus"));
        PlayerProfile.SetMatchScore("rock_bar", "angus", 20000);
        // A lower score doesn't replace the stored one.
        PlayerProfile.SetMatchScore("rock_bar", "angus", 15000);
        Assert.Equal(20000, PlayerProfile.GetMatchScore("rock_bar", "angus"));
        PlayerProfile.SetMatchScore("rock_bar", "angus", 30000);
        Assert.Equal(30000, PlayerProfile.GetMatchScore("rock_bar", "angus"));
        // Raising the same match's score several times still counts it once as perfect.
        Assert.Equal(1, PlayerProfile.GetPerfectMatchCount());
    }

    [Fact]
    public void QuickSaveKeepsTheMatchInProgress()
    {
        // Nothing has been quick-saved yet, so Load returns null.
        Assert.Null(MatchQuickSave.Load());
        // The pass round leaves result unset, and the check below expects it to read back as PASS.
        RoundData pass = new RoundData { riderPoints = 8750, bullPoints = 40, dismountBonus = 5, staminaLeft = 0.5f, peakBullAnger = 0.9f };
        RoundData fail = new RoundData { result = RoundData.RoundResult.FAIL, buckOffTime = 3.25f };
        // The arguments are event index, match index, round, then the first two rounds' data; no
        // third round is given, so it loads as null.
        new MatchQuickSave(2, 1, 3, pass, fail).Save();

        MatchQuickSave save = MatchQuickSave.Load();
        Assert.Equal(new[] { 2, 1, 3 }, new[] { save.eventIndex, save.matchIndex, save.round });
        Assert.Equal(new object[] { RoundData.RoundResult.PASS, 8750, 40, 5, 0.5f, 0.9f },
            new object[] { save.round1Data.result, save.round1Data.riderPoints, save.round1Data.bullPoints,
                save.round1Data.dismountBonus, save.round1Data.staminaLeft, save.round1Data.peakBullAnger });
        Assert.Equal(RoundData.RoundResult.FAIL, save.round2Data.result);
        Assert.Equal(3.25f, save.round2Data.buckOffTime);
        Assert.Null(save.round3Data);

        // A five-byte file that isn't a valid save makes Load return null rather than throw.
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "quickSave"), new byte[5]);
        Assert.Null(MatchQuickSave.Load());
    }
}
