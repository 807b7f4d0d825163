/*
 * Shows a countdown board for the next island update and, when that time is known, cycles through
 * screenshots with fades. Start reads the optional time from NotificationsManager, shows the known
 * or unknown group, and only when a time exists picks a random screenshot and enters Display.
 * Update then counts timeToNextChange down and steps through FadeIn, Display and FadeOut in a
 * loop. Each new FadeIn advances the screenshot, and each Display refreshes the day count.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class ComingSoonBoard : MonoBehaviour
{
    public GameObject unknownTimeGroup;
    public GameObject knownTimeGroup;
    public SpriteRenderer screenshot;
    public ParametrizedTranslateTextMesh remainingTime;
    public SpriteRenderer[] screenIndicator;
    public Sprite activeScreenshot, inactiveScreenshot;
    public Sprite[] screenshots;
    [Time]
    public float singleScreenTime = 10, fadeTime = 1;

    private DateTime? nextIslandTime;
    private Tween screenshotsTween;
    private int currentScreenShot;
    private float timeToNextChange;
    private State currentState;

    public void Start()
    {
        this.nextIslandTime = NotificationsManager.Instance.NextIslandUpdate;
        var valueExists = this.nextIslandTime.HasValue;
        this.knownTimeGroup.SetActive(valueExists);
        this.unknownTimeGroup.SetActive(!valueExists);
        if(valueExists)
        {
            SetScreenShot(UnityEngine.Random.Range(0,this.screenshots.Length));
            SetState(State.Display);
        }

    }

    private void UpdateRemainingTime()
    {
        // CeilToInt rounds partial days up, so 1.2 days left shows 2 and 0.3 days left shows 1
        // with the singular entry.
        var days = Mathf.CeilToInt((float)(nextIslandTime.Value - DateTime.UtcNow).TotalDays);
        // Zero or negative means the update time has already passed.
        if(days <= 0)
        {
            this.remainingTime.entry = "coming_now";
        }
        else
        {
            this.remainingTime.entry = days == 1 ? "coming_time_s" : "coming_time_p";
        }
        this.remainingTime.parameters[0] = days.ToString();
        this.remainingTime.TranslationChanged();
    }

    private void SetState(State state)
    {
        this.currentState = state;
        // Adding rather than assigning carries any overshoot below zero into the next phase, so
        // the cycle does not drift over time.
        this.timeToNextChange += state == State.Display ? this.singleScreenTime : this.fadeTime;
        if(state == State.Display)
        {
            UpdateRemainingTime();
        }
    }

    public void Update()
    {
        if(this.nextIslandTime.HasValue)
        {
            this.timeToNextChange -= Time.deltaTime;
            switch(this.currentState)
            {
                case State.FadeIn:
                    // Alpha rises from 0 to 1 as timeToNextChange falls from fadeTime to 0, and
                    // FadeOut mirrors this.
                    this.screenshot.color = this.screenshot.color.SetA(Mathf.Clamp(1- timeToNextChange/fadeTime,0,1));
                    break;
                case State.Display:
                    break;
                case State.FadeOut:
                    this.screenshot.color = this.screenshot.color.SetA(Mathf.Clamp(timeToNextChange / fadeTime, 0f, 1));
                    break;
            }
            if (timeToNextChange < 0)
            {
                // Modulo by the enum's three values wraps FadeOut back to FadeIn.
                var newState = (State)(((int)this.currentState + 1)%(Enum.GetValues(typeof(State)).Length));
                if(newState == State.FadeIn)
                {
                    SetScreenShot((currentScreenShot + 1) % this.screenshots.Length);
                }
                SetState(newState);
            }
        }
    }

    public void ButtonClicked()
    {
        // A click opens the store only once the update time has passed.
        if (this.nextIslandTime.HasValue && DateTime.UtcNow >= this.nextIslandTime.Value)
        {
            Utils.OpenAppStore();
        }
    }

    private void SetScreenShot(int screen)
    {
        for(int i = 0; i < this.screenIndicator.Length; i++)
        {
            // Indicators match screenshots by index, so exactly one is active when the index is in
            // range.
            this.screenIndicator[i].sprite = screen == i ? this.activeScreenshot : this.inactiveScreenshot;
        }
        this.screenshot.sprite = this.screenshots[screen];
        this.currentScreenShot = screen;
    }

    private enum State {FadeIn, Display, FadeOut}
}
