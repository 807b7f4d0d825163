/*
 * Reads touches from TouchCreator and turns them into SendMessage calls on the selected piece. A
 * touch beginning on a piece selects it and starts a move, one on the rotation circle starts a
 * rotation, and one on the mirror sprite flips the piece. Each finger's action lives in the action
 * dictionary, keyed by fingerId, until that finger ends or cancels. Reset clears the dictionary
 * and unselects. Input is skipped while MinigameConfig.Instance.CanRandomNextShape is false, while
 * the shape is cleared, and while the minigame is not running.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

namespace TPuzzle
{
	public class InputManager : MonoBehaviour {
		
		public LayerMask shapesLayer;

		private Vector3 prevMousePosition = Vector3.zero;
		private Vector3 prevMousePositionRotation = Vector3.zero;
		/// <summary>
		/// True when no move drag is in progress; the next move touch then sets the drag origin.
		/// </summary>
		private bool wasUp = true;
		
		private GameObject currentSelected;
        /// <summary>
        /// Moved touches act only if a piece was selected at the end of the previous Update.
        /// </summary>
        private bool wasSelected = false;

        Dictionary<int, ActionEnum> action = new Dictionary<int, ActionEnum>();

        bool wasRunning = true;
        
		void Start()
		{

		// Reset runs whenever MinigameConfig raises OnShapeClear.
		MinigameConfig.Instance.OnShapeClear += Reset;			
		}

		void Update () {

		    if (MinigameConfig.Instance.CanRandomNextShape == false)
		        return;

            if (!IslandsManager.Instance.currentGameObject.isRunning)
		    {
		        wasUp = true;
		        // wasRunning limits Reset to the first non-running frame, so later paused frames
		        // do not resend Unselect.
		        if (wasRunning)
		        {
		            wasRunning = false;
                    Reset();
		        }
		        return;
		    }
		    wasRunning = true;
			
		    if (MinigameConfig.Instance.ShapeCleared)
		    {
		        wasUp = true;
		        return;
		    }


            IEnumerable<Touch> touches = TouchCreator.GetMultiplatformTouches();

			foreach(Touch touch in touches)
			{
				int fId = touch.fingerId;
				Vector3 inputPosition = Camera.main.ScreenToWorldPoint(touch.position);
				
				if (touch.phase == TouchPhase.Began)
			    {
				
					Ray ray = Camera.main.ScreenPointToRay(touch.position);
					RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 100,shapesLayer);
					
					if(hit.collider != null){
						
						LayerMask hittedObjectLayer = hit.collider.gameObject.layer;
						
						// A new piece can be picked only while no finger holds an action, so a
						// second finger cannot change the selection mid-gesture.
						if (hittedObjectLayer == LayerMask.NameToLayer("TpuzzleElement") && action.Count == 0)
		                {
							
							if(currentSelected != hit.collider.gameObject)
							{
								if(currentSelected != null)
									currentSelected.SendMessage("Unselect");
								hit.collider.gameObject.SendMessage("Select");
								currentSelected = hit.collider.gameObject;
							}
							
							// The drag origin is set only for the first move after a release. A
							// later finger joining the move keeps the current origin.
							if(wasUp)
							{
								wasUp = false;
								prevMousePosition = inputPosition;
							}
	                        action[fId] = ActionEnum.MOVING;
							GameObject.Find("Game").GetComponent<MinigameConfig>().PlayGetSound();
						}
		                else if (hittedObjectLayer == LayerMask.NameToLayer("TpuzzleCircle"))
		                {
							action[fId] = ActionEnum.ROTATING;
							prevMousePositionRotation = inputPosition;
						}
		                else if (hittedObjectLayer == LayerMask.NameToLayer("TpuzzleMirror"))
		                {
                            action[fId] = ActionEnum.MIRROR;
							// The flip is applied to the current piece immediately on touch begin;
							// later phases of this finger do nothing beyond its removal.
							currentSelected.SendMessage("ScaleYourself");
						}
						
					}
					else
                    if (action.Count == 0)
		            {
						if(currentSelected != null)
							currentSelected.SendMessage("Unselect");
						currentSelected = null;
					}
					

			    }
		        else if (action.ContainsKey(fId))
		        {
		            if (touch.phase == TouchPhase.Moved && currentSelected != null && wasSelected)
		            {
		                if (action[fId] == ActionEnum.ROTATING)
		                {
		                    Vector3 inputDelta = inputPosition - prevMousePositionRotation;
		                    // The delta's signs are flipped by quadrant around the piece, so a
		                    // circular drag turns it consistently. For example, dragging right
		                    // above the piece negates x, and Rotate turns that into a negative z
		                    // turn.
		                    if (inputPosition.y > currentSelected.transform.position.y)
		                    {
		                        inputDelta.x = inputDelta.x * -1;
		                    }
		                    if (inputPosition.x < currentSelected.transform.position.x)
		                    {
		                        inputDelta.y = inputDelta.y * (-1);
		                    }
		                    currentSelected.SendMessage("Rotate", inputDelta*MinigameConfig.Instance.ShapesRotateSpeed);

		                    prevMousePositionRotation = inputPosition;
		                }
		                else
		                if (action[fId] == ActionEnum.MOVING)
		                {
		                    // With several touches the move is skipped, but the origin is still
		                    // updated so the piece does not jump later.
		                    if (touches.Count() == 1)
		                    {
		                        Vector3 inputDelta = inputPosition - prevMousePosition;
		                        currentSelected.SendMessage("Move", inputDelta * MinigameConfig.Instance.ShapesMoveSpeed);
		                    }
		                    prevMousePosition = inputPosition;
		                }
		            }
		            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
		            {
		                if (currentSelected != null)
		                {
		                    if (action[fId] == ActionEnum.ROTATING)
		                    {
		                        currentSelected.SendMessage("StopRotate");
		                    }
		                    else
		                    if (action[fId] == ActionEnum.MOVING)
		                    {
		                        currentSelected.SendMessage("StopMoving");
								GameObject.Find("Game").GetComponent<MinigameConfig>().PlayRotateSound();
		                        wasUp = true;
		                    }
		                    
		                }
                        // The finger is removed even when no piece is selected, which frees the
                        // action dictionary for new selections.
                        action.Remove(fId);
	            	}
				}
			}
			
			wasSelected = currentSelected != null;
		}
		
		public void Reset()
		{
            action.Clear();
			if(currentSelected != null)
				currentSelected.SendMessage("Unselect");
			currentSelected = null;
		}
	}
}
