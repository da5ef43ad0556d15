/*
 * Drives the player-controlled animal. Each frame Update turns it from the joystick x value, faces
 * a claimed enemy, tilts it to the terrain, clamps it to the x/z limits and provokes nearby
 * enemies, while FixedUpdate sets rigidbody velocity from the joystick y value or pushes it during
 * jumps. One state field, changed mostly through SetStateAndAnim, decides which actions and
 * animations may start, and attacks, hits and death schedule their own return with coroutines or
 * Invoke. Collisions and triggers handle water, caves, pickups and tips, and Move does nothing
 * until CameraRotationComplete has been called.
 */
using UnityEngine;
using System.Collections.Generic;

public class KTPlayer : MonoBehaviour {
  
  private Transform myTransform;
  private Rigidbody myRigidBody;
  private Constants.PlayerState state;
  /// <summary>
  /// Animation state names in the order the model's Animation component enumerates them;
  /// Constants.AnimConst values are used as indices into this list.
  /// </summary>
  private List<string> animations;
  /// <summary>
  /// Joystick input after scaling in Move: x sets the turn rate in Update, y sets forward speed in
  /// DoPhysics and the Speed property.
  /// </summary>
  private Vector2 movingVec;
  /// <summary>
  /// Move ignores all input until CameraRotationComplete sets this.
  /// </summary>
  private bool isCameraRotationComplete;
  private AudioSource attackSource;
  private AudioSource runningSource;
  private AudioSource startingSource;
  private bool isOnWater;
  private bool isInCave;
  private bool isInvincible;
  private bool canAlterYPos = true;
  /// <summary>
  /// Declared with new because it hides the inherited Component.collider member; cached in Start
  /// for the slope raycast.
  /// </summary>
  private new Collider collider;
  /// <summary>
  /// While set, Move doubles forward speed for as long as the UI stamina bar can still be depleted.
  /// </summary>
  private bool isDoubleRun;
  private bool isDrinking;
  /// <summary>
  /// Local model height that Update eases toward; set by SetGroundedPos, SetFlyingPos and
  /// SetAttackingPos.
  /// </summary>
  private float targetModelYPos;
  /// <summary>
  /// Uniform scale derived from the level in Start; Move also multiplies movement speed by it, so
  /// larger animals move faster.
  /// </summary>
  private float myScale;
  /// <summary>
  /// While true, DoPhysics applies no walking or running velocity and Move returns before choosing
  /// a state.
  /// </summary>
  private bool isHowling;
  /// <summary>
  /// Attack strength from Controller, capped at 200; used for melee hits, fireballs and as the base
  /// of thunderbolt damage.
  /// </summary>
  private int damageValue;
  /// <summary>
  /// The single enemy Look turns toward; only MakeLookAt can claim it and only the same enemy can
  /// release it through StopLookAt.
  /// </summary>
  private Enemy rotationTargetEnemy;
  
  #region public variables
  [Header("Limits")]
  public float xUpLimit;
  public float xDownLimit;
  public float zUpLimit;
  public float zDownLimit;
  
  [Header("Collision")]
  public float sphereRadius;
  public float attackRadius = 5f;
  
  [Header("Flyiny and swimming")]
  public float flyingModelYPos;
  public float swimmingYPos;
  public bool canFly;
  public bool canChangeModelPosForSwim;
  public bool canSwim;
  public GameObject model;
  public float runAnimSpeed = 1f;
  public float walkAnimSpeed = 1.5f;
  public float attackAnimSpeed = 1f;
  /// <summary>
  /// Replaced in Start by the model's actual local height, so later grounded positions use that
  /// value.
  /// </summary>
  public float groundedModelYPos = 0.04f;
  public float attackModelYPos = 0.5f;
  
  [Header("LayerMasks")]
  public LayerMask terrainLayer;
  public LayerMask enemyLayer;
  
  [Header("Attack Sounds")]
  public AudioClip[] startingClip;
  public AudioClip[] attackingClip;
  public AudioClip runningClip;
  public AudioClip deathClip;
  
  [Header("Special Sounds")]
  public AudioClip flyingClip;
  public AudioClip swimmingClip;
  
  [Header("Family")]
  public FamilyMember[] familyMembers;
  
  [Header("Magician")]
  public Fireball fireballPrefab;
  public Transform throwHandTransform;
  
  #endregion
  
  #region MonoBehaviour methods
  
