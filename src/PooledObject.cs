using UnityEngine;

/**
 * Added by ObjectsPool to each object that it makes: the pool that owns the object and its slot
 * there. An object that goes inactive is counted as free again by its pool.
 */
public class PooledObject : MonoBehaviour
{
    public ObjectsPool.Pool sourcePool;
    public int objectId;

    public void OnDisable() {
        if (this.sourcePool != null) {
            this.sourcePool.SetDead(this);
        }
    }
}
