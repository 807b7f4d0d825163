/*
 * Data holder; the spawners controller clears attachedObject on each spawner.
 */
using UnityEngine;

public class SAV_Element : MonoBehaviour {

	public GameObject attachedObject;
	public int id;
	public bool right;
	
}
