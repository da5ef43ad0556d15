/*
 * Switches the global render fog on or off for the cave.
 */
using UnityEngine;

public class CaveArea : MonoBehaviour {
  public void EnableFogEffect (bool enable) {
    RenderSettings.fog = enable;
  }
}
