using UnityEngine;

/// <summary>
/// Continuous gestures move between Began and RecognizedAndStillRecognizing and finish in
/// FailedOrEnded. Discrete gestures go to Recognized.
/// </summary>
public enum TKGestureRecognizerState
{
	Possible,	// the normal state. recognizeres will return this until something important happens.
	Began,		// the first place a gesture can end up. Discrete gestures will jump to Recognized, continuous gestures will remain in Began while recognizing.
	FailedOrEnded, // the gesture failed after being Possible or Began or it was a continuous gesture in the Recognized or RecognizedAndStillRecognizing state and it ended. After a frame or two it will be reset to the Possible state for another attempt.
	RecognizedAndStillRecognizing, // only for continuous gestures. They will toggle back and forth between this state and Began while the gesture is active.
	Recognized
}
