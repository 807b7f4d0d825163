using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A check box made of two objects: the selected one is shown while Selected is true and the
/// other while it is false. A click flips it.
/// </summary>
[DisallowMultipleComponent]
public class ToggleObject : MonoBehaviour, IPointerClickHandler
{
    public GameObject selectedObject;
    public GameObject deselectedObject;

    [SerializeField] private bool selected;

    public bool Selected
    {
        get { return selected; }
        set
        {
            selected = value;
            UpdateState();
        }
    }

    /// <summary>
    /// Matches the objects to the serialized value before the first frame.
    /// </summary>
    public void Awake()
    {
        UpdateState();
    }

    private void UpdateState()
    {
        // Either object may be left unset in the scene; only the assigned ones follow the state.
        if (selectedObject != null)
        {
            selectedObject.SetActive(selected);
        }
        if (deselectedObject != null)
        {
            deselectedObject.SetActive(!selected);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Selected = !Selected;
    }
}
