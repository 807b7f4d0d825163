/*
 * Deactivates its own game object when AnimEnd is called.
 */
using UnityEngine;

public class TTH_RoadPlusk : MonoBehaviour
{
	void Start ()
	{
	
	}

	void Update ()
	{
	    
	}

    public void AnimEnd()
    {
        gameObject.SetActive(false);
    }
}
