using System.Collections;
using UnityEngine;

public class FamilyMember : MonoBehaviour {
  public int damage = 10;
  public float helpDistance = 1.5f;

  bool isHelping;
  Enemy targetEnemy;

  public bool IsHelping {
    get { return isHelping; }
  }

  /// <summary>
  /// An active member takes its place beside the enemy and hits it every hitInterval seconds; an
  /// inactive one cannot help.
  /// </summary>
  public bool Help (float hitInterval, Vector3 direction, Transform enemy) {
    if (!gameObject.activeSelf) {
      return false;
    }
    transform.position = enemy.position + direction * helpDistance;
    targetEnemy = enemy.GetComponent<Enemy>();
    isHelping = true;
    StopCoroutine("HitEnemy");
    StartCoroutine("HitEnemy", hitInterval);
    return true;
  }

  IEnumerator HitEnemy (float hitInterval) {
    yield return new WaitForSeconds(hitInterval);
    while (isHelping && targetEnemy.State != Constants.EnemyState.kEnemyDead) {
      targetEnemy.ApplyDamage(damage);
      yield return new WaitForSeconds(hitInterval);
    }
    BecomeIdle(false, false);
  }

  public void BecomeIdle (bool isForcing, bool canPlaySound) {
    isHelping = false;
  }
}
