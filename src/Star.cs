/*
 * Shows one of two sprites on the attached Image, chosen by the locked flag once at Start and
 * again whenever SetLocked changes it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Star : MonoBehaviour {
    public Sprite lockedSprite, unlockedSprite;
    private Image image;
    public bool locked = true;

    public void Awake() {
        // Cached in Awake, which runs before Start, so SetLocked can update the Image once this
        // object has woken, even before its Start.
        image = GetComponent<Image>();
    }

    public void Start() {
        SetImage();
    }

    public void SetLocked(bool isLocked) {
        locked = isLocked;
        SetImage();
    }

    private void SetImage() {
        image.sprite = locked ? lockedSprite : unlockedSprite;
    }
}
