/*
 * Spawns fireballs at the left or right edge in one of four horizontal lanes and retires them once
 * they cross the far edge. Each running frame, HandleFireballs removes at most one finished
 * fireball and then counts down spawnTimer. When the timer expires, a new interval is drawn from
 * the star bracket, lanes with room are listed with the side they may use, and SpawnFireball picks
 * one. currentFireballs and the four lane lists must stay in step, and each fireball's zone field
 * tells which lane list to remove it from.
 */
using UnityEngine;
using System.Collections.Generic;

public class SPL_FireballSpawner : MonoBehaviour {

	public SPL_GameController game;
	public ObjectsPool fireballsPool;
	public List<GameObject> currentFireballs;
	public BoxCollider2D boundsObject;
	List<GameObject> zone1fireballs;
	List<GameObject> zone2fireballs;
	List<GameObject> zone3fireballs;
	List<GameObject> zone4fireballs;
	float spawnTimer = 1.0f;
	float difficulty;
	bool firstFireball = true;

	void Start () {
		zone1fireballs = new List<GameObject> ();
		zone2fireballs = new List<GameObject> ();
		zone3fireballs = new List<GameObject> ();
		zone4fireballs = new List<GameObject> ();
		difficulty = IslandsManager.Instance.currentGameObject.GetDifficultyLerp (0.75f, 1.25f);
	}
	
	void Update () {
		if (IslandsManager.Instance.currentGameObject.isRunning) {
			HandleFireballs ();
		}
	}

	/// <summary>
	/// availableZones and side are parallel lists: side holds 0 for left, 1 for right or 2 for
	/// either, for the lane at the same index.
	/// </summary>
	void SpawnFireball (List<int> availableZones, List<int> side) {
		int leftOrRight = Random.Range (0, 2);
		float xPos = 0.0f;
		Vector3 rotatedScale = Vector3.zero;
		float scaleFactor = Random.Range (0.75f, 2.0f);
		int zone;
		float yPos = 0.0f;
		GameObject fireball = fireballsPool.Spawn ();
		fireball.GetComponent<SPL_Fireball> ().glow.Bounds = boundsObject.transform;
		// zone is first an index into both lists; side is read with it before it becomes the lane
		// number.
		zone = Random.Range (0, availableZones.Count);
		if (side [zone] == 0) {
			leftOrRight = 0;
		} else if (side [zone] == 1) {
			leftOrRight = 1;
		}
			
		// Left starts at x = -750 with positive scale and travels right; right starts at 750 with
		// mirrored scale and travels left, so the scale sign carries the direction.
		if (leftOrRight == 0) {
			xPos = -750.0f;
			rotatedScale = new Vector3 (1.0f, 1.0f, 1.0f);
		} else {
			xPos = 750.0f;
			rotatedScale = new Vector3 (-1.0f, 1.0f, 1.0f);
		}
		zone = availableZones [zone];
		// The first fireball of a run always uses lane 2 (y = -150) and, below, a fixed speed of
		// 7.
		if (firstFireball) {
			zone = 2;
		}
		if (zone == 1) {
			yPos = -350.0f;
			zone1fireballs.Add (fireball);
		} else if (zone == 2) {
			yPos = -150.0f;
			zone2fireballs.Add (fireball);
		} else if (zone == 3) {
			yPos = 50.0f;
			zone3fireballs.Add (fireball);
		} else {
			yPos = 250.0f;
			zone4fireballs.Add (fireball);
		}
		fireball.GetComponent<SPL_Fireball> ().zone = zone;
		fireball.transform.position = new Vector3 (xPos, yPos, 0.0f);
		fireball.transform.localScale = rotatedScale * scaleFactor;
		fireball.transform.parent = transform;
		// Speed range rises with the star count and is scaled by difficulty; e.g. at 1.2 stars and
		// difficulty 1 it is 7.0 to 8.5, which the fireball's speedfactor of 60 turns into 420 to
		// 510 units per second.
		if (game.Stars < 0.5f) {
			fireball.GetComponent<SPL_Fireball> ().speed = Random.Range (6.0f, 7.5f) * difficulty;
		} else if (game.Stars < 1.0f) {
			fireball.GetComponent<SPL_Fireball> ().speed = Random.Range (6.5f, 8.0f) * difficulty;
		} else if (game.Stars < 1.5f) {
			fireball.GetComponent<SPL_Fireball> ().speed = Random.Range (7.0f, 8.5f) * difficulty;
		} else if (game.Stars < 2.0f) {
			fireball.GetComponent<SPL_Fireball> ().speed = Random.Range (7.5f, 9.0f) * difficulty;
		} else if (game.Stars < 2.5f) {
			fireball.GetComponent<SPL_Fireball> ().speed = Random.Range (8.0f, 9.5f) * difficulty;
		} else if (game.Stars < 3.0f) {
			fireball.GetComponent<SPL_Fireball> ().speed = Random.Range (9.0f, 10.0f) * difficulty;
		} else {
			fireball.GetComponent<SPL_Fireball> ().speed = 11 * difficulty;
		}
		if (firstFireball) {
			fireball.GetComponent<SPL_Fireball> ().speed = 7.0f;
			firstFireball = false;
		}
		currentFireballs.Add (fireball);
	}

