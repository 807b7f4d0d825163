using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs one game: the board of fields in staggered rows, the shape of blocks that the player drags
/// from the spawn point onto the board, the rows that fill up and clear, and the end when the next
/// shape fits nowhere. Each block of a shape names its field by its posFromCenter, a direction of
/// EGG_Field ("center" is the field under the shape's centre).
/// </summary>
public class EGG_GameController : MonoBehaviour
{
	public List<EGG_Field> fields;
	public List<GameObject> currentBlocks;
	public List<GameObject> shapes;
	public Transform spawnPoint;
	public Transform blocksParent;
	public float tileOffsetX = 150;
	public float tileOffsetY = 130;
	public float nextRowOffset = 75;
	public int blockPoints = 10;
	public int rowPoints = 100;
	public AudioSource gameSound;
	public AudioClip placeClip;
	public AudioClip clearClip;

	private GameObject currentShape;
	private bool dragging;
	private Vector3 dragOffset;
	private int blocksCounter;

	void Start ()
	{
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (gameSound, Minigame.ManagedItemBehaviour.Stop);
		for (int i = 0; i < fields.Count; i++) {
			fields [i].id = i;
			fields [i].game = this;
		}
		foreach (EGG_Field field in fields) {
			field.FindNeighbors ();
		}
		SpawnShape ();
	}

	void Update ()
	{
		if (IslandsManager.Instance.currentGameObject.isRunning && currentShape != null) {
			HandleDrag ();
		}
	}

	void RestartGame ()
	{
		foreach (GameObject block in currentBlocks) {
			Destroy (block);
		}
		currentBlocks.Clear ();
		foreach (EGG_Field field in fields) {
			field.block = null;
			field.occupied = false;
		}
		Destroy (currentShape);
		dragging = false;
		SpawnShape ();
	}

	void HandleDrag ()
	{
		Vector3 pointer = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		pointer.z = 0;
		if (Input.GetMouseButtonDown (0) && !IslandsManager.Instance.currentGameObject.IsOverPauseButton ()) {
			// The shape is taken when the finger lands within a tile of its centre.
			if (Vector2.Distance (pointer, currentShape.transform.position) < tileOffsetX) {
				dragging = true;
				dragOffset = currentShape.transform.position - pointer;
			}
		}
		if (dragging && Input.GetMouseButton (0)) {
			currentShape.transform.position = pointer + dragOffset;
		}
		if (dragging && Input.GetMouseButtonUp (0)) {
			dragging = false;
			if (!Place (currentShape)) {
				currentShape.transform.position = spawnPoint.position;
			}
		}
	}

	/// <summary>
	/// The field of a direction from a field, or null where the board ends.
	/// </summary>
	EGG_Field Neighbor (EGG_Field field, string direction)
	{
		int id;
		switch (direction) {
		case "center": id = field.id; break;
		case "right": id = field.right; break;
		case "left": id = field.left; break;
		case "upRight": id = field.upRight; break;
		case "upLeft": id = field.upLeft; break;
		case "upLeftLeft": id = field.upLeftLeft; break;
		case "upRightRight": id = field.upRightRight; break;
		case "upUp": id = field.upUp; break;
		case "downLeft": id = field.downLeft; break;
		case "downRight": id = field.downRight; break;
		case "downLeftLeft": id = field.downLeftLeft; break;
		case "downRightRight": id = field.downRightRight; break;
		case "downDown": id = field.downDown; break;
		case "downDownRight": id = field.downDownRight; break;
		case "downDownLeft": id = field.downDownLeft; break;
		case "rightRight": id = field.rightRight; break;
		default: id = 100; break;
		}
		return id < fields.Count ? fields [id] : null;
	}

	/// <summary>
	/// The free fields that the shape's blocks would take with its centre on field, or null if one
	/// is off the board or taken.
	/// </summary>
	List<EGG_Field> Targets (GameObject shape, EGG_Field field)
	{
		List<EGG_Field> targets = new List<EGG_Field> ();
		foreach (EGG_Block block in shape.GetComponentsInChildren<EGG_Block> ()) {
			EGG_Field target = Neighbor (field, block.posFromCenter);
			if (target == null || target.occupied) {
				return null;
			}
			targets.Add (target);
		}
		return targets;
	}

	bool Place (GameObject shape)
	{
		EGG_Field nearest = null;
		foreach (EGG_Field field in fields) {
			if (Vector2.Distance (field.transform.position, shape.transform.position) < tileOffsetX / 2 &&
			    (nearest == null || Vector2.Distance (field.transform.position, shape.transform.position) < Vector2.Distance (nearest.transform.position, shape.transform.position))) {
				nearest = field;
			}
		}
		List<EGG_Field> targets = nearest == null ? null : Targets (shape, nearest);
		if (targets == null) {
			return false;
		}

		EGG_Block[] blocks = shape.GetComponentsInChildren<EGG_Block> ();
		for (int i = 0; i < blocks.Length; i++) {
			blocks [i].transform.SetParent (blocksParent);
			blocks [i].transform.position = targets [i].transform.position;
			blocks [i].id = targets [i].id;
			blocks [i].name = "block" + blocksCounter++;
			targets [i].block = blocks [i];
			targets [i].occupied = true;
			currentBlocks.Add (blocks [i].gameObject);
			targets [i].CheckBlocks ();
		}
		Destroy (shape);
		currentShape = null;
		IslandsManager.Instance.currentGameObject.ChangeScore (blockPoints * blocks.Length);
		gameSound.PlayOneShot (placeClip);

		ClearRows ();
		SpawnShape ();
		return true;
	}

	/// <summary>
	/// Clears every row (fields at the same height) whose fields all hold a block.
	/// </summary>
	void ClearRows ()
	{
		Dictionary<int, List<EGG_Field>> rows = new Dictionary<int, List<EGG_Field>> ();
		foreach (EGG_Field field in fields) {
			int row = Mathf.RoundToInt (field.transform.position.y / tileOffsetY);
			if (!rows.ContainsKey (row)) {
				rows [row] = new List<EGG_Field> ();
			}
			rows [row].Add (field);
		}
		foreach (List<EGG_Field> row in rows.Values) {
			if (row.TrueForAll (f => f.occupied)) {
				foreach (EGG_Field field in row) {
					currentBlocks.Remove (field.block.gameObject);
					field.block.gameObject.SetActive (false);
					field.block = null;
					field.occupied = false;
				}
				IslandsManager.Instance.currentGameObject.ChangeScore (rowPoints);
				gameSound.PlayOneShot (clearClip);
			}
		}
	}

	/// <summary>
	/// Puts a random shape at the spawn point; when it fits nowhere on the board the game is lost.
	/// </summary>
	void SpawnShape ()
	{
		currentShape = Instantiate (shapes [Random.Range (0, shapes.Count)], spawnPoint.position, Quaternion.identity);
		currentShape.transform.SetParent (transform);
		currentShape.SetActive (true);
		foreach (EGG_Block block in currentShape.GetComponentsInChildren<EGG_Block> ()) {
			block.justSpawned = true;
		}
		foreach (EGG_Field field in fields) {
			if (Targets (currentShape, field) != null) {
				return;
			}
		}
		IslandsManager.Instance.currentGameObject.EndGame (false);
	}
}
