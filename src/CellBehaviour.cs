/*
 * Turns the cell's Animator on when it wakes, starts or is enabled. It reports to the director
 * whenever it becomes visible, and reports leaving view only while the current island game is
 * running.
 */
using UnityEngine;
using CellGame;

public class CellBehaviour : MonoBehaviour {

	public Cell cell;

	public  CellDirector director;
	public AudioClip cellsound;
	public string name;

	private Animator animator;

	public void Awake()
	{
        animator = GetComponent<Animator>();
    }

	public void Start()
	{
        animator.enabled = true;
    }

	public void OnEnable()
	{
		ResumeGame ();
	}

	private void PauseGame()
	{
        animator.enabled = false;
    }

	private void ResumeGame()
	{
        animator.enabled = true;
    }

	private void RestartGame() {
        animator.enabled = true;
    }

	private void EndGame() {
		PauseGame();
	}

	private void OnBecameVisible() {
        // Unlike leaving view, this has no running check.
        director.ManageCellSounds(this,true);
    }
	
	private void OnBecameInvisible() {
		if(IslandsManager.Instance.currentGameObject.isRunning) {
			director.ManageCellSounds(this,false);
		}
	}
}
