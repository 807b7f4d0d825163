/*
 * Feeds new balls onto the path: whenever the newest ball has moved at least one spacing (twice
 * ballRadius) past a cached spawn point, it instantiates a random prefab there and appends it to
 * ZumaLogic's chain.
 */
using UnityEngine;

public class ZumaSpawner : MonoBehaviour {

    public ZumaBall[] balls;
    public float interval = 0.2f;
    public CurvedPath path;
    private float spawnCd;
    public float ballSpawnT = 0.2f;
    private Vector3 ballSpawnPosition;
    private Vector3 ballSpawnDirection;

	// Use this for initialization
	void Start () {
        // The spawn point and path direction are sampled once, at ballSpawnT.
        ballSpawnPosition = path.GetPoint(ballSpawnT);
        ballSpawnDirection = path.GetDirection(ballSpawnT);
    }

    void Update() {
        if(IslandsManager.Instance.currentGameObject.isRunning) {
            // With no balls, the maximum distance forces an immediate spawn.
            float dist = float.MaxValue;
            if(ZumaLogic.Instance.currentBalls.Count > 0) {
                var ball = ZumaLogic.Instance.currentBalls[ZumaLogic.Instance.currentBalls.Count - 1];
                //Distance between spawn point and end of last ball along the flow of the path
                dist = Vector3.Dot(ball.transform.position - ballSpawnPosition, ballSpawnDirection);
            }
            if(dist >= ZumaLogic.Instance.ballRadius * 2) {
                SpawnNextBall();
                //Wait for the corresponding time depending on speed
                spawnCd = ZumaLogic.Instance.ballRadius * 2 / ZumaLogic.Instance.GetBallSpeed();
            }
        }
    }

    

    public ZumaBall GetRandomBall() {
        return balls[Random.Range(0, balls.Length)];
    }

    //Data- SPAWN A BALL
    private void SpawnNextBall() {
        ExecuteSpawn(GetRandomBall());
    }

    void ExecuteSpawn(ZumaBall ball) {
        // The ball is created at the path start, then moved to ballSpawnT before ZumaLogic
        // registers it as the newest ball.
        var b = Instantiate(ball, path.GetPoint(0), Quaternion.identity);
        var logic = b.GetComponent<MoveAlongPath>();
        logic.path = path;
        logic.currentT = ballSpawnT;
        logic.ForceUpdatePosition();
        ZumaLogic.Instance.OnBallSpawned(b);
    }
}
