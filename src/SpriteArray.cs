using UnityEngine;

/// <summary>
/// Shows one of its sprites at a time on its SpriteRenderer, as a signal light shows its states.
/// Where a state has child data, the child renderer shows that state's child sprite at its offset
/// from this object.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteArray : MonoBehaviour
{
	public Sprite[] Sprites;
	public SpriteArrayChildData[] ChildData;
	public SpriteRenderer Child;

	public void SetSprite(int index)
	{
		GetComponent<SpriteRenderer>().sprite = Sprites[index];
		if (Child != null && ChildData != null && index < ChildData.Length)
		{
			Child.sprite = ChildData[index].ChildSprite;
			Child.transform.localPosition = ChildData[index].ParentOffset;
		}
	}
}
