using UnityEngine;

public class CAR_DroppedGold : MonoBehaviour
{
    /// <summary>
    /// Starts at 1; an Inspector-set value replaces this default.
    /// </summary>
    public int level = 1;
    
	
	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
