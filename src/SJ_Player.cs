using UnityEngine;

/* This class is the player manager and it is attached to the
 *  players prefab.
 */
public class SJ_Player : MonoBehaviour {

    /// <summary>
    /// These fields are declared but not read by the code in this class.
    /// </summary>
    float length;
    bool SW;
    Vector3 final;
    Vector3 startpos;
    Vector3 endpos;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
        

    }
}
