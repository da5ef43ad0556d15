// The example: does the engine's part for the game's scripts on the stand-in in stubs/. It builds
// the objects that the game's scenes hold (all art and sound blank placeholders), runs the frames,
// and passes on the player's input and the contacts that the engine's physics would report.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
  static void Main () {
    Game.Start();
    // The first status prints before any frame has run, so it reads t=0.00 loading: the splash
    // exists but has not loaded the gameplay scene yet.
    Console.WriteLine(Game.Status());
    string line;
    // The loop ends at the end of input or at a line that trims to quit; quit itself never reaches
    // Command.
    while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
      try {
        Console.WriteLine(Game.Command(line));
      } catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException) {
        Console.WriteLine("not now or not so: " + line + "\n" + Game.Usage);
      }
    }
  }
}

/// <summary>
/// Keeps the joystick between commands: walk and run set it, each frame of Wait applies it, and
/// stop clears it.
/// </summary>
public static class Game {
  public const string Usage = "commands: walk X Y | run X Y | stop | sprint on|off | attack | fireball | howl | invincible | heal | thunder | family"
    + " | drink on|off | touch NAME | leave NAME | enter NAME | sfx V | music V | wait S | reload | quit";
  /// <summary>
  /// Enemy copies go on this layer, and the player's and fireball's masks use the bit 1 &lt;&lt; 8
  /// = 256, so all three stay in step through this one constant.
  /// </summary>
  public const int EnemyLayer = 8;
  static Vector2 joystick;
  static Constants.PlayerState joystickState;

  /// <summary>Starts as the game does: the splash scene, which loads "GamePlayScene".</summary>
  public static void Start () {
    // Reset also drops the builders, so the gameplay builder is registered after it. Engine.Load
    // looks the name up in a dictionary and throws for a name that was never registered.
    Engine.Reset();
    Engine.Register("GamePlayScene", BuildGamePlayScene);
    joystick = Vector2.zero;
    joystickState = Constants.PlayerState.kPlayerIdle;
    // The splash gets Awake and Start only on the first Engine.Frame, so nothing loads until a
    // wait.
    new GameObject("Splash").AddComponent<Splash>();
  }

  /// <summary>Runs the frames; while the joystick is held, each frame moves the player with it.</summary>
  public static void Wait (float seconds) {
    // Frames are counted by rounding: wait 1 runs 1 / 0.02 = 50 frames, and a zero or negative
    // time runs none.
    for (int i = 0; i < Math.Round(seconds / Engine.FrameTime); i++) {
      // Looked up on each frame, since the gameplay scene can be loaded or reloaded in the middle
      // of a wait.
      GameController game = GameController.SharedController();
      if (game && joystickState != Constants.PlayerState.kPlayerIdle) {
        game.player.Move(joystick, joystickState);
      }
      Engine.Frame();
    }
  }

