/*
 * Activates the stored combination's object, then has Controller update that index.
 */
using UnityEngine;

public class LiveSceneHandler : MonoBehaviour {
  
  public GameObject[] liveCombinations;
  
	void Start () {
    int combinationVal = Controller.GetCombinationValue();
    liveCombinations[combinationVal].SetActive(true);
    Controller.UpdateCombinationValue();
  }
  
}
