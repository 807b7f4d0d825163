/*
 * Modal message box run as a coroutine. It shows text, activates the child buttons named in a
 * flags value, sets their labels from translation entries, and waits until one is clicked or, if
 * allowed, the box is dismissed. The last value it yields is the clicked Buttons flag, or None
 * after a dismissal, so callers that step it manually read the result from Current.
 * ButtonsDescription holds the translation group and entry for each button type, and defaults are
 * used when none is passed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityQuery;
using System.Linq;

public class MessageBox : MonoBehaviour
{
    public enum ButtonType
    {
        Yes,
        No,
        OK,
    }

    [System.FlagsAttribute]
    public enum Buttons
    {
        /// <summary>
        /// One bit per ButtonType: Yes is 1, No is 2, OK is 4. None is 0, so a combination such as
        /// Yes | No (3) selects several buttons.
        /// </summary>
        Yes = 1 << (int)ButtonType.Yes,
        No = 1 << (int)ButtonType.No,
        OK = 1 << (int)ButtonType.OK,
        None = 0,
    }

    public class ButtonsDescription
    {
        public class Info
        {
            public ButtonType button;
            public string translationGroup;
            public string translationEntry;

            public Info(ButtonType button)
            {
                this.button = button;
                this.translationGroup = "common";
                // The default label entry is the lowercased enum name in the "common" group, such
                // as "yes" or "ok".
                this.translationEntry = button.ToString().ToLower();
            }
        }

        public Info[] buttonsInfo = { new Info(ButtonType.Yes), new Info(ButtonType.No), new Info(ButtonType.OK) };

        public void SetGroupAll(string translationGroup)
        {
            foreach (var info in buttonsInfo)
            {
                info.translationGroup = translationGroup;
            }
        }
        
        Info GetButton(ButtonType type)
        {
            // First throws if the type is absent; the array holds all three types unless it is
            // replaced.
            return buttonsInfo.First(b => b.button == type);
        }

        public void SetGroup(ButtonType type, string translationGroup)
        {
            var info = GetButton(type);
            info.translationGroup = translationGroup;
        }

        public void SetTranslation(ButtonType type, string translationGroup, string translationEntry)
        {
            var info = GetButton(type);
            info.translationGroup = translationGroup;
            info.translationEntry = translationEntry;
        }

        public void SetEntry(ButtonType type, string translationEntry)
        {
            var info = GetButton(type);
            info.translationEntry = translationEntry;
        }

        public void SetTranslateText(ButtonType type, TranslateText text)
        {
            var info = GetButton(type);
            text.entry = info.translationEntry;
            text.group = info.translationGroup;
            text.TranslationChanged();
        }
    }

    /// <summary>
    /// Shared by every box that passes no description. It is private, so nothing outside this class
    /// can change its defaults.
    /// </summary>
    private static readonly ButtonsDescription defaultButtonsDescription = new ButtonsDescription();

    public Text text;
    public Transform buttonsParent;
    public Button closeButton;

    Buttons clickedButton;
    bool dissmissed;
    
    public IEnumerator ShowMessageBox(string translationGroup, string translationEntry, Buttons buttons = Buttons.OK, bool allowDissmiss=false, ButtonsDescription buttonsDescription = null)
    {
        return ShowMessageBox(TranslationManager.Instance.GetTranslation(translationGroup, translationEntry), buttons, allowDissmiss, buttonsDescription);
    }

    public IEnumerator ShowMessageBox(string message, Buttons buttons = Buttons.OK, bool allowDissmiss=false, ButtonsDescription buttonsDescription = null)
    {
        dissmissed = false;
        clickedButton = Buttons.None;

        if (closeButton != null)
        {
            closeButton.interactable = allowDissmiss;
        }
        gameObject.SetActive(true);
        text.text = message;

        if (buttonsDescription == null)
        {
            buttonsDescription = defaultButtonsDescription;
        }

        foreach (var child in buttonsParent.gameObject.GetChildren())
        {
            // Children of buttonsParent must be named after a ButtonType, ignoring case; any other
            // name makes Parse throw.
            ButtonType btn = (ButtonType)System.Enum.Parse(typeof(ButtonType), child.name, true);
            Buttons btnButtons = (Buttons)(1 << (int)btn);
            // For buttons Yes | No (3), a child named "OK" maps to 4, and 3 & 4 is 0, so that
            // child is hidden.
            if ((buttons & btnButtons) != 0)
            {
                child.SetActive(true);
                Button resultButton = child.GetComponent<Button>();
                // Listeners are cleared first so that reused buttons don't pile up handlers from
                // earlier shows.
                resultButton.onClick.RemoveAllListeners();
                ConnectListener(resultButton, btnButtons);
                TranslateText translation = child.GetComponentInChildren<TranslateText>();
                if (translation != null)
                {
                    buttonsDescription.SetTranslateText(btn, translation);
                }
            }
            else
            {
                child.SetActive(false);
            }
        }

        // A dismissal ends the wait only when allowDissmiss is true; otherwise only a button click
        // does.
        while (clickedButton == Buttons.None && (!allowDissmiss || !dissmissed))
        {
            yield return null;
        }

        gameObject.SetActive(false);
        yield return clickedButton;
    }

    void ConnectListener(Button btn, Buttons value)
    {
        // Each listener captures its own value, so a click records that button's flag.
        btn.onClick.AddListener(() => { clickedButton = value; });
    }

    public void Dissmiss()
    {
        dissmissed = true;
    }
}
