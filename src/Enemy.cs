/*
 * Once provoked, an enemy makes the player look at it and starts a coroutine. Every attackInterval
 * seconds, that coroutine hurts the player, if the player can take damage and isn't invincible,
 * and lowers the health bar by attackDamage. ApplyDamage clamps health at zero, then marks the
 * enemy dead, ends the player's look and destroys the enemy, which also ends the loop.
 */
using System.Collections;
using UnityEngine;

public class Enemy : MonoBehaviour {
  public Constants.ExtraType extra;
  public int health = 100;
  public float attackInterval = 1.5f;
  public float attackDamage = 0.15f;

  Constants.EnemyState state = Constants.EnemyState.kEnemyIdle;
  bool isProvoked;

  public bool IsSafe { get; set; } = true;

  public Constants.EnemyState State {
    get { return state; }
  }

  public bool IsVisible {
    get { return gameObject.activeSelf; }
  }

  /// <summary>
  /// isProvoked is set only in Provoked and never cleared, so an enemy can be provoked once.
  /// </summary>
  public bool CanProvoke () {
    return state != Constants.EnemyState.kEnemyDead && !isProvoked;
  }

  /// <summary>
  /// Turns on the player and attacks it every attack interval.
  /// </summary>
  public void Provoked (bool isBoss) {
    isProvoked = true;
    state = Constants.EnemyState.kEnemyAttacking;
    GameController.SharedController().player.MakeLookAt(this);
    StartCoroutine(AttackPlayer());
  }

  IEnumerator AttackPlayer () {
    KTPlayer player = GameController.SharedController().player;
    while (state != Constants.EnemyState.kEnemyDead) {
      yield return new WaitForSeconds(attackInterval);
      if (player.CanTakeDamage() && !player.IsInvincible) {
        player.TakeDamage();
        GameController.SharedController().DamagePlayer(attackDamage);
      }
    }
  }

  public void ApplyDamage (int damage) {
    health -= damage;
    if (health <= 0) {
      health = 0;
      state = Constants.EnemyState.kEnemyDead;
      GameController.SharedController().player.StopLookAt(this);
      Destroy(gameObject);
    }
  }
}
