/*
 * Runs a spike-wall minigame made of a fish, two rows of spike objects and a collectible candy.
 * Spikes 0–11 form the right row and 12–23 the left. HideSpikes lowers a whole row, ShowSpikes
 * raises a row except for one or two randomly placed gaps, and SpawnCandy places and enables the
 * candy. Start and RestartGame both lower both rows and put the candy in its start area;
 * RestartGame first raises every spike and finishes its stored tween. canHide0 and canHide12 are
 * cleared by ShowSpikes on one row and read by HideSpikes on the other, and they decide whether
 * spike 0 or 12 may be lowered.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class SPI_GameController : MonoBehaviour
{
	public SPI_Fish fish;
	/// <summary>
	/// Must hold at least 24 entries: HideSpikes and ShowSpikes index 0–11 as the right row and
	/// 12–23 as the left row directly.
	/// </summary>
	public List<SPI_Spike> spikes;
	/// <summary>
	/// RestartGame disables it, and SpawnCandy moves it and enables it again.
	/// </summary>
	public GameObject candy;

	/// <summary>
	/// Start registers the three sources with the minigame host using the Stop behaviour.
	/// </summary>
	public AudioSource spikesSound;
	public AudioClip showSpikesClip;
	public AudioClip hideSpikesClip;
	public AudioClip hideShowSpikesClip;
	public AudioSource fishSound;
	public AudioClip hitWallClip;
	public AudioClip hitSpikeClip;
	public AudioClip collectCandyClip;
	public AudioSource bumpSound;

	bool restart;

	/// <summary>
	/// While false, HideSpikes(true) leaves spike 0 up. ShowSpikes on the left row can clear it,
	/// and every ShowSpikes call and RestartGame set it back to true.
	/// </summary>
	public bool canHide0 = true;
	/// <summary>
	/// The same rule as canHide0, applied to spike 12 and cleared by ShowSpikes on the right row.
	/// </summary>
	public bool canHide12 = true;

	/// <summary>
	/// Registration comes first, then both rows are lowered, then the candy goes to a start spot.
	/// </summary>
	void Start()
	{
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (spikesSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (fishSound, Minigame.ManagedItemBehaviour.Stop);
		IslandsManager.Instance.currentGameObject.RegisterManagedItem (bumpSound, Minigame.ManagedItemBehaviour.Stop);

		// Both flags begin true, so every visible spike in both rows starts moving down.
		HideSpikes(true);
		HideSpikes(false);
		SpawnCandy (true);

	}

	/// <summary>
	/// Restores the start layout: candy off, fish reset, all spikes raised, then both rows lowered
	/// and the candy placed again.
	/// </summary>
	void RestartGame()
	{
		if (candy.activeSelf)
			candy.SetActive (false);

		restart = true;
		fish.Reset();
		foreach (SPI_Spike spike in spikes) {
			if (!spike.visible) {
				spike.transform.DOMove (spike.visiblePos, 0.5f);
				spike.visible = true;
			}
			// The hidden spikes above started a 0.5 s move up and are marked visible, so the
			// HideSpikes calls below treat them as up. Kill(true) completes the tween that
			// ShowSpikes last stored in MyTween, sending it to its end value, and then kills it.
			spike.MyTween.Kill (true);
		}

		// If either flag stayed cleared, spike 0 or 12 would stay up through the hides below.
		canHide0 = true;
		canHide12 = true;
		HideSpikes(true);
		HideSpikes(false);
		SpawnCandy (true);
	}

	/// <summary>
	/// Pausing and resuming go only to the fish.
	/// </summary>
	void PauseGame()
	{
		fish.OnPause ();
	}

	void ResumeGame()
	{
		fish.OnResume ();
	}

	/// <summary>
	/// Starts a 0.5 s move to hiddenPos for each visible spike in one row (true selects 0–11, false
	/// selects 12–23). The spike is marked hidden at once, so visible reflects the target position
	/// and not the tween's progress. Spikes that are already hidden are skipped.
	/// </summary>
	public void HideSpikes(bool right)
	{
		if (right) {
			for (int i = 0; i < 12; i++) {
				if (spikes [i].visible) {
					// The first spike of the row stays up while its flag is false. Example: after
					// ShowSpikes(true, …) clears canHide12, HideSpikes(false) lowers 13–23 and
					// leaves 12 up.
					if (i != 0 || (i == 0 && canHide0))
					{
						spikes[i].transform.DOMove (spikes[i].hiddenPos, 0.5f);
						spikes[i].visible = false;
					}
				}
			}
		} else {
			for (int i = 12; i <= 23; i++) {
				if (spikes [i].visible) {
					if (i != 12 || (i == 12 && canHide12))
					{
						spikes[i].transform.DOMove (spikes[i].hiddenPos, 0.5f);
						spikes[i].visible = false;
					}
				}
			}
		}
	}
	/// <summary>
	/// Raises the hidden spikes of one row, except for two gaps: toHide spikes around wPos and
	/// toHide2 spikes around hPos. Both positions are random, and the branches pick hPos so the
	/// gaps stay apart and inside the row. Spikes that are already up stay up. A pair with no
	/// branch in the raising loop raises nothing; toHide 4 with toHide2 1 is one such pair.
	/// </summary>
	public void ShowSpikes(bool right, int toHide, int toHide2)
	{
		// The flags are reset on every call, and the raising loop below may then clear the one for
		// the opposite row.
		canHide0 = true;
		canHide12 = true;

		if (right) {
			// The int overload of Random.Range excludes its max, so wPos is between 2 and 10.
			int wPos = Random.Range (2, 11);
			int hPos = 0;
			// top picks the side of the extra slot in an even-sized gap. In the (4,3) case with
			// top true, the gaps span wPos-1..wPos+2 and hPos-1..hPos+1; with top false, the first
			// gap spans wPos-2..wPos+1. For a 2-wide second gap, top true means hPos..hPos+1 and
			// false means hPos-1..hPos.
			bool top = false;

			// Example: wPos 3 is below 6, so hPos = Random.Range(8, 11), say 9, and top is true.
			// The loop then keeps 2–5 and 8–10 down and raises 0, 1, 6, 7 and 11 if they are
			// hidden. A wPos of 6 or 7 leaves no room above, so hPos is fixed at 2.
			if (toHide == 4 && toHide2 == 3) {
				if (wPos < 6) {
					hPos = Random.Range (wPos + 5, 11);
					top = true;
				} else if (wPos > 7) {
					hPos = Random.Range (2, wPos - 4);
					top = false;
				} else if (wPos == 6) {
					hPos = 2;
					top = true;
				} else if (wPos == 7) {
					hPos = 2;
					top = false;
				}
			} else if (toHide == 4 && toHide2 == 2) {
				if (wPos < 5) {
					hPos = Random.Range (wPos + 4, 11);
				} else if (wPos > 7) {
					hPos = Random.Range (2, wPos - 3);
				} else if (wPos == 5) {
					// Random.Range(0, 2) returns 0 or 1. That coin flip is stored in hPos before
					// hPos is overwritten with the real position.
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = 2;
					} else {
						hPos = Random.Range (9, 11);
						top = true;
					}
				} else {
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = Random.Range (2, 4);
					} else {
						hPos = 10;
						top = true;
					}
				} 
			} else if (toHide == 3 && toHide2 == 3) {
				// When wPos is 6, the coin flip sets hPos to 2 or 10, which gives a gap of 1–3 or
				// 9–11 beside 5–7.
				if (wPos < 6) {
					hPos = Random.Range (wPos + 4, 11);
				} else if (wPos > 6) {
					hPos = Random.Range (2, wPos - 3);
				} else { 
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = 2;
					} else {
						hPos = 10;
					}
				} 
			} else if (toHide == 3) {
				if (wPos < 5) {
					hPos = Random.Range (wPos + 3, 12);
					top = true;
				} else if (wPos > 7) {
					hPos = Random.Range (2, wPos - 2);
					top = false;
				} else {
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = Random.Range (2, wPos - 2);
						top = false;
					} else {
						hPos = Random.Range (wPos + 3, 12);
						top = true;
					}					
				} 
			} else if (toHide == 2) {
				if (wPos < 5) {
					hPos = Random.Range (wPos + 2, 12);
					top = true;
				} else if (wPos > 8) {
					hPos = Random.Range (2, wPos - 2);
					top = false;
				} else {
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = Random.Range (2, wPos - 2);
						top = false;
					} else {
						hPos = Random.Range (wPos + 2, 12);
						top = true;
					}					
				} 
			} else {
				if (wPos < 3) {
					hPos = Random.Range (wPos + 2, 12);
				} else if (wPos > 9) {
					hPos = Random.Range (1, wPos - 1);
				} else {
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = Random.Range (1, wPos - 1);
					} else {
						hPos = Random.Range (wPos + 2, 12);
					}
				}

			}

			// Every spike of the row goes through the same branch. The canHide12 tests do not use
			// i, so each pass sets the flag the same way. When spike 12 is up and a gap reaches
			// index 10 or 11, canHide12 is cleared, and a following HideSpikes(false) leaves spike
			// 12 up.
			for (int i = 0; i < 12; i++) {
				if (toHide2 == 3 && toHide == 4) {
					if (top) {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos + 2 && i != hPos && i != hPos - 1 && i != hPos + 1) {
							spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [12].visible) {
							if (wPos == 10 || hPos == 10) {
								if (canHide12) {
									canHide12 = false;
								}
							}
						} 
					} else {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos - 2 && i != hPos && i != hPos - 1 && i != hPos + 1) {
							spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [12].visible) {
							if (wPos == 10 || hPos == 10) {
								if (canHide12) {
									canHide12 = false;
								}
							}
						} 
					} 
				} else if (toHide2 == 2 && toHide == 4) {
					if (top) {
						if (wPos < 7) {
							if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos + 2 && i != hPos && i != hPos + 1) {
								spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
								spikes [i].visible = true;
							}
							if (spikes [12].visible) { 
								if (hPos == 10 || hPos == 11) {
									if (canHide12) {
										canHide12 = false;
									}
								}
							}
						} else {
							if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos - 2 && i != hPos && i != hPos + 1) {
								spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
								spikes [i].visible = true;
							}
							if (spikes [12].visible) {
								if (wPos == 10 || hPos == 10 || hPos == 11) {
									if (canHide12) {
										canHide12 = false;
									}
								}
							}							
						}
					} else {
						if (wPos < 7) {
							if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos + 2 && i != hPos && i != hPos - 1) {
								spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
								spikes [i].visible = true;
							}
							if (spikes [12].visible && hPos == 10) {
								if (canHide12) {
									canHide12 = false;
								}
							}
						} else {
							if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos - 2 && i != hPos && i != hPos - 1) {
								spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
								spikes [i].visible = true;
							}
							if (spikes [12].visible) {
								if (wPos == 10 || hPos == 10) {
									if (canHide12) {
										canHide12 = false;
									}
								}
							} 
						}
					}
				} else if (toHide2 == 3 && toHide == 3) {
					if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != hPos && i != hPos - 1 && i != hPos + 1) {
						spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
						spikes [i].visible = true;
					}
					if (spikes [12].visible) {
						if (wPos == 10 || hPos == 10) {
							if (canHide12) {
								canHide12 = false;
							}
						}
					} 
				} else if (toHide2 == 2 && toHide == 3) {
					if (top) {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != hPos && i != hPos + 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [12].visible) {
							if (wPos == 10 || hPos == 10 || hPos == 11) {
								if (canHide12) {
									canHide12 = false;
								}
							}
						} 
					} else {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != hPos && i != hPos - 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [12].visible) {
							if (wPos == 10 || hPos == 10) {
								if (canHide12) {
									canHide12 = false;
								}
							}
						} 
					}
				} else if (toHide2 == 1 && toHide == 3) {
					if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != hPos) {
						spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
						spikes [i].visible = true;
					}
					if (spikes [12].visible) {
						if (wPos == 10 || hPos == 11) {
							if (canHide12) {
								canHide12 = false;
							}
						}
					} 
				} else if (toHide2 == 2 && toHide == 2) {
					if (top) {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != hPos && i != hPos + 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [12].visible) {
							if (wPos == 10 || hPos == 10 || hPos == 11) {
								if (canHide12) {
									canHide12 = false;
								}
							}
						} 
					} else {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != hPos && i != hPos - 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [12].visible) {
							if (wPos == 10 || hPos == 10) {
								if (canHide12) {
									canHide12 = false;
								}
							}
						} 
					}
				} else if (toHide2 == 1 && toHide == 2) {
					if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != hPos) {
						spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
						spikes [i].visible = true;
					}
					if (spikes [12].visible) {
						if (wPos == 10 || hPos == 11) {
							if (canHide12) {
								canHide12 = false;
							}
						}
					} 
				} else if (toHide2 == 2 && toHide == 1) {
					if (top) {
						if (!spikes [i].visible && i != wPos && i != hPos && i != hPos + 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [12].visible) {
							if (wPos == 10 || hPos == 10 || hPos == 11) {
								if (canHide12) {
									canHide12 = false;
								}
							}
						} 
					} else {
						if (!spikes [i].visible && i != wPos && i != hPos && i != hPos - 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [12].visible) {
							if (wPos == 10 || hPos == 10) {
								if (canHide12) {
									canHide12 = false;
								}
							}
						} 
					}
				} else if (toHide2 == 1 && toHide == 1) {
					if (!spikes [i].visible && i != wPos && i != hPos ) {
						spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
						spikes [i].visible = true;
					}
					if (spikes [12].visible) {
						if (wPos == 10 || hPos == 11) {
							if (canHide12) {
								canHide12 = false;
							}
						}
					} 
				} else if (toHide == 1) {
					if (!spikes [i].visible && i != wPos ) {
						spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
						spikes [i].visible = true;
					}
					if (spikes [12].visible) {
						if (wPos == 10 || hPos == 11) {
							if (canHide12) {
								canHide12 = false;
							}
						}
					} 
				}
			}
		} else {
			// The left row mirrors the right with every index shifted by 12. wPos is between 14
			// and 22, and spike 0 with canHide0 takes the role that spike 12 plays on the right.
			int wPos = Random.Range (14, 23);
			int hPos = 0;
			bool top = false;

			if (toHide == 4 && toHide2 == 3) {
				if (wPos < 18) {
					hPos = Random.Range (wPos + 5, 23);
					top = true;
				} else if (wPos > 19) {
					hPos = Random.Range (14, wPos - 4);
					top = false;
				} else if (wPos == 18) {
					hPos = 14;
					top = true;
				} else if (wPos == 19) {
					hPos = 14;
					top = false;
				}
			} else if (toHide == 4 && toHide2 == 2) {
				if (wPos < 17) {
					hPos = Random.Range (wPos + 4, 23);
				} else if (wPos > 19) {
					hPos = Random.Range (14, wPos - 3);
				} else if (wPos == 17) {
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = 14;
					} else {
						hPos = Random.Range (21, 23);
						top = true;
					}
				} else {
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = Random.Range (14, 16);
					} else {
						hPos = 22;
						top = true;
					}
				} 
			} else if (toHide == 3 && toHide2 == 3) {
				if (wPos < 18) {
					hPos = Random.Range (wPos + 4, 23);
				} else if (wPos > 18) {
					hPos = Random.Range (14, wPos - 3);
				} else { 
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = 14;
					} else {
						hPos = 22;
					}
				} 
			} else if (toHide == 3) {
				if (wPos < 17) {
					hPos = Random.Range (wPos + 3, 23);
					top = true;
				} else if (wPos > 19) {
					hPos = Random.Range (14, wPos - 2);
					top = false;
				} else {
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = Random.Range (14, wPos - 2);
						top = false;
					} else {
						hPos = Random.Range (wPos + 3, 23);
						top = true;
					}					
				} 
			} else if (toHide == 2) {
				if (wPos < 17) {
					hPos = Random.Range (wPos + 2, 23);
					top = true;
				} else if (wPos > 20) {
					hPos = Random.Range (14, wPos - 2);
					top = false;
				} else {
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = Random.Range (14, wPos - 2);
						top = false;
					} else {
						hPos = Random.Range (wPos + 2, 23);
						top = true;
					}					
				} 
			} else {
				if (wPos < 15) {
					hPos = Random.Range (wPos + 2, 23);
				} else if (wPos > 21) {
					hPos = Random.Range (13, wPos - 1);
				} else {
					hPos = Random.Range (0, 2);
					if (hPos == 0) {
						hPos = Random.Range (13, wPos - 1);
					} else {
						hPos = Random.Range (wPos + 2, 23);
					}
				}

			}

			// The same gap rules as the right row apply to indices 12–23, and gaps reaching index
			// 22 clear canHide0 while spike 0 is up.
			for (int i = 12; i < 24; i++) {
				if (toHide2 == 3 && toHide == 4) {
					if (top) {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos + 2 && i != hPos && i != hPos - 1 && i != hPos + 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [0].visible) {
							if (wPos == 22 || hPos == 22) {
								if (canHide0) {
									canHide0 = false;
								}
							}
						} 
					} else {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos - 2 && i != hPos && i != hPos - 1 && i != hPos + 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [0].visible) {
							if (wPos == 22 || hPos == 22) {
								if (canHide0) {
									canHide0 = false;
								}
							}
						} 
					} 
				} else if (toHide2 == 2 & toHide == 4) {
					if (top) {
						if (wPos < 19) {
							if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos + 2 && i != hPos && i != hPos + 1) {
								spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
								spikes [i].visible = true;
							}
							if (spikes [0].visible) { 
								if (hPos == 22 || hPos == 21) {
									if (canHide0) {
										canHide0 = false;
									}
								}
							}
						} else {
							if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos - 2 && i != hPos && i != hPos + 1) {
								spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
								spikes [i].visible = true;
							}
							if (spikes [0].visible) {
								if (wPos == 22 || hPos == 22 || hPos == 21) {
									if (canHide0) {
										canHide0 = false;
									}
								}
							}							
						}
					} else {
						if (wPos < 19) {
							if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos + 2 && i != hPos && i != hPos - 1) {
								spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
								spikes [i].visible = true;
							}
							if (spikes [0].visible && hPos == 22 && canHide0) {
								canHide0 = false;
							}
						} else {
							if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != wPos - 2 && i != hPos && i != hPos - 1) {
								spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
								spikes [i].visible = true;
							}
							if (spikes [0].visible) {
								if (wPos == 22 || hPos == 22) {
									if (canHide0) {
										canHide0 = false;
									}
								}
							} 
						}
					}
				} else if (toHide2 == 3 && toHide == 3) {
					if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != hPos && i != hPos - 1 && i != hPos + 1) {
						spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
						spikes [i].visible = true;
					}
					if (spikes [0].visible) {
						if (wPos == 22 || hPos == 22) {
							if (canHide0) {
								canHide0 = false;
							}
						}
					} 
				} 
				// A second if chain starts here. Its pairs differ from the three above, so at most
				// one block runs for each spike.
				if (toHide2 == 2 && toHide == 3) {
					if (top) {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != hPos && i != hPos + 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [0].visible) {
							if (wPos == 22 || hPos == 22) {
								if (canHide0) {
									canHide0 = false;
								}
							}
						} 
					} else {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != hPos && i != hPos - 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [0].visible) {
							if (wPos == 22 || hPos == 22) {
								if (canHide0) {
									canHide0 = false;
								}
							}
						} 
					}
				} else if (toHide2 == 1 && toHide == 3) {
					if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != wPos + 1 && i != hPos) {
						spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
						spikes [i].visible = true;
					}
					if (spikes [0].visible) {
						if (wPos == 22 || hPos == 23) {
							if (canHide0) {
								canHide0 = false;
							}
						}
					} 
				} else if (toHide2 == 2 && toHide == 2) {
					if (top) {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != hPos && i != hPos + 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [0].visible) {
							if (wPos == 22 || hPos == 22 || hPos == 23) {
								if (canHide0) {
									canHide0 = false;
								}
							}
						} 
					} else {
						if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != hPos && i != hPos - 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [0].visible) {
							if (wPos == 22 || hPos == 22 || hPos == 23) {
								if (canHide0) {
									canHide0 = false;
								}
							}
						} 
					}
				} else if (toHide2 == 1 && toHide == 2) {
					if (!spikes [i].visible && i != wPos && i != wPos - 1 && i != hPos) {
						spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
						spikes [i].visible = true;
					}
					if (spikes [0].visible) {
						if (wPos == 22 || hPos == 22 || hPos == 23) {
							if (canHide0) {
								canHide0 = false;
							}
						}
					} 
				} else if (toHide2 == 2 && toHide == 1) {
					if (top) {
						if (!spikes [i].visible && i != wPos && i != hPos && i != hPos + 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [0].visible) {
							if (wPos == 22 || hPos == 22 || hPos == 23) {
								if (canHide0) {
									canHide0 = false;
								}
							}
						} 
					} else {
						if (!spikes [i].visible && i != wPos && i != hPos && i != hPos - 1) {
							spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
							spikes [i].visible = true;
						}
						if (spikes [0].visible) {
							if (wPos == 22 || hPos == 22 || hPos == 23) {
								if (canHide0) {
									canHide0 = false;
								}
							}
						} 
					}
				} else if (toHide2 == 1 && toHide == 1) {
					if (!spikes [i].visible && i != wPos && i != hPos ) {
						spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
						spikes [i].visible = true;
					}
					if (spikes [0].visible) {
						if (wPos == 22 || hPos == 22 || hPos == 23) {
							if (canHide0) {
								canHide0 = false;
							}
						}
					} 
				} else if (toHide == 1) {
					if (!spikes [i].visible && i != wPos ) {
						spikes [i].MyTween = spikes [i].transform.DOMove (spikes [i].visiblePos, 0.5f);
						spikes [i].visible = true;
					}
					if (spikes [0].visible) {
						if (wPos == 22 || hPos == 22 || hPos == 23) {
							if (canHide0) {
								canHide0 = false;
							}
						}
					} 
				}
			}
		}

	}


	/// <summary>
	/// With start true, x is 100–299 and y is -370–174, both ints from Random.Range. Otherwise the
	/// candy goes to a random point within 300 units of (0, -100), and the Vector2 conversion sets
	/// z to 0. The candy is enabled in both cases.
	/// </summary>
	public void SpawnCandy(bool start)
	{		
		if (start) {
			candy.transform.position = new Vector3 (Random.Range (100, 300), Random.Range (-370, 175), 0);
		} else {
			candy.transform.position = Random.insideUnitCircle * 300 + new Vector2(0, -100);
		}

		candy.SetActive(true);
	}
}
