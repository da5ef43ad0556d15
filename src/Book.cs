/*
 * Picking up the book deactivates its object, which stays in the scene.
 */
using UnityEngine;

public class Book : MonoBehaviour {
  public void Pick () {
    gameObject.SetActive(false);
  }
}
