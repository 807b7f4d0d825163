/*
 * Lets a particle effect finish on its own: DeatachParticleSystem stops emission and unparents the
 * object, and Update destroys it once no particles remain.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticlesAutoDestructor : MonoBehaviour 
{
	private bool mForDestroy = false;
	private ParticleSystem mParticleSystem;
	
	// Use this for initialization
	void Start () 
	{
		mParticleSystem = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( ( mForDestroy == true ) && (mParticleSystem.particleCount == 0) )	
			Destroy(gameObject);
	}
	
	public void DeatachParticleSystem()
	{
		mParticleSystem.emissionRate = 0;
		transform.parent = null;
		mForDestroy = true;
	}
}
