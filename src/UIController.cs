/*
 * Initialises both bars with 1 at Start and subscribes to the health bar. Its SliderEmpty event
 * kills the player and plays the game-over sound; its SliderLessThan20 event plays the low-energy
 * sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {
  public KTSlider healthBar;
  public KTSlider staminaBar;
  public GameObject drinkButton;
  public Text taskText;
  public float staminaDepletionRate = 0.2f;

  void Start () {
    healthBar.Init(1);
    staminaBar.Init(1);
    healthBar.SliderEmpty += HandleHealthEmpty;
    healthBar.SliderLessThan20 += HandleHealthLow;
  }

  void HandleHealthEmpty () {
    GameController.SharedController().player.Die();
    GameController.SharedController().soundManager.PlayGameOverSound();
  }

  void HandleHealthLow () {
    GameController.SharedController().soundManager.PlayLowEnergySound();
  }

  public void ShowDrinkButton (bool show) {
    drinkButton.SetActive(show);
  }

  /// <summary>
  /// Lowers the stamina by the rate for this frame; false once the stamina is empty.
  /// </summary>
  public bool DepleteStaminaBar () {
    // The check comes before the decrement, so the call that empties the bar still returns true.
    if (staminaBar.GetComponent<Slider>().value <= 0) {
      return false;
    }
    // At 0.2 per second and 0.02-second frames, each call asks for a decrement of 0.004.
    staminaBar.DecrementSliderValue(staminaDepletionRate * Time.deltaTime);
    return true;
  }

  public void ShowTaskText (string text) {
    taskText.text = text;
  }
}
