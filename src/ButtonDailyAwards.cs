/*
 * Makes a sprite with a 2D collider behave like a UI button. Pressing the mouse darkens the sprite
 * to half grey. Releasing it calls Click, which plays the default click sound, restores full
 * colour and invokes onClick. The interactable flag blocks both steps and sets the resting tint
 * through SetInteractable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Put this thing on 2D sprite objects.
/// </summary>
[RequireComponent(typeof(Collider2D), typeof(SpriteRenderer))]
[DisallowMultipleComponent]
public class ButtonDailyAwards : MonoBehaviour {
    public Button.ButtonClickedEvent onClick;
    [SerializeField]
    private bool interactable = true;
    public bool Interactable {
        get {
            return this.interactable;
        }
        set
        {
            SetInteractable(value);
        }
    }

    /// <summary>
    /// Reapplies the serialized flag so the tint matches it from the first frame.
    /// </summary>
    public void Start() {
        SetInteractable(interactable);
    }

    private void OnMouseDown() {
        if (!interactable) return;
        SetColor(0.5f, 0.5f, 0.5f, 1f);
    }

    private void OnMouseUp() {
        Click();
    }

    public void SetInteractable(bool interactable) {
        this.interactable = interactable;
        float colorSet = interactable ? 1f : 0.2f;
        SetColor(colorSet, colorSet, colorSet, 1f);
    }

    private void SetColor(float r, float g, float b, float a) {
        this.GetComponent<SpriteRenderer>().color = new Color(r, g, b, a);
    }

    public void Click() {
        if (!interactable) return;
        UberManager.Instance.PlayUISound("clickDefault");
        SetColor(1f, 1f, 1f, 1f);
        if (onClick != null) onClick.Invoke();
    }
}
