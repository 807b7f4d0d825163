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
    /// <summary>
    /// Shows the message with its {0}, {1}… filled from parameters, when the message text takes
    /// parameters (a ParametrizedTranslateText); null parameters keep the ones it has. Calls
    /// without parameters go to the Show above.
    /// </summary>
    public void Show(string messageEntry, string actionEntry = null, params string[] parameters) {
        var parametrized = message as ParametrizedTranslateText;
        if (parametrized != null && parameters != null) {
            parametrized.parameters = parameters;
        }
        Show(messageEntry, actionEntry);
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