  private void Start() {
    myTransform = transform;
    myRigidBody = GetComponent<Rigidbody>();
    
    state = Constants.PlayerState.kPlayerIdle;

    animations = new List<string>();
    // Must run before the speed lines below, which index into the list it fills.
    GetAllAnimations();

    model.GetComponent<Animation>()[animations[Constants.AnimConst.ANIM_RUN]].speed = runAnimSpeed;
    model.GetComponent<Animation>()[animations[Constants.AnimConst.ANIM_WALK]].speed = walkAnimSpeed;
    model.GetComponent<Animation>()[animations[Constants.AnimConst.ANIM_ATTACK]].speed = attackAnimSpeed;
    model.GetComponent<Animation>()[animations[Constants.AnimConst.ANIM_MAGIC]].speed = attackAnimSpeed;
    
    movingVec = Vector2.zero;
    isCameraRotationComplete = false;
    SetupAudioSources();
    rotationTargetEnemy = null;
    // High drag keeps the body from sliding while idle; Walk and Run drop it to zero.
    IncreaseDrag();
    SetGroundedPos();
    
  // Scale it based on current level
    int lvlForScale = Controller.GetLevel();
    // Level 1 gives 0.8 and each level adds 0.025, so level 9 gives 1.0 and level 17 or higher is
    // held at 1.2.
    myScale = 0.8f + (lvlForScale - 1) * 0.025f;
    if (myScale > 1.2f) {
      myScale = 1.2f;
    }
    myTransform.localScale = Vector3.one * myScale;
    
    // Calculate the damage value here
    damageValue = Controller.GetAttack();
    if (damageValue > 200) {
      damageValue = 200;
    }

    collider = GetComponent<Collider>();
    groundedModelYPos = model.transform.localPosition.y;
    
    // The volume subscription is made a quarter second later through Invoke; OnDestroy removes it
    // again.
    Invoke("RegisterForVolumeEvents", 0.25f);
  }
  
  void OnDestroy () {
    UnRegisterForVolumeEvents();
  }
  
  void RegisterForVolumeEvents () {
    GameController.SharedController().soundManager.AdjustVolume += HandleAdjustVolume;
  }
  
  void UnRegisterForVolumeEvents () {
    GameController.SharedController().soundManager.AdjustVolume -= HandleAdjustVolume;
  }
  
  private void StandUp () {
    float delayTime = PlayAnimation(Constants.AnimConst.ANIM_STAND_UP);
    // Idle is started at 80% of the stand-up clip length so the crossfade begins before that clip
    // ends.
    Invoke("ChangeToIdleAnim", delayTime * 0.8f);
  }
  
  private void ChangeToIdleAnim () {
    PlayAnimation(Constants.AnimConst.ANIM_IDLE);
  }
  
  /// <summary>
  /// Attack and starting sounds take the new volume directly, while the looping run sound is either
  /// muted or kept at the fixed low level 0.04 used in SetupAudioSources.
  /// </summary>
  private void HandleAdjustVolume (float volume) {
    if (attackSource) {
      attackSource.volume = volume;
    }
    
    if (startingSource) {
      startingSource.volume = volume;
    }
    
    if (runningSource) {
      if (volume == 0) {
        runningSource.volume = 0;
      } else {
        runningSource.volume = 0.04f;
      }
    }
  }

  private void Update() {
    if(state == Constants.PlayerState.kPlayerRunning || state == Constants.PlayerState.kPlayerWalking) {
      // Only while moving; movingVec.x already carries the speed and scale factors from Move, and
      // the doubled value is the turn rate in degrees per second.
      myTransform.Rotate(0, movingVec.x * Time.deltaTime * 2f, 0);
    }
    
    Look();
    RotateOnSlope();
    CheckLimits();
    CheckForEnemies();

    if (canFly || canChangeModelPosForSwim) {
      // Eases the model toward targetModelYPos on the vertical axis at ten times the frame time,
      // only for animals that fly or shift height when swimming.
      model.transform.localPosition = Vector3.Lerp(model.transform.localPosition, new Vector3(model.transform.localPosition.x, targetModelYPos, model.transform.localPosition.z), Time.deltaTime * 10f);
    }
  }
  
  private void FixedUpdate () {
    DoPhysics();
  }
  
  private void OnCollisionEnter(Collision other) {
    if(other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water")) {
      // Touching terrain or water ends a downward jump.
      if (state == Constants.PlayerState.kPlayerJumpingDown) {
        state = Constants.PlayerState.kPlayerIdle;
      }
      
      if(other.gameObject.CompareTag("Water")) {
        isOnWater = true;
        SetGroundedPos();
        // Entering water switches enemy placement to water and shows the drink button; the swim
        // animation starts only if the animal is already moving.
        GameController.SharedController().enemyGenerator.SetEnemyPlacementForWater();
        GameController.SharedController().uiController.ShowDrinkButton(true);
        if (state == Constants.PlayerState.kPlayerWalking || state == Constants.PlayerState.kPlayerRunning) {
          if (canSwim) {
            PlayAnimation(Constants.AnimConst.ANIM_SWIM);
          }
        }
      }
    } else if(other.gameObject.CompareTag("Log")) {
      other.gameObject.GetComponent<Log>().Touch();
    } else if(other.gameObject.CompareTag("Mushroom")) {
      other.gameObject.SetActive(false);
      GameController.SharedController().soundManager.PlayMushroomSound();
      // A touched mushroom disappears and refills everything through GameController.
      GameController.SharedController().RefillEverything();
    }
  }

