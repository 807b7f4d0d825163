/*
 * Moves a dust sprite rightward while the game runs, fading its alpha from 1 to 0 over a random
 * travel distance. It then respawns the sprite at a random x with a new image, distance and speed.
 */
using UnityEngine;

public class ZM2DustCloud : MonoBehaviour {

    public Sprite[] images;
    public float minSpawnX;
    public float maxSpawnX;

    public float minSpeed;
    public float maxSpeed;
    public float minDistance;
    public float maxDistance;

    private float speed;
    private float distanceLeft;
    private float currentMaxDistance;
    private SpriteRenderer sprite;

    void Awake() {
        sprite = GetComponent<SpriteRenderer>();
    }

    void Start() {
        sprite.sprite = images[Random.Range(0, images.Length)];
        // The first run covers a distance between 0 and minDistance at maxSpeed.
        currentMaxDistance = distanceLeft = Random.Range(0f, minDistance);
        speed = maxSpeed;
    }

	void Update () {
        if (IslandsManager.Instance.currentGameObject.isRunning) {
            var translation = speed * Time.deltaTime;
            distanceLeft -= translation;
            transform.position += new Vector3(translation, 0, 0);
            var color = sprite.color;
            // Alpha is the fraction of distance left; for example, 3 left of 12 gives 0.25.
            color.a = distanceLeft / currentMaxDistance;
            sprite.color = color;
            if (distanceLeft < 0) Spawn();
        }
	}

    void Spawn() {
        sprite.sprite = images[Random.Range(0, images.Length)];
        transform.position = new Vector3(Random.Range(minSpawnX, maxSpawnX), transform.position.y, transform.position.z);
        currentMaxDistance = distanceLeft = Random.Range(minDistance, maxDistance);
        speed = Random.Range(minSpeed, maxSpeed);
    }
}
