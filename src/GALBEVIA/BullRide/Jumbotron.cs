using App;
using GALBEVIA.FrontEnd;
using SimpleJSON;
using UnityEngine;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// The arena screen after a round: the round, its result and a hint. After displayTime
    /// seconds of game time it moves the match on: a failed round is ridden again (retryCount up,
    /// no energy spent), a passed round 1 or 2 leads to the next round, and a passed round 3 ends
    /// the match back at Bull Select, which prompts for the next event once this one is complete
    /// (by way of the Pro Shop's lesson while that is not done and the player has bucks).
    /// The object hides itself when it wakes.
    /// </summary>
    public class Jumbotron : MonoBehaviour
    {
        public TextMesh roundText;
        public TextMesh resultText;
        /// <summary>
        /// The hint's TextMesh, with its TextWrap on the same object.
        /// </summary>
        public Hints hint;
        public float displayTime = 4f;

        private static Jumbotron _instance;
        private MatchData _matchData;
        private float _fuse;

        void Awake()
        {
            _instance = this;
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        public static void Show(MatchData matchData)
        {
            _instance.ShowResult(matchData);
        }

        void ShowResult(MatchData matchData)
        {
            _matchData = matchData;
            _fuse = displayTime;
            gameObject.SetActive(true);

            RoundData data = GetRoundData();
            roundText.text = "ROUND " + matchData.round;
            if (data.result == RoundData.RoundResult.PASS)
            {
                resultText.text = FormatScore(data.riderPoints);
                if (matchData.round == 3)
                {
                    int matchScore = matchData.round1Data.riderPoints + matchData.round2Data.riderPoints + matchData.round3Data.riderPoints;
                    resultText.text += "\nTOTAL: " + FormatScore(matchScore) + " / 300";
                }
            }
            else
            {
                resultText.text = "BUCKED OFF";
            }

            hint.UpdateHint(matchData.bullID, matchData.difficulty, matchData.round);
        }

        void Update()
        {
            _fuse -= Time.deltaTime;
            if (_fuse > 0f)
            {
                return;
            }
            gameObject.SetActive(false);

            if (GetRoundData().result == RoundData.RoundResult.FAIL)
            {
                _matchData.retryCount++;
                SceneManager.Screen("Bull Ride", _matchData);
            }
            else if (_matchData.round < 3)
            {
                _matchData.round++;
                SceneManager.Screen("Bull Ride", _matchData);
            }
            else
            {
                BullSelect.showEventUnlockPrompt = GetNextLockedEvent(_matchData.eventData);
                MusicManager.StopAllMusic();
                Framework.GetLoadingScreen().DisplayLoadingScreen();
                // Bucks to spend before the shop's lesson is done: the lesson runs in the Pro
                // Shop, whose back returns to Bull Select.
                if (!PlayerProfile.proShopTutorialComplete && PlayerProfile.money > 0)
                {
                    SceneManager.Screen("Pro Shop", "Bull Select");
                }
                else
                {
                    SceneManager.Screen("Bull Select", _matchData.eventData);
                }
            }
        }

        /// <summary>
        /// The id of the event after this one (eventData order) once every match of this one has
        /// a score and the next is still locked; null otherwise. Bull Select then prompts for it.
        /// </summary>
        static string GetNextLockedEvent(SelectedEventData eventData)
        {
            foreach (string bullID in eventData.GetMatchBulls())
            {
                if (PlayerProfile.GetMatchScore(eventData.eventID, bullID) <= 0)
                {
                    return null;
                }
            }
            JSONArray events = JSON.Parse(Resources.Load<TextAsset>("eventData").text)["events"].AsArray;
            if (eventData.eventIndex + 1 >= events.Count)
            {
                return null;
            }
            string nextID = events[eventData.eventIndex + 1]["id"].Value;
            return PlayerProfile.IsEventUnlocked(nextID) ? null : nextID;
        }

        RoundData GetRoundData()
        {
            switch (_matchData.round)
            {
                case 1:
                    return _matchData.round1Data;
                case 2:
                    return _matchData.round2Data;
                default:
                    return _matchData.round3Data;
            }
        }

        /// <summary>
        /// Points are hundredths, shown as in Bull Select: 8750 as "87.50", 9000 as "90".
        /// </summary>
        static string FormatScore(int points)
        {
            float score = points / 100f;
            return points % 100 == 0 ? score.ToString("n0") : score.ToString("n2");
        }
    }
}
