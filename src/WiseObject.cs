/*
 * Presents the tip: plays the wise sound and shows the tip as task text.
 */
using UnityEngine;

public class WiseObject : MonoBehaviour {
  public string tip;

  public void PresentTip () {
    GameController.SharedController().soundManager.PlayWiseSound();
    GameController.SharedController().ShowTaskText(tip);
  }
}
