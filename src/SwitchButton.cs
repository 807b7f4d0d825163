/*
 * Toggle switch control: a click flips IsOn, which swaps the background sprite, moves the handle
 * and raises onValueChanged with the new value.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class SwitchButton : MonoBehaviour, IPointerClickHandler {
    [Serializable]
    public class SwitchEvent : UnityEvent<bool> {}

    public Image backgroundImage;
    public Sprite onBackground;
    public Sprite offBackground;

    public RectTransform handle;

    [SerializeField] private bool isOn;
    public SwitchEvent onValueChanged;

    public bool IsOn {
        get { return isOn; }
        set {
            // Assigning the current value does nothing, so no event fires.
            if (isOn != value) {
                isOn = value;

                UpdateState();

                if (onValueChanged != null) {
                    onValueChanged.Invoke(isOn);
                }
            }
        }
    }

    public void Awake() {
        // Syncs the visuals with the serialized isOn, because the setter acts only on a change.
        UpdateState();
    }

    private void UpdateState() {
        backgroundImage.sprite = isOn ? onBackground : offBackground;

        var p = handle.anchoredPosition;
        var ancMax = handle.anchorMax;
        var ancMin = handle.anchorMin;

        var value = isOn ? 1.0f : 0.0f;

        // The handle is anchored at x 0 when off and x 1 when on. Mirroring the offset keeps it
        // the same distance inside the opposite edge, e.g. 20 from the left becomes -20 from the
        // right. The check stops repeated calls from flipping it back.
        if (ancMin.x != value) {
            handle.anchorMin = ancMin.SetX(value);
            handle.anchorMax = ancMax.SetX(value);
            handle.anchoredPosition = p.SetX(-p.x);
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        IsOn = !IsOn;
    }
}
