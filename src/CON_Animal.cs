/*
 * Data-only component holding an animal's partner, name, color, grid x and y, and its path of
 * tiles.
 */
using UnityEngine;
using System.Collections.Generic;

public class CON_Animal : MonoBehaviour {
	
	public CON_Animal toPair;
	public string animalName;
	public Color color;
	public List<CON_Tile> path;
	public int x;
	public int y;
}
