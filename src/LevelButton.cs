using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {
  
  public Image[] starSprites;
  public Image lockSprite;
  public Text numberLabel;
  
	void Start () {}
  
  /// <summary>
  /// Stars are accepted but not shown.
  /// </summary>
  public void Init (int levelNumber, bool isUnlocked, int stars) {
    numberLabel.text = levelNumber.ToString();
    lockSprite.gameObject.SetActive(!isUnlocked);
  }
}
