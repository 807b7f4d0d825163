/*
 * Caches half the sprite's world height in Awake as Extent, used for spacing snake parts.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(SpriteRenderer))]
	public class FruitSnakePart : MonoBehaviour {
		private float extent;
		public void Awake() {
            extent = GetComponent<SpriteRenderer>().bounds.extents.y;
		}

		public float Extent {
			get { return extent; }
		}
	}