  private void OnCollisionExit(Collision other) {
    // Leaving water reverses the entry steps and puts the land animation back for a swimmer that
    // is still moving.
    if(other.gameObject.CompareTag("Water")) {
      GameController.SharedController().uiController.ShowDrinkButton(false);
      isOnWater = false;
      SetGroundedPos();
      GameController.SharedController().enemyGenerator.SetEnemyPlacementForLand();
      if (canSwim) {
        if (state == Constants.PlayerState.kPlayerWalking) {
          PlayAnimation(Constants.AnimConst.ANIM_WALK);
        } else if (state == Constants.PlayerState.kPlayerRunning) {
        PlayAnimation(Constants.AnimConst.ANIM_RUN);
        }
      }
    }
  }
  
  private void OnTriggerEnter(Collider other) {
    if(other.CompareTag("CaveArea")) {
      // The same trigger marks both entering and leaving, so every entry flips the flag and
      // switches background sound and fog.
      isInCave = !isInCave;
      if(isInCave) {
        GameController.SharedController().soundManager.PlayCaveSound();
        other.GetComponent<CaveArea>().EnableFogEffect(true);
      } else {
        GameController.SharedController().soundManager.PlayNormalBackgroundSound();
        other.GetComponent<CaveArea>().EnableFogEffect(false);
      }
    } else if (other.CompareTag("WiseCat")) {
      other.gameObject.GetComponent<WiseObject>().PresentTip();
    } else if(other.CompareTag("Book")) {
      other.gameObject.GetComponent<Book>().Pick();
    }
  }
  #endregion
  
  #region Audio setup methods
  /// <summary>
  /// The attack source starts with the first attack clip; the run source loops, silent when sound
  /// effects are off and otherwise at 0.04. The starting source is created later by
  /// SetupStartingSound.
  /// </summary>
  private void SetupAudioSources() {
    float sfxValue = Controller.GetSFXValue();
    attackSource = GetAudioSource(attackingClip[0], sfxValue);
    if (sfxValue == 0) {
      runningSource = GetAudioSource(runningClip, 0, true);
    } else {
      runningSource = GetAudioSource(runningClip, 0.04f, true);
    }
  }
  
  public void PlayStartingSource () {
    // startingSource exists only after SetupStartingSound has created it.
    startingSource.Play();
  }
  
  public System.Collections.IEnumerator SetupStartingSound () {
    // Waits half a second, then creates the starting source with the clip chosen by
    // Controller.GetStartClipIndex and plays it.
    yield return new WaitForSeconds(0.5f);
    startingSource = GetAudioSource(startingClip[Controller.GetStartClipIndex()], Controller.GetSFXValue());
    PlayStartingSource();
  }
  
  private AudioSource GetAudioSource(AudioClip clip, float volume, bool loop = false) {
    // Each call adds a new AudioSource component to this object; Die destroys its own once the
    // clip has played.
    AudioSource tempSource = gameObject.AddComponent<AudioSource>();
    tempSource.clip = clip;
    tempSource.playOnAwake = false;
    tempSource.loop = loop;
    tempSource.rolloffMode = AudioRolloffMode.Linear;
    tempSource.volume = volume;
    return tempSource;
  }
  
  #endregion
  
  #region Change position methods
  
  private void SetGroundedPos () {
    // Only animals that fly, swim or change height for swimming get a new target: the swimming
    // height on water, otherwise the grounded height. Others keep their current target.
    if(canFly || canChangeModelPosForSwim || canSwim) {
      if (isOnWater) {
        targetModelYPos = swimmingYPos;
      } else {
        targetModelYPos = groundedModelYPos;
      }
    }
  }
  
  private void SetFlyingPos () {
    if (canFly) {
      targetModelYPos = flyingModelYPos;
    }
  }
  
  private void SetAttackingPos () {
    if (canFly) {
      targetModelYPos = attackModelYPos;
    }
  }
  #endregion

  #region Action methods
  
  private void Walk () {
    DecreaseDrag();
    // The swim animation replaces walking only for a swimmer on water; any other case walks.
    if (!isOnWater || (isOnWater && !canSwim)) {
      SetStateAndAnim(Constants.PlayerState.kPlayerWalking, Constants.AnimConst.ANIM_WALK);
    } else {
      SetStateAndAnim(Constants.PlayerState.kPlayerWalking, Constants.AnimConst.ANIM_SWIM);
    }
    
    if (isOnWater) {
      // PlayRunningSound swaps between swimming and running clips to match the surface.
      PlayRunningSound(true);
    } else {
      PlayRunningSound(false);
    }
    
    SetGroundedPos();
  }
  
