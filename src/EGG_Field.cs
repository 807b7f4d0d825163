/*
 * Keeps one board cell in sync with the block it holds, works out which other cells lie around it,
 * and clears extra blocks that claim its id. While the current game is running, Update brings the
 * occupied flag into line with whether the assigned block exists and is active. FindNeighbors
 * compares the position of each cell in game.fields against offsets built from the controller's
 * tile and row spacing, and stores the matching cells' ids. It relies on game.fields being filled
 * and placed first. CheckBlocks works on game.currentBlocks and takes out one other block that
 * carries this cell's id.
 */
using UnityEngine;
using DG.Tweening;

public class EGG_Field : MonoBehaviour
{
	public bool occupied = false;
	public int id;
	public EGG_GameController game;
	public EGG_Block block;
	/// <summary>
	/// Each direction starts at 100, meaning not yet found. FindNeighbors writes a direction only
	/// while it still holds 100, so the first matching cell wins, and a direction with no cell
	/// nearby keeps 100.
	/// </summary>
	public int right = 100;
	public int left = 100;
	public int upRight = 100;
	public int upLeft = 100;
	public int upLeftLeft = 100;
	public int upRightRight = 100;
	public int upUp = 100;
	public int downLeft = 100;
	public int downRight = 100;
	public int downLeftLeft = 100;
	public int downRightRight = 100;
	public int downDown = 100;
	public int downDownRight = 100;
	public int downDownLeft = 100;
	public int rightRight = 100;

	void Start ()
	{
	}

	void Update ()
	{
		// The flag is corrected only while the game runs. Each branch handles one kind of mismatch
		// between the block reference and the occupied flag.
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			// The block was deactivated elsewhere, so the reference is dropped and the cell is
			// freed on the next frame.
			if (block != null && block.gameObject.activeSelf == false && occupied)
			{
				block = null;
				occupied = false;
			}
			else if (block != null && block.gameObject.activeSelf && occupied == false)
			{
				occupied = true;
			}
			else if (block == null && occupied)
			{
				occupied = false;
			}
		}
	
	}

	public void FindNeighbors ()
	{
		// Vector2.Distance uses only x and y, and the tolerance is 2 world units. For example,
		// with a cell at x 0 and tileOffsetX 1.5, a cell near x 1.5 at the same height becomes
		// right.
		foreach (var i in game.fields) {		
			//Direct NEighbors first
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x + game.tileOffsetX, transform.position.y, 0)) < 2 && right == 100) {
				right = i.GetComponent <EGG_Field> ().id; 
			}

			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x - game.tileOffsetX, transform.position.y, 0)) < 2 && left == 100) {
				left = i.GetComponent <EGG_Field> ().id; 
			}

			//Second Row Neighbors
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x - game.nextRowOffset, transform.position.y + game.tileOffsetY, 0)) < 2 && upLeft == 100) {
				upLeft = i.GetComponent <EGG_Field> ().id; 
			}
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x + game.nextRowOffset, transform.position.y + game.tileOffsetY, 0)) < 2 && upRight == 100) {
				upRight = i.GetComponent <EGG_Field> ().id; 
			}
			// The LeftLeft and RightRight diagonals move one extra tileOffsetX beyond the row
			// offset.
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x - game.nextRowOffset - game.tileOffsetX, transform.position.y + game.tileOffsetY, 0)) < 2 && upLeftLeft == 100) {
				upLeftLeft = i.GetComponent <EGG_Field> ().id; 
			}
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x + game.nextRowOffset + game.tileOffsetX, transform.position.y + game.tileOffsetY, 0)) < 2 && upRightRight == 100) {
				upRightRight = i.GetComponent <EGG_Field> ().id; 
			}
			// The upUp and downDown checks go two rows vertically with no horizontal shift.
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x, transform.position.y + game.tileOffsetY * 2, 0)) < 2 && upUp == 100) {
				upUp = i.GetComponent <EGG_Field> ().id; 
			}
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x - game.nextRowOffset, transform.position.y - game.tileOffsetY, 0)) < 2 && downLeft == 100) {
				downLeft = i.GetComponent <EGG_Field> ().id; 
			}
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x + game.nextRowOffset, transform.position.y - game.tileOffsetY, 0)) < 2 && downRight == 100) {
				downRight = i.GetComponent <EGG_Field> ().id; 
			}
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x - game.nextRowOffset - game.tileOffsetX, transform.position.y - game.tileOffsetY, 0)) < 2 && downLeftLeft == 100) {
				downLeftLeft = i.GetComponent <EGG_Field> ().id; 
			}
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x + game.nextRowOffset + game.tileOffsetX, transform.position.y - game.tileOffsetY, 0)) < 2 && downRightRight == 100) {
				downRightRight = i.GetComponent <EGG_Field> ().id; 
			}
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x, transform.position.y - game.tileOffsetY * 2, 0)) < 2 && downDown == 100) {
				downDown = i.GetComponent <EGG_Field> ().id; 
			}
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x + game.tileOffsetX, transform.position.y - game.tileOffsetY * 2, 0)) < 2 && downDownRight == 100) {
				downDownRight = i.GetComponent <EGG_Field> ().id; 
			}
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x - game.tileOffsetX, transform.position.y - game.tileOffsetY * 2, 0)) < 2 && downDownLeft == 100) {
				downDownLeft = i.GetComponent <EGG_Field> ().id; 
			}			
			if (Vector2.Distance (i.transform.position, new Vector3 (transform.position.x + game.tileOffsetX*2, transform.position.y, 0)) < 2 && rightRight == 100) {
				rightRight = i.GetComponent <EGG_Field> ().id; 
			}
		}
	}

	public void CheckBlocks ()
	{
		// Only the first block found with this cell's id and a different name is removed.
		foreach (var i in game.currentBlocks) {
			// This reads block.name, so block must be set. The cell's own block is kept because
			// its name matches.
			if (i.GetComponent<EGG_Block> ().id == id && i.name != block.name) {
				i.SetActive (false);
				game.currentBlocks.Remove (i);
				// Leaving the loop right after Remove stops enumeration over the changed list,
				// which would throw on the next step.
				break;
			}
		}		
	}
}
