using UnityEngine;

/* This class is the minigame manager.
 */
public class SJ_GameManager : MonoBehaviour {

    /// <summary>
    /// Pools are assigned in the Inspector.
    /// </summary>
    public ObjectsPool[] ratsSpawner;
    public ObjectsPool[] linesSpawner;


    // Use this for initialization
    void Start () {


    }

    // Update is called once per frame
    void Update () {

    }
}
