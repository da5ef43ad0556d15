using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {
  
  public Image[] starSprites;
  public Image lockSprite;
  public Text numberLabel;
  
	void Start () {}
  
  /// <summary>
  /// Shows the first stars of starSprites and hides the rest.
  /// </summary>
  public void Init (int levelNumber, bool isUnlocked, int stars) {
    numberLabel.text = levelNumber.ToString();
    lockSprite.gameObject.SetActive(!isUnlocked);
    for (int i = 0; i < starSprites.Length; i++) {
      starSprites[i].gameObject.SetActive(i < stars);
    }
  }
}
