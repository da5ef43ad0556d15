using UnityEngine;

public class Fireball : MonoBehaviour {
  public float speed = 20f;
  public float hitRadius = 1f;
  public float lifeTime = 3f;
  public LayerMask enemyLayer;

  Vector3 direction;
  int damage;
  bool isThrown;

  /// <summary>
  /// Leaves the hand and flies along the thrower's forward; it is gone after its lifetime.
  /// </summary>
  public void Throw (Transform thrower, int damage) {
    transform.parent = null;
    direction = thrower.forward;
    this.damage = damage;
    isThrown = true;
    Destroy(gameObject, lifeTime);
  }

  void Update () {
    if (!isThrown) {
      return;
    }
    transform.position += direction * speed * Time.deltaTime;
    // The first live enemy within the hit radius takes the damage.
    foreach (Collider hit in Physics.OverlapSphere(transform.position, hitRadius, enemyLayer.value)) {
      Enemy enemy = hit.GetComponent<Enemy>();
      if (enemy && enemy.State != Constants.EnemyState.kEnemyDead) {
        enemy.ApplyDamage(damage);
        Destroy(gameObject);
        return;
      }
    }
  }
}