  /// <summary>
  /// Splits on spaces and dispatches on the first word. A missing second word throws
  /// IndexOutOfRangeException and a non-number throws FormatException; Main catches both. Unknown
  /// or empty input returns the usage and changes nothing.
  /// </summary>
  public static string Command (string line) {
    string[] words = line.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
    GameController game = GameController.SharedController();
    // The player is null while the scene is loading, so player commands then fail with a
    // NullReferenceException.
    KTPlayer player = game ? game.player : null;
    string said = "";
    switch (words.Length > 0 ? words[0] : "") {
      case "walk":
      case "run":
        // walk 0 1 only stores the direction and state; the player moves once per frame in Wait's
        // frames until stop.
        joystick = new Vector2(Number(words[1]), Number(words[2]));
        joystickState = words[0] == "walk" ? Constants.PlayerState.kPlayerWalking : Constants.PlayerState.kPlayerRunning;
        break;
      case "stop":
        joystick = Vector2.zero;
        joystickState = Constants.PlayerState.kPlayerIdle;
        // Sent at once because Wait skips the idle state, so no frame would tell the player to
        // stop.
        player.Move(joystick, joystickState);
        break;
      // Any second word other than on ends the sprint.
      case "sprint": if (IsOn(words)) player.StartDoubleRun(); else player.EndDoubleRun(); break;
      case "attack": player.Attack(); break;
      case "fireball": player.ThrowFireball(); break;
      case "howl": player.Howl(); break;
      case "invincible": player.ApplyInvincibility(); break;
      case "heal": player.ApplyHealing(); break;
      case "thunder": player.ApplyThunderbolt(); break;
      // The text that CallFamilyMembers returns is printed above the status.
      case "family": said = player.CallFamilyMembers() + "\n"; break;
      case "drink":
        if (IsOn(words)) {
          player.StartDrink();
          game.soundManager.PlayDrinkSound();
        } else {
          player.EndDrink();
          game.soundManager.StopDrinkSound();
        }
        break;
      case "touch": Contact(player, words[1], "OnCollisionEnter"); break;
      case "leave": Contact(player, words[1], "OnCollisionExit"); break;
      case "enter": Contact(player, words[1], "OnTriggerEnter"); break;
      case "sfx":
        // The SFX volume is stored first and then applied by the sound manager; music also passes
        // the same number straight to the background volume.
        Controller.SetSFXValue(Number(words[1]));
        game.soundManager.ApplyVolume();
        break;
      case "music":
        Controller.SetMusicValue(Number(words[1]));
        game.soundManager.AdjustBackgroundVolume(Number(words[1]));
        break;
      case "wait": Wait(Number(words[1])); break;
      // Load destroys the scene and builds it at once. The new scripts wake only on the next
      // frame, so the reply reads loading until a wait.
      case "reload": Application.LoadLevel("GamePlayScene"); break;
      default: return Usage;
    }
    return said + Status();
  }

  /// <summary>
  /// Invariant culture, so 0.5 parses the same in every locale.
  /// </summary>
  static float Number (string word) { return float.Parse(word, CultureInfo.InvariantCulture); }
  /// <summary>
  /// Only the exact word on counts; a missing word throws.
  /// </summary>
  static bool IsOn (string[] words) { return words[1] == "on"; }

  // Both sides get the message: a collision with the other's object, a trigger with its collider.
  static void Contact (KTPlayer player, string name, string message) {
    // Find returns only an active object with the exact name. Copies made by Instantiate carry
    // (Clone) in their names, so an enemy is touched as Enemy(Clone). No match gives null, and the
    // next lines throw.
    GameObject other = GameObject.Find(name);
    bool isTrigger = message == "OnTriggerEnter";
    // The player's side gets the message first; the object cast gives the conditional's two
    // branches one type.
    player.gameObject.SendMessage(message, isTrigger ? (object)other.GetComponent<Collider>() : new Collision(other));
    other.SendMessage(message, isTrigger ? (object)player.GetComponent<Collider>() : new Collision(player.gameObject));
  }

  public static string Status () {
    GameController game = GameController.SharedController();
    // This is also true for a controller destroyed by a reload, since a destroyed object converts
    // to false.
    if (!game) {
      return string.Format(CultureInfo.InvariantCulture, "t={0:F2} loading", Time.time);
    }
    Animation animation = game.player.model.GetComponent<Animation>();
    // The music is the first looping, playing source on the main camera's object that isn't the
    // drink clip, so drinking doesn't show as music.
    AudioSource music = Camera.main.gameObject.GetComponents<AudioSource>().FirstOrDefault(s => s.loop && s.isPlaying && s.clip != game.soundManager.drinkClip);
    // The animation shown is the first clip, in clip order, that IsPlaying reports, or - when none
    // plays. The enemy count covers Enemy scripts on active scene objects, which leaves out the
    // prefab.
    return string.Format(CultureInfo.InvariantCulture, "t={0:F2} {1} {2} pos={3} health={4:F2} stamina={5:F2} currency={6} experience={7} music={8} enemies={9} task=\"{10}\"",
      Time.time, game.player.State, animation.Cast<AnimationState>().Select(s => s.name).FirstOrDefault(animation.IsPlaying) ?? "-",
      game.player.transform.position, Value(game.uiController.healthBar), Value(game.uiController.staminaBar), Controller.GetCurrency(),
      Controller.GetExperience(), music ? music.clip.name : "none", UnityEngine.Object.FindObjectsOfType<Enemy>().Length, game.uiController.taskText.text);
  }

  /// <summary>
  /// Reads the Slider that Bar adds to the same object as the KTSlider.
  /// </summary>
  public static float Value (KTSlider bar) { return bar.GetComponent<Slider>().value; }