  private void Run () {
    DecreaseDrag();
    // A swimmer on water is stored as walking rather than running, so the flying height below
    // applies only when the running state was actually taken.
    if (!isOnWater || (isOnWater && !canSwim)) {
      SetStateAndAnim(Constants.PlayerState.kPlayerRunning, Constants.AnimConst.ANIM_RUN);
    } else {
      SetStateAndAnim(Constants.PlayerState.kPlayerWalking, Constants.AnimConst.ANIM_SWIM);
    }
    
    if (isOnWater) {
      PlayRunningSound(true);
    } else {
      PlayRunningSound(false);
    }
    
    if (state == Constants.PlayerState.kPlayerRunning) {
      SetFlyingPos();
    }
  }
  
  private float SetStateAndAnim (Constants.PlayerState newState, int animNumber, bool isForcing = false) {
    // && binds tighter than ||: the change happens when the state differs and is not jumping,
    // attacking or dead, or when forced and not dead. A forced change also replays the animation
    // for an unchanged state.
    if(state != newState && state != Constants.PlayerState.kPlayerJumpingUp 
      && state != Constants.PlayerState.kPlayerJumpingDown && state != Constants.PlayerState.kPlayerAttacking  
      && state != Constants.PlayerState.kPlayerDead || (isForcing && state != Constants.PlayerState.kPlayerDead)) {
      state = newState;
      return PlayAnimation(animNumber);
    }
    
    // -1 tells callers the change was refused; Attack and ThrowFireball check for a negative
    // delay.
    return -1f;
  }
  
  private void DoPhysics () {
    // Walking or running sets horizontal velocity straight from movingVec.y along the facing
    // direction, keeping the current vertical velocity so gravity still acts.
    if((state == Constants.PlayerState.kPlayerWalking || state == Constants.PlayerState.kPlayerRunning) && !isHowling) {
      Vector3 forward = transform.TransformDirection(Vector3.forward);
      Vector3 targVel = forward * movingVec.y;
      targVel.y = myRigidBody.velocity.y;
      myRigidBody.velocity = targVel;
    } else if (state == Constants.PlayerState.kPlayerJumpingUp) {
    // Jump forces scale with the physics step; at Unity's default 0.02 s that is 600 upward per
    // step while jumping up and 1000 downward while jumping down.
    myRigidBody.AddForce(Vector3.up * Time.deltaTime * 30000);}
    if (state == Constants.PlayerState.kPlayerJumpingDown) {
    myRigidBody.AddForce(Vector3.down * Time.deltaTime * 50000);}
  }
  
  #endregion
  
  #region Helper methods

  private void ToggleAlterYPos () {
    canAlterYPos = true;
  }
  
  private void GetAllAnimations() {
    // Enumeration order of the model's clips fixes the indices stored in animations.
    foreach (AnimationState state in model.GetComponent<Animation>()) {
      animations.Add(state.name);
    }
  }
  
  /// <summary>
  /// Waits, then returns to idle unless the player died meanwhile; Attack and ThrowFireball pass
  /// isForcing true so the attacking state can be left.
  /// </summary>
  private System.Collections.IEnumerator GoToIdle (float delay, bool isForcing = false) {
    yield return new WaitForSeconds(delay);
    if (state != Constants.PlayerState.kPlayerDead) {
      BecomeIdle(isForcing);
    }
  }
  
  /// <summary>
  /// Always forces idle; TakeDamage starts it by name so StopCoroutine with the same name can
  /// cancel a pending one.
  /// </summary>
  private System.Collections.IEnumerator GoToIdleForced (float delay) {
    yield return new WaitForSeconds(delay);
    if (state != Constants.PlayerState.kPlayerDead) {
      BecomeIdle(true);
    }
  }

  // This also returns the time to play the anim
  private float PlayAnimation (int index) {
    // The returned length is the clip's own length and ignores the speed set in Start; Attack and
    // ThrowFireball divide by attackAnimSpeed themselves.
    model.GetComponent<Animation>().CrossFade(animations[index]);
    return model.GetComponent<Animation>().GetClip(animations[index]).length;
  }
  
