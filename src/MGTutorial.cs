/*
 * Drives a minigame tutorial panel. On Start it shows the Tutorial translation entry named after
 * the current game, filled with parameters from an optional provider. A click on a collider whose
 * name contains "character" wakes the character from its sleep animation. Hide plays the hide
 * animation, and IsOnAnim stays true until AnimationEnd is called.
 */
using UnityEngine;

using UnityEngine.UI;

public class MGTutorial : MonoBehaviour {

    public ParametrizedTranslateText Text;
    public TutorialMessageParametersProvider ParametersProvider;

    /// <summary>
    /// Shared empty array returned when no ParametersProvider is assigned, so the message gets no
    /// format arguments.
    /// </summary>
    private static string[] sNoParameters = new string[0];

    public bool IsOnAnim {
        get {
            return isOnAnim;
        }
    }

    private void Start()
    {
        SetTutorialMessage(TranslationManager.GetGroupName(TranslationManager.DefinedTranslationGropus.Tutorial),
                           IslandsManager.Instance.currentGame.name,
                           ParametersProvider != null ? ParametersProvider() : sDefaultParameterProvider());
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // An overlay canvas works in screen pixels, so the mouse position is used as it is;
            // otherwise it is converted to world space for the 2D raycast.
            Vector3 touchPos = IslandsManager.Instance.currentGameObject.GetComponent<Canvas>().renderMode == RenderMode.ScreenSpaceOverlay ?
                               Input.mousePosition : Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // A zero direction makes this a point test against colliders on the InputOnly layer
            // only.
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero, float.MaxValue, LayerMask.GetMask(new string[] { "InputOnly" }));

            if (hit.collider != null && hit.collider.name.Contains("character"))
            {
                // WakeUp is started only from SleepLoop, so clicks during any other state do not
                // restart an animation.
                if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("SleepLoop"))
                    GetComponent<Animator>().Play("WakeUp", 0, 0.0f);
            }
        }
    }

    public void SetTutorialMessage(string translationgroup, string entry, params string[] parameters)
    {
        Text.group = translationgroup;
        Text.entry = entry;
        Text.parameters = parameters;
        Text.TranslationChanged();
        //to scroll bac on top
        GetComponentInChildren<Scrollbar>().value = 1.0f;
    }


    private static string[] DefaultParameterProvider() {
        return sNoParameters;
    }

    private static TutorialMessageParametersProvider sDefaultParameterProvider =
        new TutorialMessageParametersProvider(DefaultParameterProvider);

    public void Hide()
    {
        isOnAnim = true;
        GetComponent<Animator>().Play("HideTutorial", 0, 0.0f);
    }

    public void AnimationEnd()
    {
        isOnAnim = false;
    }

    private bool isOnAnim = false;
}
