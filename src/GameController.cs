using UnityEngine;

/// <summary>
/// The scene's one controller: starts the level and joins the player to the sound, UI, effects and
/// enemies.
/// </summary>
public class GameController : MonoBehaviour {
  static GameController sharedController;

  public SoundManager soundManager;
  public UIController uiController;
  public EffectsHandler effectsHandler;
  public EnemyGenerator enemyGenerator;
  public KTPlayer player;
  public bool isDay = true;

  public static GameController SharedController () {
    return sharedController;
  }

  void Awake () {
    sharedController = this;
  }

  void Start () {
    // The sound manager makes its sources in its own Start, so the level starts once every Start
    // has run.
    Invoke("StartLevel", 0f);
  }

  void StartLevel () {
    soundManager.PlayBackgroundSound(isDay);
    StartCoroutine(player.SetupStartingSound());
    // There is no camera intro, so its end is signalled at once.
    player.CameraRotationComplete();
  }

  public void ShowTaskText (string text) {
    uiController.ShowTaskText(text);
  }

  public void UpdateData (int value, Constants.EnemyType enemyType, Constants.ExtraType extraType) {
    Controller.UpdateExperience(value);
  }

  public void RefillEverything () {
    uiController.healthBar.Refill();
    uiController.staminaBar.Refill();
  }

  public void HealPlayer (float healVal) {
    uiController.healthBar.IncrementCurrentHealth(healVal);
  }

  public void DamagePlayer (float damage) {
    uiController.healthBar.DecrementSliderValue(damage);
  }

  public void CallEnemyGenerator () {
    enemyGenerator.GenerateEnemies();
  }
}