  /// <summary>
  /// Pushes the position back inside the x and z limits after movement each frame; height is left
  /// alone.
  /// </summary>
  private void CheckLimits() {
    if(myTransform.position.x > xUpLimit) {
      myTransform.position = new Vector3(xUpLimit, myTransform.position.y, myTransform.position.z);
    } else if(myTransform.position.x < xDownLimit) {
      myTransform.position = new Vector3(xDownLimit, myTransform.position.y, myTransform.position.z);
    }
    if(myTransform.position.z > zUpLimit) {
      myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, zUpLimit);
    } else if(myTransform.position.z < zDownLimit) {
      myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, zDownLimit);
    }
  }

  private void CheckForEnemies() {
    // Every frame, each enemy within sphereRadius except mates is provoked when it allows it and
    // is marked not safe.
    if (state != Constants.PlayerState.kPlayerDead) {
      Collider[] enemyHolder = Physics.OverlapSphere(GetComponent<Collider>().bounds.center, 
      sphereRadius, enemyLayer.value);
      for(int i = 0; i < enemyHolder.Length; i++) {
        if (enemyHolder[i].gameObject.GetComponent<Enemy>()) {
          Enemy tempEnemy = enemyHolder[i].gameObject.GetComponent<Enemy>();
          if(tempEnemy.extra != Constants.ExtraType.kExtraMate) {
            if (tempEnemy.CanProvoke()) {
              tempEnemy.Provoked(false);
            }
              tempEnemy.IsSafe = false;
            }
          }
        }
      }
    }

  private void IncreaseDrag () {
    myRigidBody.drag = 10f;
  }

  private void DecreaseDrag () {
    myRigidBody.drag = 0f;
  }
  
  private void RotateOnSlope () {
    RaycastHit hit;
    Ray ray = new Ray(collider.bounds.center, Vector3.down);
    // The ray reaches twice the collider's half-height below its center; a miss leaves the
    // rotation unchanged.
    if(Physics.Raycast(ray, out hit, collider.bounds.extents.y * 2f)) {
      if(hit.transform.tag.Equals("Terrain")) {
        // On terrain the body is rotated toward the ground normal and blended in at twice the
        // frame time; any other surface levels pitch and roll.
        Quaternion myRot = Quaternion.FromToRotation(transform.up, hit.normal) * myTransform.rotation;
        myRot.eulerAngles = new Vector3(myRot.eulerAngles.x, myRot.eulerAngles.y, myRot.eulerAngles.z);
        myTransform.rotation = Quaternion.Lerp(myTransform.rotation, myRot, Time.deltaTime * 2f);
      } else {
        myTransform.localEulerAngles = new Vector3(0f, myTransform.localEulerAngles.y, 0);
      }
    } 
  }
  
  private void Look () {
    // Facing an enemy applies only while standing, being hit or attacking; moving animals steer
    // with the joystick instead.
    if(state == Constants.PlayerState.kPlayerIdle || state == Constants.PlayerState.kPlayerTakingDamage ||
       state == Constants.PlayerState.kPlayerAttacking) {
      if (rotationTargetEnemy != null) {
        Quaternion targetRot = Quaternion.LookRotation(rotationTargetEnemy.transform.position - myTransform.position);
        // Only yaw comes from the enemy direction; pitch and roll keep the slope tilt from
        // RotateOnSlope.
        targetRot.eulerAngles = new Vector3(myTransform.eulerAngles.x, targetRot.eulerAngles.y, myTransform.eulerAngles.z);
        myTransform.rotation = Quaternion.Slerp(myTransform.rotation, targetRot, Time.deltaTime * 5f);
      } 
    } 
  }
  
  private void PlayRunningSound (bool isSwimming) {
    // The clip is swapped only when the current one belongs to the other surface, so repeated
    // calls every frame do not restart it; swimming plays at 0.1, running at 0.04, and both are
    // muted when sound effects are off.
    if (isSwimming && runningSource.clip == runningClip) {
      runningSource.Stop();
      if (Controller.GetSFXValue() == 0) {
        runningSource.volume = 0;
      } else {
      runningSource.volume = 0.1f;}
      runningSource.clip = swimmingClip;
    } else if (!isSwimming && runningSource.clip == swimmingClip) {
      runningSource.Stop();
      if (Controller.GetSFXValue() == 0) {
        runningSource.volume = 0;
      } else {
      runningSource.volume = 0.04f;}
      runningSource.clip = runningClip;
    }
    
    if (!runningSource.isPlaying) {
      runningSource.Play();
    }
  }
  
  public void StopRunningSound () {
    if (runningSource.isPlaying) {
      runningSource.Stop();
    }
  }
  
  private void SendBackFamilyMembers () {
    // Runs one second after Die; empty slots are skipped.
    for (int i = 0; i < familyMembers.Length; i++) {
      if (familyMembers[i]) {
        familyMembers[i].BecomeIdle(true, false);
      }
    }
  }
  
  private void ReleaseBall () {
    // The fireball is created at the throwing hand as its child and then handed the player
    // transform and damage value.
    Fireball tempBall = Instantiate(fireballPrefab);
    tempBall.transform.parent = throwHandTransform;
    tempBall.transform.localPosition = new Vector3(0, 0, 0);
    tempBall.Throw(myTransform, damageValue);
  }
  
  #endregion
  
  #region Public methods
  
  public bool MakeLookAt (Enemy enemy) {
    // Returns true only when no enemy holds the slot yet; a later caller, even the same enemy,
    // gets false.
    if (rotationTargetEnemy == null) {
      rotationTargetEnemy = enemy;
      return true;
    } else {
      if (rotationTargetEnemy != enemy) {
        return false;
      } else {
        return false;
      }
    }
  }
  
  public void StopLookAt (Enemy enemy) {
    if (rotationTargetEnemy != null) {
      if (rotationTargetEnemy == enemy) {
        rotationTargetEnemy = null;
      }
    }
  }
  // Move method to move the player around
  public void Move(Vector2 movingVal, Constants.PlayerState currentState) {
    if(isCameraRotationComplete) {
      movingVec = movingVal;
      float speedMultiplier = 1f;
      // Stamina is spent on every Move call while double run is on; an empty bar leaves normal
      // speed.
      if (isDoubleRun && GameController.SharedController().uiController.DepleteStaminaBar()) {
        speedMultiplier = 2f;
      }
      // With speed 10 and scale 1.0, a full stick gives a turn factor of 0.4 and a forward speed
      // of 0.65, or 1.3 when double running.
      movingVec.x *= Controller.GetSpeed() * myScale * 0.040f;
      movingVec.y *= Controller.GetSpeed() * myScale * 0.065f * speedMultiplier;

      if (isHowling) {
        currentState = Constants.PlayerState.kPlayerIdle;
        return;
      }
      if(currentState == Constants.PlayerState.kPlayerWalking) {
        Walk();
      } else if(currentState == Constants.PlayerState.kPlayerRunning) {         
        Run();
      } else if(currentState != Constants.PlayerState.kPlayerDead) {
        
        // Any other non-dead request becomes an unforced idle, so attacks, jumps and hits are not
        // cut short.
        BecomeIdle();
      }
    }
  }
  
  public void BecomeIdle (bool isForcing = false) {
    int idleAnim = Constants.AnimConst.ANIM_IDLE;
    if (isDrinking) {
      idleAnim = Constants.AnimConst.ANIM_DRINK_IDLE;
    }
    // The stop sound, drag and height steps below still run when SetStateAndAnim refuses the
    // change.
    SetStateAndAnim(Constants.PlayerState.kPlayerIdle, idleAnim, isForcing);
    StopRunningSound();
    IncreaseDrag();
    SetGroundedPos();
  }
  
  public void Attack () {
    // The type is read before Controller.SetPlayerAttackType is called; type 1 plays the melee
    // animation and anything else the magic one.
    int attackType = Controller.GetPlayerAttackType();
    Controller.SetPlayerAttackType();

    int attackAnim = Constants.AnimConst.ANIM_MAGIC;
    if (attackType == 1) {
      attackAnim = Constants.AnimConst.ANIM_ATTACK;
    }
    
    // A 1.2 s clip at speed 1 gives 1.2; idle follows after about 1.0 s, at 83%. A refused change
    // gives a negative value and nothing below runs.
    float delayTime = SetStateAndAnim(Constants.PlayerState.kPlayerAttacking, attackAnim) / attackAnimSpeed;
    if (delayTime >= 0) {
      StopRunningSound();
      IncreaseDrag();
      SetAttackingPos();
      myRigidBody.velocity = myRigidBody.velocity / 2f;
      
      StartCoroutine(GoToIdle(delayTime * 0.83f, true));
      // Every living enemy within attackRadius takes the full damage at once, not when the
      // animation lands.
      Collider[] enemyHolder = Physics.OverlapSphere(GetComponent<Collider>().bounds.center, 
      attackRadius, enemyLayer.value);
      for(int i = 0; i < enemyHolder.Length; i++) {
        if (enemyHolder[i].gameObject.GetComponent<Enemy>()) {
          Enemy tempEnemy = enemyHolder[i].gameObject.GetComponent<Enemy>();
          if (tempEnemy.State != Constants.EnemyState.kEnemyDead) {
            tempEnemy.ApplyDamage(damageValue);
          }
        }
      }
        attackSource.clip = attackingClip[Controller.GetAttackClipIndex()];
        attackSource.Play();
      
    }
  }
  
  public void Die () {
    // Forced, so death interrupts any state except death itself.
    SetStateAndAnim(Constants.PlayerState.kPlayerDead, Constants.AnimConst.ANIM_DIE, true);
    GetComponent<Rigidbody>().velocity = Vector3.zero;
    StopRunningSound();
    IncreaseDrag();
    SetGroundedPos();
    // The death sound gets its own AudioSource, destroyed once its clip length has passed.
    AudioSource tempSource = GetAudioSource(deathClip, Controller.GetSFXValue());
    tempSource.Play();
    Destroy(tempSource, tempSource.clip.length);
    isDrinking = false;
    // Cancelling first keeps repeated deaths from queuing several send-backs.
    CancelInvoke("SendBackFamilyMembers");
    Invoke("SendBackFamilyMembers", 1f);
  }

  public float GetXJoystickValue () {
    return movingVec.x;
  }
  
  public bool CanTakeDamage () {
    // Returns false only when dead; invincibility is checked in TakeDamage, not here.
    if (state == Constants.PlayerState.kPlayerDead) {
      return false;
    } else {
      return true;
    }
  }
  
  public void TakeDamage () {
    // Hits register only while idle and not invincible, so a moving or attacking animal takes no
    // hit animation.
    if(state == Constants.PlayerState.kPlayerIdle && !isInvincible) {
      float delayTime = SetStateAndAnim(Constants.PlayerState.kPlayerTakingDamage, Constants.AnimConst.ANIM_HIT, true);
      StopRunningSound();
      IncreaseDrag();
      SetGroundedPos();
      
      // Any pending return to idle is stopped before the new one starts, which arrives 0.05 s
      // after the hit clip ends.
      StopCoroutine("GoToIdleForced");
      StartCoroutine("GoToIdleForced", delayTime + 0.05f);
    }
  }

  /// <summary>
  /// Unlocks Move and starts enemy generation.
  /// </summary>
  public void CameraRotationComplete () {
    isCameraRotationComplete = true;
    GameController.SharedController().CallEnemyGenerator();
  }
  
  public void ThrowFireball () {
    int attackType = Controller.GetPlayerAttackType();
    Controller.SetPlayerAttackType();

    int attackAnim = Constants.AnimConst.ANIM_MAGIC;
    if (attackType == 1) {
      attackAnim = Constants.AnimConst.ANIM_ATTACK;
    }
    
    // Same timing as Attack, but damage comes from the fireball released at 30% of the delay
    // instead of from an area hit.
    float delayTime = SetStateAndAnim(Constants.PlayerState.kPlayerAttacking, attackAnim) / attackAnimSpeed;
    if (delayTime >= 0) {
      StopRunningSound();
      IncreaseDrag();
      SetAttackingPos();
      myRigidBody.velocity = myRigidBody.velocity / 2f;
      
      StartCoroutine(GoToIdle(delayTime * 0.83f, true));
      Invoke("ReleaseBall", delayTime * 0.3f);
    }
  }
  
  public void ApplyInvincibility () {
    isInvincible = true;
    // Four seconds plus half a second per magic point, truncated: 3 points give 5.5, so 5 seconds.
    // Casting again restarts the timer.
    int delayTime = (int)(4 + Controller.GetMagicPoints() * 0.5f);
    CancelInvoke("TurnOffInvincibility");
    Invoke("TurnOffInvincibility", delayTime);
    GameController.SharedController().effectsHandler.ShowFloorEffect();
    GameController.SharedController().soundManager.PlayInvincibilitySound();
  }
  
  public void ApplyHealing () {
    GameController.SharedController().effectsHandler.ShowHeartEffect();
    // Heal amount is 0.3 plus a tenth of the magic points, so 5 points give 0.8.
    float healValue = Controller.GetMagicPoints() / 10f;
    float finalHealVal = 0.3f + healValue;
    GameController.SharedController().HealPlayer(finalHealVal);
  }
  
  public void ApplyThunderbolt () {
    GameController.SharedController().effectsHandler.ShowThunderEffect();
    
    // Damage 100 with 4 magic points gives 100; the area is twice the melee radius.
    int thunderboltDamage = (int)(damageValue * Controller.GetMagicPoints() * 0.25f);
    Collider[] enemyHolder = Physics.OverlapSphere(GetComponent<Collider>().bounds.center, 
      attackRadius * 2f, enemyLayer.value);
    for(int i = 0; i < enemyHolder.Length; i++) {
      if (enemyHolder[i].gameObject.GetComponent<Enemy>()) {
        Enemy tempEnemy = enemyHolder[i].gameObject.GetComponent<Enemy>();
        if (tempEnemy.State != Constants.EnemyState.kEnemyDead) {
          tempEnemy.ApplyDamage(thunderboltDamage);
        }
      }
    }
  }
  
  private void TurnOffInvincibility () {
    isInvincible = false;
  }
  
  public Constants.HelpState CallFamilyMembers () {
    // If player is dead, there is no one to help
    if (state == Constants.PlayerState.kPlayerDead) {
      return Constants.HelpState.kHelpNoEnemy;
    }
    
    // Get all enemies inside help range, and find the closest one
    Constants.HelpState helpState = Constants.HelpState.kHelpNoEnemy;
    Enemy targetEnemy = null;
    // -1 marks that no candidate has been found yet.
    float closestDist = -1f;
    
    Collider[] enemyHolder = Physics.OverlapSphere(GetComponent<Collider>().bounds.center, 
      sphereRadius, enemyLayer.value);
    for(int i = 0; i < enemyHolder.Length; i++) {
      if (enemyHolder[i].gameObject.GetComponent<Enemy>()) {
        Enemy tempEnemy = enemyHolder[i].gameObject.GetComponent<Enemy>();
        float curDist = Vector3.Distance(myTransform.position, tempEnemy.transform.position);
        
        if(tempEnemy.State != Constants.EnemyState.kEnemyDead && tempEnemy.IsVisible) {
          if (closestDist == -1f || curDist < closestDist) {
            closestDist = curDist;
            targetEnemy = tempEnemy;
          }
        }
      }
    }
    
    if (targetEnemy != null) {
      helpState = Constants.HelpState.kHelpOn;
      float[] helpPositions = new float[familyMembers.Length];
      // Sized at least 4 so the four fixed directions always fit; members past the fourth get a
      // zero direction.
      Vector3[] helpDirections = new Vector3[System.Math.Max(familyMembers.Length, 4)];
      helpDirections[0] = Vector3.left;
      helpDirections[1] = Vector3.forward;
      helpDirections[2] = Vector3.right;
      helpDirections[3] = Vector3.back;
      float tempMag = -3f;
      // Offsets step by 1.5 from -3 and skip zero after the first half: four members get -3, -1.5,
      // 1.5 and 3.
      for (int i = 0; i < helpPositions.Length; i++) {
        helpPositions[i] = tempMag;
        tempMag += 1.5f;
        if (i == (helpPositions.Length / 2) - 1) {
          tempMag += 1.5f;
        }
      }
      // Call family members now
      int noHelpCount = 0;
      bool hasHelped = false;
      for (int i = 0; i < familyMembers.Length; i++) {
        if (!familyMembers[i]) {
          noHelpCount++;
          continue;
        }
        bool result = familyMembers[i].Help(1f, helpDirections[i], targetEnemy.transform);
        if (!result) {
          noHelpCount++;
        }
        if (familyMembers[i].IsHelping) {
          hasHelped = true;
        }
      }
      
      // NoFamily is reported only when every member is missing or refused and none is helping;
      // with an empty family that is always the case.
      if (hasHelped) {
        helpState = Constants.HelpState.kHelpOn;
      } else if (noHelpCount == familyMembers.Length) {
        helpState = Constants.HelpState.kHelpNoFamily;
      } else {
        helpState = Constants.HelpState.kHelpOn;
      }
    }
    return helpState;
  }
  
  public void StartDoubleRun () {
    isDoubleRun = true;
  }
  
  public void EndDoubleRun () {
    isDoubleRun = false;
  }
  
  public void StartDrink () {
    isDrinking = true;
    // Outside idle, BecomeIdle picks the drinking idle later.
    if (state == Constants.PlayerState.kPlayerIdle) {
      PlayAnimation(Constants.AnimConst.ANIM_DRINK_IDLE);
    }
  }
  
  public void EndDrink () {
    isDrinking = false;
    if (state == Constants.PlayerState.kPlayerIdle) {
      PlayAnimation(Constants.AnimConst.ANIM_IDLE);
    }
  }
  
  public void Howl () {
    if (state != Constants.PlayerState.kPlayerDead) {
      isHowling = true;
      // The howl animation plays without changing state; movement stays frozen until half the clip
      // has passed.
      float delay = PlayAnimation(Constants.AnimConst.ANIM_HOWL);
      Invoke("StopHowling", delay * 0.5f);
    }
  }
  
  private void StopHowling () {
    isHowling = false;
    // Puts back the animation matching the state, which the howl replaced.
    if (state == Constants.PlayerState.kPlayerIdle) {
        PlayAnimation(Constants.AnimConst.ANIM_IDLE);
    } else if(state == Constants.PlayerState.kPlayerWalking) {
      PlayAnimation(Constants.AnimConst.ANIM_WALK);
    } else if(state == Constants.PlayerState.kPlayerRunning) {
      PlayAnimation(Constants.AnimConst.ANIM_RUN);
    }
  }
  
  public Constants.PlayerState State {
    get {return state;}
  }
  
  public float Speed {
    // movingVec.y already carries Controller.GetSpeed from Move and is multiplied by it again
    // here.
    get {return movingVec.y * Controller.GetSpeed();}
  }
  
  public int DamageValue {
    get {return damageValue;}
  }
  
  public bool IsInvincible {
    get {return isInvincible;}
  }
  #endregion
}
