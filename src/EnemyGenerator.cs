using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places an enemy at each point of the current placement, on land or by the water.
/// </summary>
public class EnemyGenerator : MonoBehaviour {
  public Enemy enemyPrefab;
  public Transform[] landPoints;
  public Transform[] waterPoints;

  List<Enemy> enemies = new List<Enemy>();
  bool isOnWater;

  public void GenerateEnemies () {
    foreach (Transform point in CurrentPoints()) {
      Enemy enemy = Instantiate(enemyPrefab);
      enemy.transform.position = point.position;
      enemies.Add(enemy);
    }
  }

  public void SetEnemyPlacementForWater () {
    isOnWater = true;
    PlaceEnemies();
  }

  public void SetEnemyPlacementForLand () {
    isOnWater = false;
    PlaceEnemies();
  }

  Transform[] CurrentPoints () {
    return isOnWater ? waterPoints : landPoints;
  }

  // Moves the living enemies to the current placement's points, one a point in turn.
  void PlaceEnemies () {
    Transform[] points = CurrentPoints();
    int i = 0;
    foreach (Enemy enemy in enemies) {
      if (enemy && enemy.State != Constants.EnemyState.kEnemyDead) {
        enemy.transform.position = points[i++ % points.Length].position;
      }
    }
  }
}
