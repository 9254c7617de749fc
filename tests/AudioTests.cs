/*
 * Checks music, one-shot, announcer and crowd audio by calling the static MusicManager and
 * CrowdManager, advancing time with Seconds and Frames and then inspecting the AudioSource
 * components under those two objects. Sources are picked by creation index, so the order in which
 * a test starts music, a one-shot, a voice line or crowd audio decides which index holds which
 * player.
 */
using System.Collections.Generic;
using System.Linq;
using App;
using GALBEVIA;
using UnityEngine;
using Xunit;

public class AudioTests : GameTest
{
    // Sources on the audio anchors in creation order: the music player first when music started first.
    static AudioSource Source(string anchor, int index)
    {
        return Find(anchor).GetComponentsInChildren<AudioSource>()[index];
    }

    static string Song()
    {
        return Source("MusicManager", 0).clip.name;
    }

    [Fact]
    public void PlaylistAdvancesInOrderAndWrapsUnlessPausedOrStopped()
    {
        Framework.CreateFrameworkObject();
        MusicManager.StartPlaylist("iron_cowboy");
        List<string> played = new List<string>();
        // Each read comes 2.2 s after the previous one and sees the next track; the third shows
        // the iron_cowboy playlist wrapping back to its first song.
        for (int i = 0; i < 3; i++)
        {
            played.Add(Song());
            Seconds(2.2f);
        }
        Assert.Equal(new[] { "iron_stomp", "arena_rock", "iron_stomp" }, played);

        // Paused music neither plays nor moves on: three seconds later the player still holds the
        // track that became current after the last read.
        MusicManager.PauseMusic();
        Seconds(3);
        Assert.False(Source("MusicManager", 0).isPlaying);
        Assert.Equal("arena_rock", Song());

        MusicManager.StopAllMusic();
        Seconds(3);
        Assert.Null(MusicManager.PlaylistID);
        Assert.False(Source("MusicManager", 0).isPlaying);
    }

    [Fact]
    public void ShuffleNeverRepeatsATrackAtOnce()
    {
        // Needs no framework object: thirty picks from the three-track flint_rideSuccess pool must
        // use every track and never repeat one back to back.
        List<string> picks = Enumerable.Range(0, 30).Select(i => MusicManager.GetRandomPlaylistTrack("flint_rideSuccess")).ToList();
        Assert.Equal(3, picks.Distinct().Count());
        for (int i = 1; i < picks.Count; i++)
        {
            Assert.NotEqual(picks[i - 1], picks[i]);
        }
    }

    [Fact]
    public void SingleSongReplacesThePlaylistAndEnds()
    {
        Framework.CreateFrameworkObject();
        MusicManager.StartPlaylist("rock_bar");
        // PlaySong clears the running playlist, so nothing follows the single song once it has
        // ended 2.5 s later.
        MusicManager.PlaySong("stinger_success");
        Assert.Null(MusicManager.PlaylistID);
        Assert.Equal("stinger_success", Song());
        Seconds(2.5f);
        Assert.False(Source("MusicManager", 0).isPlaying);

        MusicManager.PlayRandomSong();
        Assert.True(Source("MusicManager", 0).isPlaying);
        Assert.Contains(Song(), new[] { "intro_theme", "arena_rock", "ranch_twang", "sky_drive", "iron_stomp",
            "flint_anthem", "samba_rodeo", "finals_fanfare", "kiss_rock" });
    }

    [Fact]
    public void OneShotsPreloadsAndAnnouncerLines()
    {
        // While this camera carries an AudioListener, a one-shot adds none to MusicManager; after
        // the camera is destroyed and a frame passes, the next one-shot gives MusicManager its own
        // listener.
        GameObject cam = new GameObject("cam");
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        AudioClip purchase = MusicManager.PreloadClip("purchase", "Audio/UI/purchase");
        Assert.Same(purchase, MusicManager.GetPreloadedClip("purchase"));
        MusicManager.PlayOneShot(purchase);
        Assert.Null(Find("MusicManager").GetComponent<AudioListener>());
        Assert.True(Source("MusicManager", 0).isPlaying);
        MusicManager.UnloadClip("purchase");
        Assert.Null(MusicManager.GetPreloadedClip("purchase"));
        Object.Destroy(cam);
        Frames(1);
        MusicManager.PlayOneShot(purchase);
        Assert.NotNull(Find("MusicManager").GetComponent<AudioListener>());

        // Source 1 is the voice player here because the one-shot above already created source 0.
        MusicManager.PlayRandomFlintVO("flint_rideSuccess");
        AudioSource flint = Source("MusicManager", 1);
        Assert.True(flint.isPlaying);
        Seconds(1);
        // A second line asked for 1 s into the first does not keep the voice going: 2.2 s after
        // the first started, the source is silent.
        MusicManager.PlayRandomFlintVO("flint_rideFail");
        Seconds(1.2f);
        Assert.False(flint.isPlaying);

        MusicManager.PreloadFlintEmotes();
        foreach (string emotes in new[] { "flint_rideEmotes_good", "flint_rideEmotes_bad" })
        {
            MusicManager.PlayFlintMatchEmote(emotes);
            Assert.True(flint.isPlaying);
            Seconds(2.1f);
        }
    }

    [Fact]
    public void CrowdSizeFollowsTheEventWithMediumFallback()
    {
        AudioSource crowd = null;
        // Each tuple is event, expected crowd clip and volume; state_fair gets the medium crowd as
        // the fallback.
        foreach (var c in new[] { ("rock_bar", "small_ambient", 0.2f), ("world_finals", "huge_ambient", 0.5f), ("state_fair", "medium_ambient", 0.3f) })
        {
            CrowdManager.LoadCrowdAudio(c.Item1);
            crowd = Source("CrowdManager", 0);
            Assert.Equal(c.Item2, crowd.clip.name);
            Assert.Equal(c.Item3, crowd.volume);
        }
        CrowdManager.StartCrowd();
        Seconds(5);
        Assert.True(crowd.isPlaying);
        CrowdManager.StopAllCrowd(true);
        Assert.False(crowd.isPlaying);
    }

    [Fact]
    public void CrowdEmotesPlayOneAtATime()
    {
        CrowdManager.LoadCrowdAudio("big_sky");
        // Source 1 is the emote player that LoadCrowdAudio sets up beside the crowd loop at source
        // 0.
        AudioSource emote = Source("CrowdManager", 1);
        CrowdManager.PlayEmote("cheer");
        Assert.False(emote.isPlaying);
        foreach (string type in new[] { CrowdManager.EMOTE_GASP, CrowdManager.EMOTE_GOOD, CrowdManager.EMOTE_BAD })
        {
            CrowdManager.PlayEmote(type);
            Assert.True(emote.isPlaying);
            // A repeat of the same emote 1 s in does not keep the source busy; 2.2 s after the
            // first start it is silent.
            Seconds(1);
            CrowdManager.PlayEmote(type);
            Seconds(1.2f);
            Assert.False(emote.isPlaying);
        }
    }
}