  /// <summary>
  /// The parent is set before localPosition, so the position is relative to the parent, or in world
  /// space when there is no parent.
  /// </summary>
  static GameObject Make (string name, Vector3 position, string tag = "Untagged", Transform parent = null) {
    GameObject gameObject = new GameObject(name) { tag = tag };
    gameObject.transform.parent = parent;
    gameObject.transform.localPosition = position;
    return gameObject;
  }

  static GameObject Solid (GameObject gameObject, Vector3 size, bool isTrigger = false) {
    BoxCollider box = gameObject.AddComponent<BoxCollider>();
    box.size = size;
    box.isTrigger = isTrigger;
    return gameObject;
  }

  /// <summary>
  /// Starts inactive, so Find, FindObjectsOfType and the frames pass it over until it is activated.
  /// </summary>
  static GameObject Hidden (string name) {
    GameObject gameObject = Make(name, Vector3.zero);
    gameObject.SetActive(false);
    return gameObject;
  }

  /// <summary>
  /// One second of one channel: 44100 samples at 44100 Hz.
  /// </summary>
  static AudioClip Clip (string name) { return AudioClip.Create(name, 44100, 1, 44100, false); }

  static KTSlider Bar (string name) {
    GameObject bar = Make(name, Vector3.zero);
    bar.AddComponent<Slider>();
    return bar.AddComponent<KTSlider>();
  }

  static void MakeTask (string name, int taskNumber, int miniTaskNumber, Vector3 position) {
    Task task = Solid(Make(name, position), Vector3.one, true).AddComponent<Task>();
    task.taskNumber = taskNumber;
    task.miniTaskNumber = miniTaskNumber;
    task.maxMiniTasks = 2;
    task.taskText = name + " done";
    task.taskClip = Clip(name);
    // The effect is a child of the task, so it follows the task's position and active state.
    task.particleEffect = Make(name + "Effect", Vector3.zero, "Untagged", task.transform);
    task.gameObject.AddComponent<bl_MiniMapItem>();
  }

