/*
 * Touching the log plays the sound manager's log-touch sound.
 */
using UnityEngine;

public class Log : MonoBehaviour {
  public void Touch () {
    GameController.SharedController().soundManager.PlayLogTouchSound();
  }
}
