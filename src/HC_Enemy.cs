using UnityEngine;

public class HC_Enemy : MonoBehaviour {

    public HC_Chameleon Chameleon;
    public int PointValueOnCatch = 10;
    public float TimeBonusOnCatch = 0;
    public float ChanceToAttack = 0.8f;
    public bool DieAfterAttack = true;
    public float TimePenatlyAfterAttack = 0;
    public AudioClip EnemySound;


    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Called as an animation event when an attack finishes, and applies the hit to the chameleon.
    /// </summary>
    void OnAttackEnd()
    {
        Chameleon.OnHit(this);
    }
}
