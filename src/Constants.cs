/// <summary>
/// Holds the shared state enums and the AnimConst indices 0 to 10. The example scene adds the
/// model's animation clips sorted by these values and named after the fields, so a clip's position
/// equals its index. Every AnimConst field must stay an int, since that sort casts each value to
/// int.
/// </summary>
public static class Constants {
  public enum PlayerState { kPlayerIdle, kPlayerWalking, kPlayerRunning, kPlayerAttacking, kPlayerTakingDamage, kPlayerJumpingUp, kPlayerJumpingDown, kPlayerDead }
  public enum EnemyType { kEnemyNone }
  public enum ExtraType { kExtraNone, kExtraMate }
  public enum EnemyState { kEnemyIdle, kEnemyAttacking, kEnemyDead }
  public enum HelpState { kHelpNoEnemy, kHelpOn, kHelpNoFamily }

  /// <summary>
  /// Indices of the player model's animations, in the order its clips are laid out.
  /// </summary>
  public static class AnimConst {
    public const int ANIM_IDLE = 0;
    public const int ANIM_WALK = 1;
    public const int ANIM_RUN = 2;
    public const int ANIM_ATTACK = 3;
    public const int ANIM_MAGIC = 4;
    public const int ANIM_HIT = 5;
    public const int ANIM_DIE = 6;
    public const int ANIM_SWIM = 7;
    public const int ANIM_DRINK_IDLE = 8;
    public const int ANIM_HOWL = 9;
    public const int ANIM_STAND_UP = 10;
  }
}
