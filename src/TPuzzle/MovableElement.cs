/*
 * A puzzle piece driven by SendMessage calls. Move translates the parent, Rotate spins this
 * transform about z, and StopMoving and StopRotate snap to the grid and to 45° steps.
 * ScaleYourself mirrors the piece. Position lives on the parent, while rotation and scale live on
 * this transform, so each is set and reset on its own transform. RememberPosition stores the start
 * position that ResetPosition returns to, either at once or animated in Update.
 */
using UnityEngine;


namespace TPuzzle
{
	public class MovableElement : MonoBehaviour {
		
		public GameObject RotatingCircleSprite;			//显示选择框
		public GameObject MirrorSprite;                 //镜像控制sprite
		private bool isSelected = false;				//是否被选择
		
		private Vector3 myInitialPosition;
		
		bool resetPositionWithAnim = false;
		float resetTimer = 0;
		Vector3 myResetInitialPosition;
		Quaternion myResetInitialRotation;
		Vector3 myResetInitialScale;
		
		[Range(1,4)]
		public int Index = 1;
		
		void Update()
		{
			if(resetPositionWithAnim)
			{
				resetTimer+= Time.deltaTime;
				// Position lerps over one second, while rotation and scale reach their targets at
				// half a second because t is doubled. Lerp clamps t above 1, and the animation
				// ends once the timer passes 1.
				transform.parent.position = Vector3.Lerp(myResetInitialPosition, myInitialPosition, resetTimer);
				transform.rotation = Quaternion.Lerp(myResetInitialRotation, Quaternion.identity, resetTimer*2);
				transform.localScale = Vector3.Lerp(myResetInitialScale, Vector3.one, resetTimer*2);
				
				if(resetTimer>1f)
					resetPositionWithAnim = false;
			}
		}





		void Move(Vector3 moveVector)
		{
			moveVector.z = 0;
			transform.parent.Translate(moveVector, Space.World);
		}

		void Rotate(Vector3 rotateVector)
		{
			// The x and y drag deltas are summed into one z angle.
			rotateVector.z = rotateVector.x + rotateVector.y;
			rotateVector.x = 0;
			rotateVector.y = 0;
			transform.Rotate(rotateVector);
		}

		void StopRotate()
		{
			Vector3 currentEulerAngles = transform.eulerAngles;
			// Snaps to the nearest 45°: for example, 100° gives 2.22, which rounds to 2, so 90°.
			currentEulerAngles.z = Mathf.Round(currentEulerAngles.z/45)*45;
			transform.eulerAngles = currentEulerAngles;
			MinigameConfig.Instance.PlayRotateSound();
		}
		
		void StopMoving()
		{
			Vector3 currentPosition = transform.parent.position;
			
			// Each axis snaps to a multiple of GridSize: with 0.5, x = 1.3 gives 2.6, which rounds
			// to 3, so 1.5.
			currentPosition.x = Mathf.Round(currentPosition.x / MinigameConfig.Instance.GridSize) * MinigameConfig.Instance.GridSize;
			currentPosition.y = Mathf.Round(currentPosition.y / MinigameConfig.Instance.GridSize) * MinigameConfig.Instance.GridSize;
			currentPosition.z = Mathf.Round(currentPosition.z / MinigameConfig.Instance.GridSize) * MinigameConfig.Instance.GridSize;
			transform.parent.position = currentPosition;
		}
		
		void Select()
		{
			if(isSelected == true)
				return;

			RotatingCircleSprite.GetComponent<SpriteRenderer>().sortingOrder = 2;
			GetComponent<SpriteRenderer>().sortingOrder = 3;
            // Select moves the parent 2 units along -z and Unselect moves it back by +z. The
            // isSelected guards keep the pair balanced.
            transform.parent.Translate(Vector3.back * 2);

            if (RotatingCircleSprite != null)
				RotatingCircleSprite.SetActive(true);
			
			isSelected = true;
			
			MirrorSprite.SetActive(true);
		}
		
		void Unselect()
		{
			if(isSelected == false)
				return;

			RotatingCircleSprite.GetComponent<SpriteRenderer>().sortingOrder = -1;
			GetComponent<SpriteRenderer>().sortingOrder = 0;
            transform.parent.Translate(Vector3.forward * 2);

            if (RotatingCircleSprite != null)
				RotatingCircleSprite.SetActive(false);
			
			isSelected = false;
			
			MirrorSprite.SetActive(false);
		}
		
		void ScaleYourself()
		{
			Vector3 currentScale = transform.localScale;
			// Negating x scale mirrors the sprite, and z becomes 360 - z so the turn is mirrored
			// too; for example, 90° becomes 270°.
			currentScale.x = currentScale.x * (-1);
			transform.localScale = currentScale;

            Vector3 currentEulerAngles = transform.eulerAngles;
            currentEulerAngles.z = 360 - currentEulerAngles.z;
            transform.eulerAngles = currentEulerAngles;

            MinigameConfig.Instance.PlayFlipSound();
		}
		
		public void RememberPosition()
		{
			myInitialPosition = transform.parent.position;
		}
		
		public void ResetPosition(bool withAnim = false)
		{
			if(withAnim)
			{
				ResetPositionWithAnim();
				return;
			}
			transform.parent.position = myInitialPosition;
			transform.rotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}
		
		void ResetPositionWithAnim()
		{
			// The current pose is captured as the animation's start; Update then lerps it toward
			// the remembered pose.
			myResetInitialPosition = transform.parent.position;
			myResetInitialRotation = transform.rotation;
			myResetInitialScale = transform.localScale;
			resetTimer = 0;
			resetPositionWithAnim = true;
		}
	}
}
