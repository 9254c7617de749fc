using App;
using UnityEngine;

namespace GALBEVIA.BullRide
{
    /// <summary>
    /// Root script of the "Bull Ride" scene. It receives the MatchData from Bull Select (or from
    /// the Jumbotron for the next round or a retry), hands it to the MatchHandler, loads the
    /// event's crowd audio and opens the Environment and HUD scenes beside it.
    /// </summary>
    public class BullRide : SceneScript
    {
        public override void OnData(object data)
        {
            MatchData matchData = (MatchData)data;

            GameObject.Find("MatchHandler").GetComponent<MatchHandler>().SetMatchData(matchData);

            CrowdManager.LoadCrowdAudio(matchData.eventID);

            // Both requests wait in the SceneManager queue until this scene has finished loading.
            // The environment is a sub-screen (outside the stack); the HUD goes on top of the
            // stack so it keeps the focus.
            SceneManager.SubScreen("Environment");
            SceneManager.Overlay("HUD");
        }

        public override void OnHide()
        {
            // The crowd belongs to this screen; the next round loads it again in OnData.
            CrowdManager.StopAllCrowd(true);
        }
    }
}
