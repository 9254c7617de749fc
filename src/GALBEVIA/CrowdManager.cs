/*
 * Plays crowd audio for a match: a looping ambient bed on one AudioSource and short random emotes
 * (gasp, good, bad) on a second. Both sources live on one persistent anchor object made when the
 * singleton is built, and the constructor also parses the crowds JSON from Resources.
 * LoadCrowdAudio must run before StartCrowd or PlayEmote, because it chooses the crowd size for
 * the event ID and loads that crowd's ambient clip, volume and emote lists. StopAllCrowd stops
 * both sources and, when asked, unloads the clips that were loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

namespace GALBEVIA
{
public class CrowdManager : Lib.Singleton<CrowdManager>
{
	public const string EMOTE_GASP = "gasp";
	public const string EMOTE_GOOD = "good";
	public const string EMOTE_BAD = "bad";

	private GameObject _anchorGameObj;

	private JSONNode _crowdJSON;

	private AudioSource _crowdAudioSource;
	private AudioSource _emoteAudioSource;

	private AudioClip _ambientCrowd;
	private List<AudioClip> _gaspEmotes;
	private List<AudioClip> _goodEmotes;
	private List<AudioClip> _badEmotes;

	/// <summary>
	/// Sources are built before the JSON is read, and neither step depends on the other.
	/// </summary>
	public CrowdManager()
	{
		SetupAudioSources();
		LoadCrowdData();
	}

	private static string CROWD_PATH = "Audio/Crowds/";

	public static string CROWD_SMALL = "small";
	public static string CROWD_MED = "medium";
	public static string CROWD_MED_LARGE = "mediumLarge";
	public static string CROWD_LARGE = "large";
	public static string CROWD_HUGE = "huge";

	private void LoadCrowdData()
	{
		// Reads the TextAsset at "Audio/Crowds/crowds"; every clip path in the JSON is relative to
		// the same folder.
		TextAsset JSONFile = Resources.Load<TextAsset>(CROWD_PATH + "crowds");
		_crowdJSON = JSON.Parse(JSONFile.text);
	}

	private void SetupAudioSources()
	{
		// The anchor is created once and marked DontDestroyOnLoad, so both sources outlive scene
		// changes.
		if(_anchorGameObj == null)
		{
			_anchorGameObj = new GameObject("CrowdManager");
			GameObject.DontDestroyOnLoad(_anchorGameObj);
		}

		if(_crowdAudioSource == null)
		{
			_crowdAudioSource = _anchorGameObj.AddComponent<AudioSource>();
			// Starting volume only; PreloadMatchEmotes replaces it with the crowd's ambientVol.
			_crowdAudioSource.volume = 0.3f;
			_crowdAudioSource.loop = true;
		}

		if(_emoteAudioSource == null)
		{
			_emoteAudioSource = _anchorGameObj.AddComponent<AudioSource>();
			_emoteAudioSource.volume = 0.4f;
		}
	}

	private void PreloadMatchEmotes(string eventID)
	{
		// Find general crowd type from Event ID
		// --------------------------------
		JSONClass eventData = _crowdJSON["eventSizes"].AsObject;

		string eventCrowdType = eventData[eventID];
		// An event ID with no entry in eventSizes yields null here, so that event falls back to
		// the medium crowd.
		if(eventCrowdType == null)
		{
			eventCrowdType = CROWD_MED;
		}

		// Setup emotes for this match
		// --------------------------------
		JSONClass crowdData = _crowdJSON["crowds"][eventCrowdType].AsObject;

		// Get ambient crowd
		// ----------------
		_ambientCrowd = Resources.Load<AudioClip>(CROWD_PATH + crowdData["ambient"]);
		_crowdAudioSource.clip = _ambientCrowd;

		float ambientVol = crowdData["ambientVol"].AsFloat;
		_crowdAudioSource.volume = ambientVol;

		// Get Emotes
		// -------------
		JSONArray gaspEmoteArray = crowdData["gasps"].AsArray;
		// Gasps are read from the "gasps" key, while good and bad use the emote constant values
		// "good" and "bad" as keys.
		_gaspEmotes = LoadListWithClips(gaspEmoteArray);

		JSONArray goodEmoteArray = crowdData[EMOTE_GOOD].AsArray;
		_goodEmotes = LoadListWithClips(goodEmoteArray);

		JSONArray badEmoteArray = crowdData[EMOTE_BAD].AsArray;
		_badEmotes = LoadListWithClips(badEmoteArray);
	}

	private List<AudioClip> LoadListWithClips(JSONArray clipArray)
	{
		List<AudioClip> emoteList = new List<AudioClip>();

		for(int i=0; i<clipArray.Count; i++)
		{
			string clipPath = clipArray[i];
			// Resources.Load gives null for a missing path, and that null is still added, so it
			// can later be picked and silently skipped.
			AudioClip clip = Resources.Load<AudioClip>(CROWD_PATH + clipPath);

			emoteList.Add(clip);
		}

		return emoteList;

	}

	private void UnloadMatchEmotes()
	{
		_crowdAudioSource.Stop();
		_emoteAudioSource.Stop();

		// Unloading does not clear the fields, so LoadCrowdAudio must run again before the next
		// match plays.
		Resources.UnloadAsset(_ambientCrowd);

		UnloadClipList(_gaspEmotes);
		UnloadClipList(_goodEmotes);
		UnloadClipList(_badEmotes);
	}

	private void UnloadClipList(List<AudioClip> clipList)
	{
		for(int i=0; i<clipList.Count; i++)
		{
			Resources.UnloadAsset(clipList[i]);
		}
	}

	private void PlayEmote_internal(string emoteType)
	{
		AudioClip emoteClip = null;
		List<AudioClip> emoteClips = null;

		// Unknown emote types leave emoteClips null, and nothing plays.
		switch(emoteType)
		{
			case EMOTE_GASP:
				emoteClips = _gaspEmotes;
				break;
			case EMOTE_GOOD:
				emoteClips = _goodEmotes;
				break;
			case EMOTE_BAD:
				emoteClips = _badEmotes;
				break;
		}

		if(emoteClips != null)
		{
			// The int overload's upper bound is exclusive, so with three clips the index is 0, 1
			// or 2.
			int randomIndex = Random.Range(0, emoteClips.Count);
			emoteClip = emoteClips[randomIndex];
		}

		// No talking back to the player
		// -----------
		if(_emoteAudioSource.isPlaying)
		{
			return;
		}

		// Play emote
		// ---------------
		if(emoteClip != null)
		{
			_emoteAudioSource.PlayOneShot(emoteClip);
		}

	}

	/// <summary>
	/// Unlike the static wrappers, this checks each source for null before stopping it.
	/// </summary>
	private void StopCrowd()
	{
		if(_crowdAudioSource != null)
		{
			_crowdAudioSource.Stop();
		}

		if(_emoteAudioSource != null)
		{
			_emoteAudioSource.Stop();
		}
	}

	// -------------------------------------
	// Static functions
	// -------------------------------------
	public static void LoadCrowdAudio(string eventID)
	{
		instance.PreloadMatchEmotes(eventID);
	}

	public static void StartCrowd()
	{
		instance._crowdAudioSource.Play();
	}

	public static void PauseCrowd()
	{
		instance._crowdAudioSource.Pause();
	}

	public static void StopAllCrowd(bool unload=false)
	{
		instance.StopCrowd();

		// Without unload the clips stay loaded, so StartCrowd can resume the same match.
		if(unload)
		{
			instance.UnloadMatchEmotes();
		}
	}

	public static void PlayEmote(string emoteType)
	{
		instance.PlayEmote_internal(emoteType);
	}

} // END class
} // END namespace
