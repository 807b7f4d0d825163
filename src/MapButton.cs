/*
 * Lets a drag that begins on a map button scroll the parent ScrollRect. A non-interactable button
 * hands the drag over at once; an interactable one keeps it until the pointer leaves the button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MapButton : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerExitHandler
{
	private float moveOffset; // Distance that button was moved.
	private ScrollRect mapScrollRect; // Reference to map scroll.
	/// <summary>
	/// 0 when idle, 1 while the button holds the drag, 2 once the drag is forwarded to the scroll.
	/// </summary>
	private int onDrag;

	void Start()
	{
		SetReconnected();
	}

	/// <summary>
	/// Call this again after the button ends up under a different ScrollRect.
	/// </summary>
	public void SetReconnected()
	{
		mapScrollRect = GetComponentInParent<ScrollRect>();
	}

	// Realized due to fast mouse moves
    public void OnBeginDrag(PointerEventData eventData)
    {
		if (!GetComponent<Button>().interactable)
		{
			onDrag = 2;
			mapScrollRect.OnBeginDrag(eventData);
		}
		else
		{
			onDrag = 1;
		}

		eventData.Use();
		moveOffset = 0; // Reset button offset
    }

	public void OnEndDrag(PointerEventData eventData)
    {
		onDrag = 0;
		mapScrollRect.OnEndDrag(eventData);
		moveOffset = 0; // Reset button offset
    }

    public void OnDrag(PointerEventData eventData)
    {
		moveOffset += eventData.delta.y;

		if (onDrag == 2)
		{
			mapScrollRect.OnDrag(eventData);	
		}

		eventData.Use();
    }

	public void OnPointerExit(PointerEventData eventData)
	{
		if (onDrag == 1)
		{
			onDrag = 2;
			mapScrollRect.OnBeginDrag(eventData);	
		}
	}
}
