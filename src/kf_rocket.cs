/*
 * The rocket driven by kf_moonmove. Fire turns its collider off and tweens it to (0, -120) in 0.15
 * s. Stop, used on landing, kills that tween, turns the collider back on and plays smoke. Anything
 * that collides with it is destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class kf_rocket : MonoBehaviour {

    public ParticleSystem rocket_fire;
    public ParticleSystem rocket_smoke;
    public kf_moonmove moon;
    int distance = 5;
    bool is_on_moon;
    private Vector3 start_position;
    private ParticleSystem.EmissionModule rocket_fire_emission;
    private ParticleSystem.EmissionModule rocket_smoke_emission;
    private Tween moveTween;

    // Use this for initialization
    void Start () {
        start_position = transform.position;
        // EmissionModule values forward to their particle systems, so setting enabled on these
        // copies later changes the live emission.
        rocket_fire_emission = rocket_fire.emission;
        rocket_smoke_emission = rocket_smoke.emission;
        is_on_moon = false;
    }
	
	// Update is called once per frame
	void Update () {

	}

    public void Fire(bool variable_fire_particle, bool variable_smoke_particle)
    {
        GetComponent<Collider2D>().enabled = false;
        moveTween = transform.DOMove(new Vector3(0,-120,0), 0.15f);
        rocket_fire_emission.enabled = variable_fire_particle;
        rocket_smoke_emission.enabled = variable_smoke_particle; 
        is_on_moon = false;
    }

    void OnCollisionEnter2D(Collision2D col) {
        Destroy(col.gameObject);
    }
    

    public void Stop(bool variable_fire_particle, bool variable_smoke_particle)
    {
        is_on_moon = true;
        // With the collider back on, the landed rocket can be hit by later rockets' raycasts in
        // kf_moonmove.
        GetComponent<Collider2D>().enabled = true;
        moveTween.Kill();
        rocket_fire_emission.enabled = variable_fire_particle;
        rocket_smoke_emission.enabled = variable_smoke_particle;
        rocket_smoke.Play();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
    }
}
