using UnityEngine;

public class HintPopup : MonoBehaviour {
    public TranslateText message;
    public TranslateText actionText;
    public GameObject actionObject;

    /// <summary>
    /// False while any parent is inactive, even after Show activates this object.
    /// </summary>
    public bool IsVisible => gameObject.activeInHierarchy;

    public void Show(string messageEntry, string actionEntry = null) {
        message.entry = messageEntry;
        message.TranslationChanged();
        // A null or empty action entry hides the button.
        if (string.IsNullOrEmpty(actionEntry)) {
            actionObject.SetActive(false);
        }
        else {
            actionObject.SetActive(true);
            actionText.entry = actionEntry;
            actionText.TranslationChanged();
        }
        gameObject.SetActive(true);
    }
    public void Hide() {
        gameObject.SetActive(false);
    }

    public delegate void HintAction();
    public event HintAction OnAction;

    public void DoAction() {
        // Does nothing when no handler is subscribed.
        if (OnAction != null) 
            OnAction();
    }
}
