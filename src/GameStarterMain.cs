using UnityEngine;
public class GameStarterMain : MonoBehaviour {
    public GameStarterWorker worker; /*добавить новый воркер ,если появится отдельный игровой объект , который будет добавлять какоето свое условие старта без ручного добавления к игровому объекту  */

    public static GameStarterMain Instance
    {
        get
        {
            return instance;
        }
    }

    private static GameStarterMain instance = null;

    void Awake()
    {
        // The last one to awake is the instance; OnDestroy clears it.
        instance = this;
    }

    void Start()
    {
        // Turning the worker on arms one tap-to-start check; it turns itself off after starting.
        worker.enabled = true;
    }

    void RestartGame()
    {
        worker.enabled = true;
    }

    public void OnDestroy()
    {
        instance = null;
    }
}
