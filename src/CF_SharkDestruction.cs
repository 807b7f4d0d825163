/*
 * Once destroy is set, waits timeToInvoke seconds through Invoke, then moves the object down 20
 * units every frame.
 */
using UnityEngine;

public class CF_SharkDestruction : MonoBehaviour 
{
	public float timeToInvoke;
	public bool destroy;

	private bool localDestroy;

	void Start () 
	{
		localDestroy = false;
	}
	void Update () 
	{
		if(localDestroy == true)
		{
			transform.Translate(Vector3.down * 20);
		}
		else
		{
			if(destroy == true)
			{
				Invoke("WaitWithDestruction", timeToInvoke);
				destroy = false;
			}
		}
	}

	private void WaitWithDestruction()
	{
		localDestroy = true;
	}
}
