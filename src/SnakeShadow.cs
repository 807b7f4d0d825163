/*
 * Places the shadow opposite the part's facing within lightDirection. A part facing up puts the
 * shadow at +26 x, facing down at -26. This runs in LateUpdate, after parts are rotated.
 */
using UnityEngine;

	public class SnakeShadow : MonoBehaviour {

        public Vector2 lightDirection = new Vector2(26, 0);

		public void CopyFrom(SnakeShadow other) {
			lightDirection = other.lightDirection;
		}

		public void LateUpdate() {
			transform.localPosition = new Vector2(Mathf.Lerp(-lightDirection.x, lightDirection.x, ((1f + transform.up.y) / 2f)), Mathf.Lerp(-lightDirection.y, lightDirection.y, ((1f + transform.up.x) / 2f)));
		}
    }
