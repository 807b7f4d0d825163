/*
 * Base for road pickups. OnGet plays the item's clip through the sound source in its data entry,
 * then returns the subclass result, which decides destroy or detach.
 */
using UnityEngine;

public abstract class TTH_PowerUp : MonoBehaviour
{
    public AudioClip Sound;

    public RoadGenerator.TTH_PowerUpData data;

    void Start () {
	
	}

	void Update () {
	    
	}

    public bool OnGet()
    {
        if (data.PowerUpSoundSource != null && Sound != null)
        {
            data.PowerUpSoundSource.clip = Sound;
            data.PowerUpSoundSource.Play();
        }
        return OnGetInternal();
    }

    protected abstract bool OnGetInternal();
}
