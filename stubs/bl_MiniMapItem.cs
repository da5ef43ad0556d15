// Stand-in for the minimap item of a bought minimap asset, not this project's code: DestroyItem
// takes the item off its object.
using UnityEngine;

public class bl_MiniMapItem : MonoBehaviour {
  public void DestroyItem (bool inmediate) {
    Destroy(this);
  }
}
