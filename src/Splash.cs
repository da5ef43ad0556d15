/*
 * Waits one second, frees unused assets, then loads GamePlayScene.
 */
using UnityEngine;

public class Splash : MonoBehaviour {
	void Start(){
		Invoke ("LoadGame", 1.0f);
	}

	void LoadGame(){
		Resources.UnloadUnusedAssets();
		Application.LoadLevel ("GamePlayScene");
	}
}
