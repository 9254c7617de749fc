/*
 * Plain result record for one ride round, filled by MatchHandler and written field by field by
 * MatchQuickSave.
 */
namespace GALBEVIA.BullRide {
  public class RoundData {
    public enum RoundResult {
      PASS,
      FAIL,
    }

    public RoundResult result;
    public int riderPoints;
    public int bullPoints;
    public int dismountBonus;
    public float buckOffTime;
    public float staminaLeft;
    public float peakBullAnger;
  }
}