  /// <summary>The objects that the gameplay scene holds; the player stands at the origin facing +z.</summary>
  public static void BuildGamePlayScene () {
    // Tagged MainCamera so that Camera.main finds it; Status looks for the music sources on this
    // object.
    Make("Main Camera", new Vector3(0, 3, -6), "MainCamera").AddComponent<Camera>();
    Solid(Make("Ground", new Vector3(0, -0.5f, 0), "Terrain"), new Vector3(200, 1, 200));

    // The ground box is centred at y -0.5 with height 1, so its top is at y 0. The player's box is
    // 1 high and centred at 0.5, so it rests on that top.
    GameObject playerObject = Solid(Make("Player", new Vector3(0, 0.5f, 0), "Player"), new Vector3(1, 1, 2));
    playerObject.AddComponent<Rigidbody>();
    KTPlayer player = playerObject.AddComponent<KTPlayer>();
    player.model = Make("Model", new Vector3(0, 0.04f, 0), "Untagged", playerObject.transform);
    Animation animation = player.model.AddComponent<Animation>();
    // Clips are added in the order of the AnimConst values, 0 to 10, each named after its field,
    // so a clip's position equals its index. The cast needs every field to be an int.
    foreach (FieldInfo field in typeof(Constants.AnimConst).GetFields().OrderBy(f => (int)f.GetValue(null))) {
      animation.AddClip(new AnimationClip { name = field.Name }, field.Name);
    }
    player.startingClip = new[] { Clip("startingClip") };
    player.attackingClip = new[] { Clip("attackingClip") };
    player.runningClip = Clip("runningClip");
    player.deathClip = Clip("deathClip");
    player.flyingClip = Clip("flyingClip");
    player.swimmingClip = Clip("swimmingClip");
    // Four family members sit at x = i*2 - 5, that is -3, -1, 1 and 3, three units behind the
    // player.
    player.familyMembers = Enumerable.Range(1, 4).Select(i => Make("Family" + i, new Vector3(i * 2 - 5, 0.5f, -3)).AddComponent<FamilyMember>()).ToArray();
    // The prefab sits outside the scene, so it gets no frames; thrown fireballs are copies of it.
    Fireball fireball = Engine.Prefab("Fireball").AddComponent<Fireball>();
    fireball.enemyLayer.value = 1 << EnemyLayer;
    player.fireballPrefab = fireball;
    player.throwHandTransform = Make("ThrowHand", new Vector3(0, 0.5f, 1), "Untagged", playerObject.transform).transform;
    // Limits of ±50 on x and z fit inside the 200 by 200 ground.
    player.xUpLimit = player.zUpLimit = 50;
    player.xDownLimit = player.zDownLimit = -50;
    player.sphereRadius = 4;
    player.attackRadius = 5;
    player.canSwim = true;
    player.enemyLayer.value = 1 << EnemyLayer;

    GameObject controllerObject = Make("GameController", Vector3.zero);
    GameController game = controllerObject.AddComponent<GameController>();
    game.player = player;
    game.soundManager = controllerObject.AddComponent<SoundManager>();
    // Every public AudioClip field of SoundManager gets a blank clip named after the field.
    foreach (FieldInfo field in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioClip))) {
      field.SetValue(game.soundManager, Clip(field.Name));
    }
    UIController ui = game.uiController = controllerObject.AddComponent<UIController>();
    ui.healthBar = Bar("HealthBar");
    ui.staminaBar = Bar("StaminaBar");
    ui.drinkButton = Hidden("DrinkButton");
    ui.taskText = Make("TaskText", Vector3.zero).AddComponent<Text>();
    EffectsHandler effects = game.effectsHandler = controllerObject.AddComponent<EffectsHandler>();
    effects.floorEffect = Hidden("FloorEffect");
    effects.heartEffect = Hidden("HeartEffect");
    effects.thunderEffect = Hidden("ThunderEffect");

    EnemyGenerator generator = game.enemyGenerator = Make("EnemyGenerator", Vector3.zero).AddComponent<EnemyGenerator>();
    // Kept outside the scene. Its box and layer carry over to each copy, so masked overlap checks
    // on layer 8 can find the copies.
    GameObject enemy = Solid(Engine.Prefab("Enemy"), Vector3.one);
    enemy.layer = EnemyLayer;
    generator.enemyPrefab = enemy.AddComponent<Enemy>();
    // One land point, 6 units in front of the player, and one water point at (20, 20) over the
    // water box.
    generator.landPoints = new[] { Make("LandPoint", new Vector3(0, 0.5f, 6)).transform };
    generator.waterPoints = new[] { Make("WaterPoint", new Vector3(20, 0.5f, 20)).transform };

    // maxMiniTasks is 2 for every task. MiniTask1 and MiniTask2 share task number 2 with mini
    // numbers 1 and 2; MainTask takes -1.
    MakeTask("MainTask", 1, -1, new Vector3(-10, 0.5f, 0));
    MakeTask("MiniTask1", 2, 1, new Vector3(10, 0.5f, 0));
    MakeTask("MiniTask2", 2, 2, new Vector3(10, 0.5f, 5));
    // The water box's top is at y 0.1, just above the ground.
    Solid(Make("Water", new Vector3(20, -0.4f, 20), "Water"), new Vector3(10, 1, 10));
    Solid(Make("Cave", new Vector3(-20, 1, 20), "CaveArea"), new Vector3(6, 4, 6), true).AddComponent<CaveArea>();
    Solid(Make("Mushroom", new Vector3(5, 0.25f, -5), "Mushroom"), Vector3.one * 0.5f);
    Solid(Make("Log", new Vector3(-5, 0.25f, -5), "Log"), new Vector3(2, 0.5f, 0.5f)).AddComponent<Log>();
    Solid(Make("WiseCat", new Vector3(-5, 0.5f, 10), "WiseCat"), Vector3.one, true).AddComponent<WiseObject>().tip = "Drink by the water to rest.";
    Solid(Make("Book", new Vector3(5, 0.25f, 10), "Book"), Vector3.one * 0.5f, true).AddComponent<Book>();
    // Three hidden combinations, as many as Controller's combination counter cycles through.
    Make("LiveSceneHandler", Vector3.zero).AddComponent<LiveSceneHandler>().liveCombinations =
      Enumerable.Range(1, 3).Select(i => Hidden("Combination" + i)).ToArray();
  }
}
