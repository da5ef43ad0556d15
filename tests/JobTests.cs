/*
 * End-to-end tests that run the real scene through the Game host: Game.Start loads it, Game.Wait
 * moves time forward, and Game.Command sends one text command and returns the same status line
 * that Game.Status gives. Each test sends commands with waits between them, then checks the player
 * and enemy state, the enemy's health, the values of the UI bars, which audio sources play and
 * which scene objects exist. Saved progress sits in PlayerPrefs, so each test begins by clearing
 * it. Time only advances inside Game.Wait, so each check depends on the waits that come before it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each job through the example's own scene: the player starts at the origin facing +z, one enemy
/// stands at z = 6 (its near face at 5.5), attackRadius is 5 and sphereRadius 4.
/// </summary>
public class JobTests {
  /// <summary>
  /// Clearing PlayerPrefs drops tasks, currency and the combination index that an earlier test
  /// saved. Fog is turned off because the cave test checks it switching on and off. The 1.1 s wait
  /// gets past the splash, which the first test shows has no GameController at 0.9 s but a loaded
  /// level at 1.1 s.
  /// </summary>
  public JobTests () {
    PlayerPrefs.DeleteAll();
    RenderSettings.fog = false;
    Game.Start();
    Game.Wait(1.1f);
  }

  static GameController GameNow { get { return GameController.SharedController(); } }
  static KTPlayer Player { get { return GameNow.player; } }
  /// <summary>
  /// Single throws unless exactly one Enemy is found, so this only works while the scene has its
  /// one enemy.
  /// </summary>
  static Enemy TheEnemy { get { return Object.FindObjectsOfType<Enemy>().Single(); } }
  static float Health { get { return Game.Value(GameNow.uiController.healthBar); } }
  /// <summary>
  /// First throws when no source has that clip; the `s.clip &amp;&amp;` test uses
  /// UnityEngine.Object's bool conversion to skip sources that have no clip.
  /// </summary>
  static AudioSource Source (string clip) { return Object.FindObjectsOfType<AudioSource>().First(s => s.clip && s.clip.name == clip); }

  static void Do (params string[] commands) {
    foreach (string command in commands) {
      Game.Command(command);
    }
  }

  [Fact]
  public void SplashLoadsTheLevelWithDayMusicAndItsEnemies () {
    // Start is called again after the constructor's start and wait, so this test times the splash
    // itself: the level is still absent at 0.9 s and present by 1.1 s.
    Game.Start();
    Game.Wait(0.9f);
    Assert.Null(GameObject.Find("GameController"));
    Game.Wait(0.2f);
    Assert.Contains("music=dayBackgroundClip enemies=1", Game.Status());
    Assert.Equal(6f, TheEnemy.transform.position.z);
  }

  [Fact]
  public void JoystickWalksRunsTurnsAndStops () {
    Do("walk 0 1", "wait 1");
    Assert.Equal(Constants.PlayerState.kPlayerWalking, Player.State);
    // One second of walking with input 1 moves the player about half a unit along +z, inside 0.45
    // to 0.6.
    Assert.InRange(Player.transform.position.z, 0.45f, 0.6f);
    Do("run 50 1", "wait 1");
    Assert.Equal(Constants.PlayerState.kPlayerRunning, Player.State);
    // The heading only reaches 25 to 40 degrees after a second of running with input (50, 1), so
    // the turn toward the input is gradual.
    Assert.InRange(Player.transform.eulerAngles.y, 25f, 40f);
    Do("stop", "wait 0.5");
    // The position is taken after the first 0.5 s, then compared after a second 0.5 s, to show the
    // player is at rest and not still gliding.
    Vector3 stopped = Player.transform.position;
    Do("wait 0.5");
    Assert.Contains("kPlayerIdle ANIM_IDLE", Game.Status());
    Assert.True(Vector3.Distance(stopped, Player.transform.position) < 0.01f);
    Do("run 0 -200", "wait 1");
    // Even with an input of -200, one second of running ends at z = -50 to three decimals.
    Assert.Equal(-50f, Player.transform.position.z, 3);
  }

  [Fact]
  public void SprintDrainsStaminaAndDoublesSpeedWhileItLasts () {
    Rigidbody body = Player.GetComponent<Rigidbody>();
    // The speed of normal running is measured first, so the sprint checks compare against it and
    // do not depend on a fixed number.
    Do("run 0 -2", "wait 0.5");
    float normal = body.velocity.magnitude;
    Do("sprint on", "wait 1");
    Assert.Equal(2 * normal, body.velocity.magnitude, 3);
    // After 1 s of sprinting the stamina bar reads 0.8, which is 0.2 per second; at that rate it
    // empties after 5 s, before the further 4.5 s (5.5 s in all) run out, and the speed then drops
    // back to normal.
    Assert.Equal(0.8f, Game.Value(GameNow.uiController.staminaBar), 2);
    Do("wait 4.5");
    Assert.Equal(0f, Game.Value(GameNow.uiController.staminaBar));
    Assert.Equal(normal, body.velocity.magnitude, 3);
  }

  [Fact]
  public void AttackAlternatesAndHurtsEnemiesInRangeUntilDead () {
    // A local reference is kept so the enemy can still be read after it dies.
    Enemy enemy = TheEnemy;
    // The first attack is the magic one. At the origin the enemy's near face is 5.5 away, past
    // attackRadius 5, so its health stays at 100.
    Assert.Contains("ANIM_MAGIC", Game.Command("attack"));
    Assert.Equal(100, enemy.health);
    Do("wait 1", "walk 0 2", "wait 1", "stop");
    // After walking closer, the next attack is the other kind and it lands: 100 − 50 = 50, and a
    // third hit kills the enemy and removes it from the enemies count.
    Assert.Contains("ANIM_ATTACK", Game.Command("attack"));
    Assert.Equal(50, enemy.health);
    Do("wait 1", "attack");
    Assert.Equal(Constants.EnemyState.kEnemyDead, enemy.State);
    Assert.Contains("enemies=0", Game.Status());
  }

  [Fact]
  public void FireballIsThrownOnlyWhenAcceptedAndHitsTheEnemyAhead () {
    // A fireball asked for straight after an attack does no harm; only the one asked for a second
    // later takes 50, and the projectile is gone after it hits.
    Do("attack", "fireball", "wait 1");
    Assert.Equal(100, TheEnemy.health);
    Do("fireball", "wait 1");
    Assert.Equal(50, TheEnemy.health);
    Assert.Null(GameObject.Find("Fireball(Clone)"));
  }

  [Fact]
  public void InvincibilityHealingAndThunderbolt () {
    Do("invincible");
    Assert.True(Player.IsInvincible);
    Assert.NotNull(GameObject.Find("FloorEffect"));
    Assert.True(Source("invincibilityClip").isPlaying);
    // The invincibility check at 5.9 s and the one at 6.1 s show that it ends between those times.
    Do("wait 5.9");
    Assert.True(Player.IsInvincible);
    Do("wait 0.2");
    Assert.False(Player.IsInvincible);

    // Damage of 0.5 leaves a health of 0.5, and healing raises it to 0.85.
    GameNow.DamagePlayer(0.5f);
    Do("heal");
    Assert.Equal(0.85f, Health, 3);
    Assert.NotNull(GameObject.Find("HeartEffect"));

    Do("thunder");
    // Thunder takes 50 from the enemy while the player still stands at the origin.
    Assert.Equal(50, TheEnemy.health);
    Assert.NotNull(GameObject.Find("ThunderEffect"));
  }

  [Fact]
  public void FamilyHelpsAgainstANearEnemyOnly () {
    // Before the player moves, no enemy is near enough.
    Assert.Contains("kHelpNoEnemy", Game.Command("family"));
    Do("walk 0 4", "wait 1", "stop");
    FamilyMember[] family = Player.familyMembers;
    // One member is made inactive and the other slot is set to null, so that no member can help;
    // the original array is put back afterwards.
    family[0].gameObject.SetActive(false);
    Player.familyMembers = new[] { family[0], null };
    Assert.Contains("kHelpNoFamily", Game.Command("family"));
    family[0].gameObject.SetActive(true);
    Player.familyMembers = family;
    Assert.Contains("kHelpOn", Game.Command("family"));
    Assert.All(Player.familyMembers, m => Assert.True(m.IsHelping));
    Do("wait 1.1");
    // After 1.1 s of help the enemy has lost 40, from 100 to 60.
    Assert.Equal(60, TheEnemy.health);
  }

  [Fact]
  public void WaterShowsDrinkingAndSwimming () {
    Do("touch Water");
    Assert.NotNull(GameObject.Find("DrinkButton"));
    // Touching the water moves the enemy to x = 20, and leaving it puts the enemy back at z = 6.
    Assert.Equal(20f, TheEnemy.transform.position.x);
    Do("walk 0 1", "wait 0.1");
    Assert.Contains("kPlayerWalking ANIM_SWIM", Game.Status());
    Do("stop");
    Assert.Contains("ANIM_DRINK_IDLE", Game.Command("drink on"));
    Assert.True(Source("drinkClip").isPlaying);
    Assert.Contains("kPlayerIdle ANIM_IDLE", Game.Command("drink off"));
    Assert.False(Source("drinkClip").isPlaying);
    Do("leave Water");
    Assert.Null(GameObject.Find("DrinkButton"));
    Assert.Equal(6f, TheEnemy.transform.position.z);
  }

  [Fact]
  public void HowlFreezesMovementUntilHalfwayThroughItsClip () {
    Do("howl", "walk 0 2", "wait 0.4");
    // At 0.4 s into the howl the player is still at the origin, even though it was told to walk.
    Assert.Contains("ANIM_HOWL pos=(0.0, 0.5, 0.0)", Game.Status());
    Do("wait 0.3");
    Assert.Equal(Constants.PlayerState.kPlayerWalking, Player.State);
    // By 0.7 s the howl has let go, and the player walks and has left the origin.
    Assert.True(Player.transform.position.z > 0.05f);
  }

  [Fact]
  public void NearEnemyAttacksUntilThePlayerDies () {
    Do("walk 0 4", "wait 1", "stop");
    Assert.Equal(Constants.EnemyState.kEnemyAttacking, TheEnemy.State);
    Do("wait 1.5");
    Assert.Equal(Constants.PlayerState.kPlayerTakingDamage, Player.State);
    // One hit takes 0.15. After 7.5 more seconds the health is 0.85 − 0.75 = 0.1, five more steps
    // of 0.15, which is low enough to start the low-energy sound.
    Assert.Equal(0.85f, Health, 3);
    Do("wait 7.5");
    Assert.Equal(0.1f, Health, 3);
    Assert.True(Source("lowEnergyClip").isPlaying);
    Do("family", "wait 1.6");
    Assert.Equal(Constants.PlayerState.kPlayerDead, Player.State);
    Assert.True(Source("gameOverClip").isPlaying);
    // The family is still helping at the moment the player dies, and stops 0.8 s later.
    Assert.True(Player.familyMembers[0].IsHelping);
    Do("wait 0.8");
    Assert.All(Player.familyMembers, m => Assert.False(m.IsHelping));
  }

  [Fact]
  public void CaveMushroomLogWiseCatAndBook () {
    // Entering the cave switches the music and turns on fog, and entering it a second time
    // switches both back.
    Assert.Contains("music=caveClip", Game.Command("enter Cave"));
    Assert.True(RenderSettings.fog);
    Assert.Contains("music=dayBackgroundClip", Game.Command("enter Cave"));
    Assert.False(RenderSettings.fog);

    GameNow.DamagePlayer(0.5f);
    Do("touch Mushroom");
    // Touching the mushroom refills the health from 0.5 to 1 and removes the mushroom.
    Assert.Equal(1f, Health);
    Assert.Null(GameObject.Find("Mushroom"));
    Do("touch Log");
    Assert.True(Source("logTouchClip").isPlaying);
    Assert.Contains("task=\"Drink by the water to rest.\"", Game.Command("enter WiseCat"));
    Assert.True(Source("wiseClip").isPlaying);
    Do("enter Book");
    Assert.Null(GameObject.Find("Book"));
  }

  [Fact]
  public void TasksCompleteRewardAndStayDoneAfterReload () {
    // The main task pays 1000 currency and 1000 experience. Its object stays in the scene but
    // loses its minimap item and its effect.
    string status = Game.Command("enter MainTask");
    Assert.Contains("currency=1000 experience=1000", status);
    Assert.Contains("task=\"MainTask done\"", status);
    Assert.True(Source("MainTask").isPlaying);
    GameObject mainTask = GameObject.Find("MainTask");
    Assert.Null(mainTask.GetComponent<bl_MiniMapItem>());
    Assert.Null(GameObject.Find("MainTaskEffect"));

    Do("enter MiniTask1");
    // The first mini task alone does not complete task 2; the second one completes it and brings
    // the currency to 2000.
    Assert.False(Controller.IsTaskCompleted(2));
    Assert.Contains("currency=2000", Game.Command("enter MiniTask2"));
    Assert.True(Controller.IsTaskCompleted(2));

    // After a reload the saved progress remains: entering MainTask again pays nothing more, its
    // Task is disabled, and MiniTask1 no longer appears in the scene.
    Do("reload", "wait 0.1", "enter MainTask");
    Assert.Equal(2000, Controller.GetCurrency());
    Assert.False(GameObject.Find("MainTask").GetComponent<Task>().enabled);
    Assert.Null(GameObject.Find("MainTask").GetComponent<bl_MiniMapItem>());
    Assert.Null(GameObject.Find("MiniTask1"));
  }

  [Fact]
  public void EachLoadShowsTheNextLiveCombination () {
    string[] shown = new string[4];
    for (int i = 0; i < shown.Length; i++) {
      shown[i] = new[] { "Combination1", "Combination2", "Combination3" }.Single(n => GameObject.Find(n) != null);
      Do("reload", "wait 0.1");
    }
    // Each load shows the next combination and wraps after the third, so the fourth load shows the
    // first one again.
    Assert.Equal(new[] { "Combination1", "Combination2", "Combination3", "Combination1" }, shown);
  }

  [Fact]
  public void SettingsSilenceEffectsAndSetTheMusicVolume () {
    Do("walk 0 1", "wait 0.5", "sfx 0");
    // Every camera source except the day music counts as an effect; the sfx setting should set
    // them all to volume 0.
    AudioSource[] effects = Camera.main.gameObject.GetComponents<AudioSource>().Where(s => s.clip.name != "dayBackgroundClip").ToArray();
    Assert.All(effects, s => Assert.Equal(0f, s.volume));
    Assert.All(Player.gameObject.GetComponents<AudioSource>(), s => Assert.Equal(0f, s.volume));
    // The running sound still plays at volume 0, so silencing lowers the volume and does not stop
    // the source.
    Assert.True(Source("runningClip").isPlaying);
    Do("music 0.5");
    Assert.Equal(0.5f, Source("dayBackgroundClip").volume);
  }

  [Fact]
  public void LevelButtonShowsItsNumberLockAndStars () {
    LevelButton button = new GameObject("LevelButton").AddComponent<LevelButton>();
    button.numberLabel = new GameObject("Number").AddComponent<Text>();
    button.lockSprite = new GameObject("Lock").AddComponent<Image>();
    button.starSprites = Enumerable.Range(1, 3).Select(i => new GameObject("Star" + i).AddComponent<Image>()).ToArray();
    // With the arguments 5, false and 2, the label reads "5", the lock is shown, and two of the
    // three stars are active.
    button.Init(5, false, 2);
    Assert.Equal("5", button.numberLabel.text);
    Assert.True(button.lockSprite.gameObject.activeSelf);
    Assert.Equal(new[] { true, true, false }, button.starSprites.Select(s => s.gameObject.activeSelf));
  }
}