	void HandleFireballs () {
		if (currentFireballs.Count > 0) {
			foreach (GameObject fireball in currentFireballs) {
				// A fireball is finished once it passes the edge opposite its start.
				if (fireball.transform.localScale.x < 0.0f && fireball.transform.position.x < -750.0f) {
					fireball.SetActive (false);
					currentFireballs.Remove (fireball);
					if (fireball.GetComponent<SPL_Fireball> ().zone == 1) {
						zone1fireballs.Remove (fireball);
					} else if (fireball.GetComponent<SPL_Fireball> ().zone == 2) {
						zone2fireballs.Remove (fireball);
					} else if (fireball.GetComponent<SPL_Fireball> ().zone == 3) {
						zone3fireballs.Remove (fireball);
					} else {
						zone4fireballs.Remove (fireball);
					}
					// Stopping after one removal is required: changing currentFireballs inside
					// foreach would throw on the next iteration, so at most one fireball is
					// retired per frame.
					break;
				}
				if (fireball.transform.localScale.x > 0.0f && fireball.transform.position.x > 750.0f) {
					fireball.SetActive (false);
					currentFireballs.Remove (fireball);
					if (fireball.GetComponent<SPL_Fireball> ().zone == 1) {
						zone1fireballs.Remove (fireball);
					} else if (fireball.GetComponent<SPL_Fireball> ().zone == 2) {
						zone2fireballs.Remove (fireball);
					} else if (fireball.GetComponent<SPL_Fireball> ().zone == 3) {
						zone3fireballs.Remove (fireball);
					} else {
						zone4fireballs.Remove (fireball);
					}
					break;
				}
			}
		}
		if (spawnTimer > 0.0f) {
			spawnTimer -= Time.deltaTime;
		} else {
			// E.g. at 2.2 stars the next attempt comes 0.75 to 1.75 seconds later; the timer is
			// reset even if no lane turns out to be free.
			if (game.Stars < 0.5f) {
				spawnTimer = Random.Range (1.5f, 3.0f);
			} else if (game.Stars < 1.0f) {
				spawnTimer = Random.Range (1.0f, 2.5f);
			} else if (game.Stars < 1.5f) {
				spawnTimer = Random.Range (1.0f, 2.25f);
			} else if (game.Stars < 2.0f) {
				spawnTimer = Random.Range (1.0f, 2.0f);
			} else if (game.Stars < 2.5f) {
				spawnTimer = Random.Range (0.75f, 1.75f);
			} else if (game.Stars < 3.0f) {
				spawnTimer = Random.Range (0.75f, 1.5f);
			} else {
				spawnTimer = Random.Range (0.5f, 1.0f);
			}
			List<int> availableZones = new List<int> ();
			List<int> leftOrRight = new List<int> ();
			// An empty lane offers either side; a lane with one fireball offers only the side that
			// fireball started from (negative scale means it started right, giving side 1), so
			// both travel the same way; a lane with two is full.
			if (zone1fireballs.Count < 1) {
				availableZones.Add (1);
				leftOrRight.Add (2);
			} else if (zone1fireballs.Count < 2) {
				if (zone1fireballs [0].transform.localScale.x < 0.0f) {
					availableZones.Add (1);
					leftOrRight.Add (1);
				} else if (zone1fireballs [0].transform.localScale.x > 0.0f) {
					availableZones.Add (1);
					leftOrRight.Add (0);
				}
			}
			if (zone2fireballs.Count < 1) {
				availableZones.Add (2);
				leftOrRight.Add (2);
			} else if (zone2fireballs.Count < 2) {
				if (zone2fireballs [0].transform.localScale.x < 0.0f) {
					availableZones.Add (2);
					leftOrRight.Add (1);
				} else if (zone2fireballs [0].transform.localScale.x > 0.0f) {
					availableZones.Add (2);
					leftOrRight.Add (0);
				}
			}
			if (zone3fireballs.Count < 1) {
				availableZones.Add (3);
				leftOrRight.Add (2);
			} else if (zone3fireballs.Count < 2) {
				if (zone3fireballs [0].transform.localScale.x < 0.0f) {
					availableZones.Add (3);
					leftOrRight.Add (1);
				} else if (zone3fireballs [0].transform.localScale.x > 0.0f) {
					availableZones.Add (3);
					leftOrRight.Add (0);
				}
			}
			if (zone4fireballs.Count < 1) {
				availableZones.Add (4);
				leftOrRight.Add (2);
			} else if (zone4fireballs.Count < 2) {
				if (zone4fireballs [0].transform.localScale.x < 0.0f) {
					availableZones.Add (4);
					leftOrRight.Add (1);
				} else if (zone4fireballs [0].transform.localScale.x > 0.0f) {
					availableZones.Add (4);
					leftOrRight.Add (0);
				}
			}
			if (availableZones.Count > 0) {
				SpawnFireball (availableZones, leftOrRight);
			}
		}
	}

	/// <summary>
	/// Fades each tracked fireball through Disable rather than removing it at once, and drops them
	/// from all lists so HandleFireballs no longer sees them.
	/// </summary>
	public void HideAll () {
		zone1fireballs.Clear ();
		zone2fireballs.Clear ();
		zone3fireballs.Clear ();
		zone4fireballs.Clear ();
		foreach (GameObject fireball in currentFireballs) {
			fireball.GetComponent<SPL_Fireball> ().Disable ();
		}
		currentFireballs.Clear ();
	}

	/// <summary>
	/// restart also resets the spawn delay and the forced first fireball; with false those carry
	/// over.
	/// </summary>
	public void Reset (bool restart) {
		fireballsPool.KillAll (null);
		currentFireballs.Clear ();
		zone1fireballs.Clear ();
		zone2fireballs.Clear ();
		zone3fireballs.Clear ();
		zone4fireballs.Clear ();
		if (restart) {
			spawnTimer = 1.0f;
			firstFireball = true;
		}
	}
}
