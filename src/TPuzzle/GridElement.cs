/*
 * A cell of a target shape. It counts trigger overlaps with movable pieces whose Index equals its
 * ElementIndex and reports Covered while that count is above zero. Reset zeroes the count.
 */
using UnityEngine;

namespace TPuzzle
{
	public class GridElement : MonoBehaviour {
		
		public bool Covered
		{
			get { return coveringItemsCount > 0;}
		}
		
		private int coveringItemsCount = 0;
		[Range(1, 4)]
		public int ElementIndex = 1; 
		
		void OnTriggerEnter2D(Collider2D col)
		{
			if(col.gameObject.layer == LayerMask.NameToLayer("TpuzzleElement") && (col.gameObject.GetComponent<MovableElement>().Index==ElementIndex))
				coveringItemsCount++;
		}
		
		void OnTriggerExit2D(Collider2D col)
		{
			if(col.gameObject.layer == LayerMask.NameToLayer("TpuzzleElement") && (col.gameObject.GetComponent<MovableElement>().Index==ElementIndex))
				coveringItemsCount--;
		}
		
		public void Reset()
		{
			coveringItemsCount = 0;
		}
	}	
}
