/*
 * Shows an effect object for effectTime seconds through a coroutine that activates it, waits and
 * deactivates it. Overlapping calls on one effect share the object, so the first wait to end hides
 * it.
 */
using System.Collections;
using UnityEngine;

public class EffectsHandler : MonoBehaviour {
  public GameObject floorEffect;
  public GameObject heartEffect;
  public GameObject thunderEffect;
  public float effectTime = 3f;

  public void ShowFloorEffect () {
    StartCoroutine(ShowEffect(floorEffect));
  }

  public void ShowHeartEffect () {
    StartCoroutine(ShowEffect(heartEffect));
  }

  public void ShowThunderEffect () {
    StartCoroutine(ShowEffect(thunderEffect));
  }

  IEnumerator ShowEffect (GameObject effect) {
    effect.SetActive(true);
    yield return new WaitForSeconds(effectTime);
    effect.SetActive(false);
  }
}
