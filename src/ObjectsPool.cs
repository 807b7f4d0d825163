/*
 * Reuses instances of a prefab by keeping them inactive until needed. Objects live in fixed-size
 * Pool blocks chained through next. Spawn activates a free object from the first block that has
 * one and appends a new block when all are in use, so the chain grows but never shrinks. An object
 * counts as free when its GameObject is inactive, and each block keeps a free count and a hint
 * index.
 */
using System;
using UnityEngine;

/**
 * Pool for simple objects, which are reused when possible.
 */
public class ObjectsPool : MonoBehaviour
{
    public int singlePoolSize = 50; //! Size of each chained pool
    public GameObject sourceObject; //! Prefab used for objects

    //--------------------------------------------------

    private Pool pool;

    //--------------------------------------------------

    public void OnEnable() {
        // Creates the first block only once, so disabling and re-enabling the component keeps the
        // existing objects.
        if (this.pool == null) {
            this.pool = new Pool();
            this.pool.Initialize(this, 0);
        }
    }

    public GameObject Spawn() {
        return this.pool.Spawn();
    }

    public void KillAll(Action<GameObject> beforeKill = null) {
        if (beforeKill != null) {
            // The callback sees every object in the chain, active or not, before all are
            // deactivated.
            pool.ForEachObject(beforeKill, false);
        }
        this.pool.KillAll();
    }

    //--------------------------------------------------

    /**
     * Fixed size chained pool.
     */
    public class Pool
    {
        private ObjectsPool parent;
        private GameObject[] objects;

        /// <summary>
        /// Free objects this block believes it has; at zero, Spawn goes straight to the next block.
        /// </summary>
        private int deadObjects;
        /// <summary>
        /// Slot tried first by Spawn, normally the one just after the last object handed out.
        /// </summary>
        private int lastDead = 0;

        private Pool next;

        //--------------------------------------------------

        public void Initialize(ObjectsPool parent, int id=0) {
            this.parent = parent;
            int size = parent.singlePoolSize;

            deadObjects = size;
            objects = new GameObject[size];
            for (int i = 0; i < size; ++i) {
                GameObject obj = GameObject.Instantiate(parent.sourceObject);
                obj.SetActive(false);
                // Copies start inactive under the pool's transform, and each gets a PooledObject
                // holding its block and index.
                obj.transform.SetParent(parent.transform, false);

                PooledObject po = obj.AddComponent<PooledObject>();
                po.sourcePool = this;
                po.objectId = i;

                objects[i] = obj;
            }
        }

        //--------------------------------------------------

        private bool IsAlive(GameObject obj) {
            return obj.activeSelf;
        }

        //--------------------------------------------------

        public GameObject Spawn() {
            if (deadObjects > 0) {
                GameObject sp = null; //! The spawnee

                // Fast path: with size 3 and lastDead 0, an inactive slot 0 is taken and lastDead
                // becomes 1; after slot 2 is taken it wraps back to 0.
                if (lastDead < objects.Length) {
                    sp = objects[lastDead];
                    if (IsAlive(sp)) {
                        sp = null;
                    } else {
                        ++lastDead;
                        if (lastDead >= objects.Length) {
                            lastDead = 0;
                        }
                    }
                }

                if (sp == null) {
                    // The hinted slot was active, so scan from the start for any inactive object
                    // and put the hint just after it.
                    for (int i = 0; i < objects.Length; ++i) {
                        GameObject obj = objects[i];
                        if (!IsAlive(obj)) {
                            lastDead = i + 1;
                            sp = obj;
                            break;
                        }
                    }

                    if (sp == null) {
                        //---- The pool is shit! There must be something wrong -----
                        deadObjects = 0;
                        return Spawn(); //! Basically, ignore this pool
                        //----------------------------------------------------
                    }
                }

                sp.SetActive(true);

                --deadObjects;
                return sp;
            }

            if (this.next == null) {
                this.next = new Pool();
                this.next.Initialize(this.parent);
            }
            return next.Spawn();
        }

        public void SetDead(PooledObject obj) {
            // Deactivating a live object leaves deadObjects unchanged here; the count rises only
            // when the object is already inactive.
            if (this.IsAlive(obj.gameObject)) {
                obj.gameObject.SetActive(false);
            } else {
                ++deadObjects;
            }
        }

        //--------------------------------------------------

        public void ForEachObject(Action<GameObject> action, bool activeOnly) {
            foreach (GameObject obj in this.objects) {
                if (!activeOnly || obj.activeSelf) {
                    action(obj);
                }
            }

            if (this.next != null) {
                this.next.ForEachObject(action, activeOnly);
            }
        }

        public void KillAll() {
            foreach (GameObject obj in objects) {
                obj.SetActive(false);
            }
            this.deadObjects = this.objects.Length;
            this.lastDead = 0;

            if (this.next != null) {
                this.next.KillAll();
            }
        }
    }
}
