/*
 * Drives the Jumbotron's hint line through a small scene built in the constructor, and checks
 * which hints come up for a given bull, difficulty, round and set of saved scores. Each check
 * calls Show many times through Pool, which groups the randomly chosen texts by their first three
 * words. Has then compares the set of hint kinds that appeared, ignoring their order and how often
 * each came up. Each test starts from a new profile, and a SetMatchScore call changes the pool for
 * every Show that follows it in that test.
 */
using System.Collections.Generic;
using System.Linq;
using GALBEVIA;
using GALBEVIA.BullRide;
using Lib.UnityUtils;
using UnityEngine;
using Xunit;

public class HintsTests : GameTest
{
    readonly TextMesh _hint;

    public HintsTests()
    {
        PlayerProfile.CreateNew();
        // The board gets its round and result text meshes plus a child hint object carrying
        // TextMesh, TextWrap and Hints, and it is given that Hints as its hint.
        Jumbotron board = new GameObject("Jumbotron").AddComponent<Jumbotron>();
        board.roundText = new GameObject("round").AddComponent<TextMesh>();
        board.resultText = new GameObject("result").AddComponent<TextMesh>();
        GameObject hint = new GameObject("hint");
        hint.transform.parent = board.transform;
        // Show reads the chosen hint back from this mesh, which sits on the same object as the
        // Hints component.
        _hint = hint.AddComponent<TextMesh>();
        hint.AddComponent<TextWrap>();
        board.hint = hint.AddComponent<Hints>();
    }

    string Show(string bull, int difficulty, int round)
    {
        // Every round gets an empty RoundData, so only the bull, difficulty and round vary between
        // calls.
        Jumbotron.Show(new MatchData { bullID = bull, difficulty = difficulty, round = round,
            round1Data = new RoundData(), round2Data = new RoundData(), round3Data = new RoundData() });
        return _hint.text;
    }

    // How often each hint (by its first words) comes up in 300 shows.
    Dictionary<string, int> Pool(string bull, int difficulty = 1, int round = 3)
    {
        // Line breaks become spaces before the first three words are taken, so a hint wrapped at
        // different places lands in one group; for example "Gear from\nthe shop" is keyed as "Gear
        // from the".
        return Enumerable.Range(0, 300).Select(i => Show(bull, difficulty, round).Replace('\n', ' '))
            .GroupBy(t => string.Join(" ", t.Split(' ').Take(3))).ToDictionary(g => g.Key, g => g.Count());
    }

    static void Has(Dictionary<string, int> pool, params string[] hints)
    {
        // Both sides are sorted, so this is set equality of hint kinds: an extra or a missing kind
        // fails, while counts don't matter.
        Assert.Equal(hints.OrderBy(h => h), pool.Keys.OrderBy(h => h));
    }

    [Fact]
    public void JumbotronShowsAWrappedHint()
    {
        string text = Show("rango", 1, 1);
        // A hint this long is expected to wrap onto at least two lines, each 1 to 40 characters.
        Assert.Contains('\n', text);
        Assert.All(text.Split('\n'), line => Assert.InRange(line.Length, 1, 40));
    }

    [Fact]
    public void HintsFollowScoreDifficultyAndWeight()
    {
        Dictionary<string, int> pool = Pool("rango");
        Has(pool, "Hold GRIP when", "Let go of", "SPUR when the", "Gear from the");
        // The gear hint's weight: it appears in 90 to 150 of the 300 shows, that is 30% to 50%.
        Assert.InRange(pool["Gear from the"], 90, 150);
        // Difficulty 3 adds the tough-bull hint to the same four.
        Has(Pool("rango", 3), "Hold GRIP when", "Let go of", "SPUR when the", "Gear from the", "Tough bulls kick");
        // Once this bull has a saved score, the gear hint is replaced by the beat-every-bull one.
        PlayerProfile.SetMatchScore("big_sky", "rango", 60000);
        Has(Pool("rango"), "Hold GRIP when", "Let go of", "SPUR when the", "Beat every bull");
    }

    [Fact]
    public void ExclusiveHintsAndTheAngusTutorial()
    {
        // In rounds 1 and 2, angus shows only its lesson hints, and round 3 has four kinds.
        Has(Pool("angus", 1, 1), "Hold GRIP while", "Your stamina drains");
        Has(Pool("angus", 1, 2), "SPUR when your");
        Assert.Equal(4, Pool("angus", 1, 3).Count);
        Has(Pool("kiss"), "Hold GRIP when", "Let go of", "SPUR when the", "Gear from the", "This bull loves");
        // After angus has a score, its round 1 has four kinds, and kiss's own hint gives way to
        // the champion one.
        PlayerProfile.SetMatchScore("rock_bar", "angus", 100000);
        Assert.Equal(4, Pool("angus", 1, 1).Count);
        Has(Pool("kiss"), "A champion on");
    }
}
