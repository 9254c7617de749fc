/*
 * Plays background music, voice lines and one-shot sounds through AudioSources that are created on
 * first use and attached to a single GameObject that survives scene loads. Track names come from a
 * JSON song list in Resources, parsed the first time it is needed. Playlists are arrays under
 * "playlists", and each name maps to a clip path under Audio/BGMusic or Audio/Flint. StartPlaylist
 * stores the playlist ID and plays its first track, and each later call to Update starts the next
 * track once the current one has ended. A non-null _currentPlaylistID is what keeps this
 * auto-advance running, and _lastPlayIndex is shared by shuffle play and GetRandomPlaylistTrack.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using Lib;
using Debug = UnityEngine.Debug;

namespace App
{
	public class MusicManager: Singleton<MusicManager>
	{
		/// <summary>
		/// Index of the last randomly picked track, so the next random pick can avoid repeating it;
		/// -1 means nothing has been picked yet.
		/// </summary>
		private int _lastPlayIndex = -1;
		private GameObject _anchorGameObj;
		private AudioSource _musicPlayer;
		private AudioListener _listener;
		private AudioSource _sfxSource;
		private AudioSource _flintSource;

		private JSONNode _songJSON;
		private string _lastPlaylistID;
		/// <summary>
		/// Doubles as the auto-play flag: Update advances the playlist only while this is non-null.
		/// </summary>
		private string _currentPlaylistID;
		/// <summary>
		/// Position in a non-shuffled playlist; StartPlaylist sets it to -1 so the first increment
		/// lands on 0.
		/// </summary>
		private int _currentPlayIndex;
		private bool _shufflePlaylist;
		private Dictionary<string, AudioClip> _preloadedAudio;
		/// <summary>
		/// Clips keyed by name, filled from both ride-emote playlists; PlayFlintMatchEmote can only
		/// read clips that were preloaded here.
		/// </summary>
		private Dictionary<string, AudioClip> _matchEmotes;

		private void LoadSongData()
		{
			TextAsset txt = Resources.Load<TextAsset>("Audio/BGMusic/songList");
			_songJSON = JSON.Parse(txt.text);
		}

		private GameObject MusicAnchor 
		{
			get {
				if (_anchorGameObj == null)
				{
					_anchorGameObj = new GameObject("MusicManager");
					UnityEngine.Object.DontDestroyOnLoad(_anchorGameObj);
				}		
				return _anchorGameObj;
			}
		}

		private AudioSource SFXSource
		{
			get {
				if (_sfxSource == null)
				{
					_sfxSource = MusicAnchor.AddComponent<AudioSource>();
				}
				return _sfxSource;
			}
		}

		private AudioSource FlintSource
		{
			get {
				if (_flintSource == null)
				{
					_flintSource = MusicAnchor.AddComponent<AudioSource>();
				}
				return _flintSource;
			}
		}

		private AudioSource MusicPlayer
		{
			get {
				if (_musicPlayer == null)
				{
					_musicPlayer = MusicAnchor.AddComponent<AudioSource>();
					// The volume is set only when the source is created, so later tracks keep
					// whatever volume the source has.
					_musicPlayer.volume = 0.25f;
				}
				return _musicPlayer;
			}
		}

		private AudioListener DefaultListener
		{
			get {
				if (_listener == null)
				{
					_listener = MusicAnchor.AddComponent<AudioListener>();
				}
				return _listener;
			}
		}

		private void KillListener()
		{
			if (_listener != null)
			{
				// After the component is destroyed, Unity's null check treats _listener as null,
				// so DefaultListener will add a fresh listener on a later call.
				GameObject.Destroy(_listener);
			}
		}

		private string GetPlaylistSongByIndex(string playlistID, int index)
		{
			if (_songJSON == null)
			{
				LoadSongData();
			}
			return _songJSON["playlists"][playlistID].AsArray[index];
		}

		private string GetRandomSongFromPlaylist(string playlistID)
		{
			if (_songJSON == null)
			{
				LoadSongData();
			}
			// Random.Range with ints excludes its upper bound, so indexes fall in 0 to count-1.
			JSONArray songArray = _songJSON["playlists"][playlistID].AsArray;
			int count = songArray.Count;
			if (count == 0)
			{
				return null;
			}
			if (count == 1)
			{
				_lastPlayIndex = 0;
				return songArray[0];
			}
			// Re-rolls until the pick differs from the last one; with count 3 and a last index of
			// 1, only 0 or 2 can come out. The single-song case returns earlier because this loop
			// would otherwise never end.
			int randomIndex = _lastPlayIndex;
			while (randomIndex == _lastPlayIndex)
			{
				randomIndex = UnityEngine.Random.Range(0, count);
			}
			_lastPlayIndex = randomIndex; // ensure next call doesn't pick the same song, since this will often be an auto-play
			return songArray[randomIndex];
		}

		private void PlayNextSongInPlaylist()
		{
			if (_songJSON == null)
			{
				LoadSongData();
			}
			if (_shufflePlaylist)
			{
				PlaySongByID(GetRandomSongFromPlaylist(_currentPlaylistID));
				return;
			}
			// Example with 3 tracks: StartPlaylist leaves -1, so play runs 0, 1, 2, then 3 reaches
			// the count and wraps to 0.
			_currentPlayIndex ++;
			// get the track count of the current playlist
			JSONArray songArray = _songJSON["playlists"][_currentPlaylistID].AsArray;
			int count = songArray.Count;
			// wrap the index around if we ran off the end
			if (_currentPlayIndex >= count)
			{
				_currentPlayIndex = 0;
			}
			// get the next song in the playlist and tell it to play
			PlaySongByID(GetPlaylistSongByIndex(_currentPlaylistID, _currentPlayIndex));
		}

		private AudioClip GetAudioClipForSongID(string songID)
		{
			if (songID == null)
			{
				return null;
			}
			return Resources.Load<AudioClip>("Audio/BGMusic/" + songID);
		}

		private void PlaySongByID(string songID, float pitch = 1)
		{
			// Every song starts at the given pitch, which defaults to 1, so a value set through
			// SetPitch lasts only until the next track starts.
			StopMusic();
			MusicPlayer.pitch = pitch;
			MusicPlayer.clip = GetAudioClipForSongID(songID);
			MusicPlayer.Play();
		}

		private void StopMusic()
		{
			if (_musicPlayer != null)
			{
				_musicPlayer.Stop();
			}
		}

		internal static void Update()
		{
			// A paused source keeps a time above zero, so this condition only catches a track that
			// finished or was never started, and pausing does not skip to the next track.
			if (instance._currentPlaylistID != null && !instance.MusicPlayer.isPlaying && instance.MusicPlayer.time <= 0)
			{
				instance.PlayNextSongInPlaylist();
			}
		}					

		private bool CheckForListener() 
		{
			if (_listener != null)
			{
				return true;
			}
			foreach (Camera cam in Camera.allCameras)
			{
				AudioListener listener = cam.gameObject.GetComponent<AudioListener>();
				if (listener != null)
				{
					return true;
				}
			}
			return false;
		}

		/********************** PUBLIC **********************/

		public static void StartPlaylist(string playlistID, bool shuffle = false)
		{
			//  don't restart same playlist if already playing
			if (playlistID == instance._currentPlaylistID)
			{
				// The same ID returns without restarting, so a playlist that is already running
				// keeps its current track.
				return;
			}
			// stop current music
			instance.StopMusic();
			// don't start if we're supposed to be silent
			if (FuseBoxxManager.AdActive)
			{
				// Clearing the ID here stops Update from auto-playing, and _lastPlaylistID is left
				// unchanged.
				instance._currentPlaylistID = null;
				return;
			}
			// save new playlist ID
			instance._lastPlaylistID = playlistID;
			instance._currentPlaylistID = playlistID;
			// reset the index
			instance._shufflePlaylist = shuffle;
			instance._lastPlayIndex = -1;
			instance._currentPlayIndex = -1;
			// start the music
			instance.PlayNextSongInPlaylist();
		}

		public static void PlaySong(string songID)
		{
			// Clearing the playlist ID means Update will not follow this single song with playlist
			// tracks.
			instance._currentPlaylistID = null;
			instance.PlaySongByID(songID);
		}

		public static void PlayRandomSong()
		{
			if (instance._songJSON == null)
			{
				instance.LoadSongData();
			}
			JSONArray songArray = instance._songJSON["songs"].AsArray;
			int count = songArray.Count;
			string randomSong = songArray[UnityEngine.Random.Range(0, count)];
			instance.PlaySongByID(randomSong);
		}

		public static void PlayRandomFlintVO(string playlistID)
		{
			// The pick happens before the busy check, so a skipped voice line still moves
			// _lastPlayIndex, which is shared with shuffle play.
			string clipName = GetRandomPlaylistTrack(playlistID);
			AudioClip clip = Resources.Load<AudioClip>("Audio/Flint/" + clipName);
			if (instance.FlintSource.isPlaying)
			{
				return;
			}
			PlayOneShot(clip, 0.55f, 1f, instance.FlintSource);
		}

		public static void PlayFlintMatchEmote(string playlistID)
		{
			string clipName = GetRandomPlaylistTrack(playlistID);
			// Requires PreloadFlintEmotes to have run and the chosen name to be in the dictionary.
			AudioClip clip = instance._matchEmotes[clipName];
			if (instance.FlintSource.isPlaying)
			{
				return;
			}
			PlayOneShot(clip, 0.7f, 1f, instance.FlintSource);
		}

		public static void PreloadFlintEmotes()
		{
			instance.PreloadMatchEmotes();
		}

		public static void UnloadFlintEmotes()
		{
			instance.UnloadMatchEmotes();
		}

		private void PreloadMatchEmotes()
		{
			if (_songJSON == null)
			{
				LoadSongData();
			}
			if (_matchEmotes == null)
			{
				_matchEmotes = new Dictionary<string, AudioClip>();
			}
			// The good and bad emote lists go into one dictionary keyed by clip name, so a name
			// that appears in both lists is loaded once and overwritten.
			JSONArray emoteArray = _songJSON["playlists"]["flint_rideEmotes_good"].AsArray;
			for (int i = 0; i < emoteArray.Count; i ++)
			{
				string clipName = emoteArray[i];
				_matchEmotes[clipName] = Resources.Load<AudioClip>("Audio/Flint/" + clipName);
			}
			emoteArray = _songJSON["playlists"]["flint_rideEmotes_bad"].AsArray;
			for (int i = 0; i < emoteArray.Count; i ++)
			{
				string clipName = emoteArray[i];
				_matchEmotes[clipName] = Resources.Load<AudioClip>("Audio/Flint/" + clipName);
			}
		}

		private void UnloadMatchEmotes()
		{
			if (_matchEmotes == null)
			{
				return;
			}
			foreach (KeyValuePair<string, AudioClip> entry in _matchEmotes)
			{
				AudioClip clip = entry.Value;
				// Releases each clip's memory; the dictionary is then dropped so a later preload
				// builds a new one.
				Resources.UnloadAsset(clip);
			}
			_matchEmotes.Clear();
			_matchEmotes = null;
		}

		public static void PauseMusic()
		{
			instance._musicPlayer.Pause();
		}

		public static void StopAllMusic()
		{
			instance.StopMusic();
			instance._currentPlaylistID = null; // clear current playlist_ID so auto play stops
		}

		public static AudioListener StartListening()
		{
			Debug.Log ("MusicManager.StartListening()");
			return instance.DefaultListener;
		}

		public static void StopListening()
		{
			Debug.Log ("MusicManager.StopListening()");
			instance.KillListener();
		}

		public static string PlaylistID
		{
			get
			{
				return instance._currentPlaylistID;
			}
		}

		public static string GetRandomPlaylistTrack(string playlistID)
		{
			return instance.GetRandomSongFromPlaylist(playlistID);
		}

		public static void StartLastPlaylist()
		{
			if (instance._lastPlaylistID != null)
			{
				// Because StartPlaylist ignores an ID that is already current, this resumes only
				// after the playlist was stopped or replaced, and it reuses the last shuffle
				// setting.
				StartPlaylist(instance._lastPlaylistID, instance._shufflePlaylist);
			}
		}

		public static void SetPitch(float pitchValue)
		{
			instance.MusicPlayer.pitch = pitchValue;
		}

		public static void PlayOneShot(AudioClip clip, float volume = 1, float pitch = 1, AudioSource targetSource = null)
		{
			// Plays only if an AudioListener exists, either our own or one on any camera returned
			// by Camera.allCameras; if there is none, one is added to the anchor object.
			if (!instance.CheckForListener()) 
			{
				MusicManager.StartListening();
			}
			// Without a target, every caller shares SFXSource, so setting pitch here also changes
			// sounds still playing from that source.
			if (targetSource == null)
			{
				instance.SFXSource.pitch = pitch;
				instance.SFXSource.PlayOneShot(clip, volume);				
			}
			else
			{
				targetSource.pitch = pitch;
				targetSource.PlayOneShot(clip, volume);
			}

		}

		public static AudioClip PreloadClip(string clipID, string path)
		{
			if (instance._preloadedAudio == null)
			{
				instance._preloadedAudio = new Dictionary<string, AudioClip>();
			}
			AudioClip clip = Resources.Load<AudioClip>(path);
			// Loading again under an existing ID replaces the stored clip.
			instance._preloadedAudio[clipID] = clip;
			return clip;
		}

		public static AudioClip GetPreloadedClip(string clipID)
		{
			// PreloadClip must have run first, because it creates the dictionary that this method
			// and UnloadClip read.
			if (instance._preloadedAudio.ContainsKey(clipID))
			{
				return instance._preloadedAudio[clipID];
			}
			return null;
		}

		public static void UnloadClip(string clipID)
		{
			// Only drops the reference; unlike UnloadMatchEmotes, this does not call
			// Resources.UnloadAsset.
			instance._preloadedAudio.Remove(clipID);
		}
	}
}
