/*
 * Stocks the shelf: InitData walks the shelf's children and, for each one named with "polka",
 * spawns food from the pool at that child's index. The food is placed half a sprite width right
 * and a quarter height up from the slot, parented to it, activated and initialised. id counts
 * every child, so pool order follows child order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class BR_Shelf : MonoBehaviour
{
		public List<ObjectsPool> foodSpawner;
		private int counter;
		private int id;
		internal GameObject foodToActive;
		private GameObject newFood;
		// Use this for initialization
		void Start ()
		{
			
		}

		internal void InitData()
		{
			id = 0;
			foreach (Transform polka in this.transform)
			{
				if (polka.name.Contains("polka"))
				{
					counter = 0;

					if (counter == 0)
					{
						newFood = foodSpawner[id].Spawn();
						newFood.transform.position = new Vector2(polka.transform.position.x + polka.GetComponent<SpriteRenderer>().sprite.bounds.size.x / 2,
							polka.transform.position.y + polka.GetComponent<SpriteRenderer>().bounds.size.y / 4);
						newFood.transform.SetParent(polka);
						newFood.SetActive(true);
						newFood.GetComponent<BR_Food>().InitData();
						
					}
				}
				id += 1;
			}
		}

		private void Update()
		{
		}

		internal void SetNewFood()
		{
			id = 0;
			foreach (Transform polka in this.transform)
			{
				if (polka.name.Contains("polka"))
				{
					if (polka.transform.childCount == 0)
					{
						counter = 0;
					}
				}

				id += 1;
			}
		}
}
