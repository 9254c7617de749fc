using GALBEVIA.FrontEnd;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// One match against one bull: filled in by Bull Select, handed to the Bull Ride screen and
    /// kept across its three rounds and their retries.
    /// </summary>
    public class MatchData
    {
        public SelectedEventData eventData;
        public string eventID;
        public string bullID;
        public int difficulty;
        public int prize;
        /// <summary>
        /// 1 to 3; the Jumbotron moves it on after a passed round.
        /// </summary>
        public int round;
        /// <summary>
        /// The best match score against this bull before this match (negative when never beaten).
        /// </summary>
        public int priorScore;
        public bool TutorialMatch;
        /// <summary>
        /// Failed rounds ridden again in this match; a retry spends no energy.
        /// </summary>
        public int retryCount;
        public int buckedOffCount;

        public RoundData round1Data;
        public RoundData round2Data;
        public RoundData round3Data;
    }
}
