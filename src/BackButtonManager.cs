/*
 * Routes the Escape key to UI handlers in priority order. Each BackButtonHandler adds itself to
 * the manager reached through UberManager.Instance.BackManager when enabled, and removes itself
 * when disabled or destroyed. The manager keeps its list sorted from highest to lowest Priority.
 * When Escape is released, it invokes handlers in that order until one reports the press as
 * consumed. A handler either clicks its Button or, in the Ex subclass, raises a UnityEvent, and
 * CallResult turns that into the consumed flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BackButtonHandler : MonoBehaviour, IComparable<BackButtonHandler>
{
    public enum BackButtonHandlerResult
    {
        Handled,
        Unhandled,
        Custom
    }

    /// <summary>
    /// Higher values are tried first. Assigning the field directly does not reorder the manager's
    /// list; ChangePriority does.
    /// </summary>
    public int Priority;
    public BackButtonHandlerResult CallResult;
    /// <summary>
    /// Read only when CallResult is Custom, so it must be assigned in that case. It receives the
    /// handler and whether an action ran, and returns whether the press is consumed.
    /// </summary>
    public Func<BackButtonHandler, bool /*wasInvoked*/, bool /*result*/> CustomResultCallback;

    /// <summary>
    /// Makes Register and Unregister idempotent, so OnDisable followed by OnDestroy removes the
    /// handler only once.
    /// </summary>
    protected bool isRegistered;

    /// <summary>
    /// A missing or non-interactable Button on the same GameObject counts as not invoked.
    /// </summary>
    public virtual bool Invoke()
    {
        var button = GetComponent<Button>();
        bool invoked = false;
        if (button && button.interactable)
        {
            button.onClick.Invoke();
            invoked = true;
        }

        return GetResult(invoked);
    }

    public void ChangePriority(int newPriority)
    {
        Priority = newPriority;
        if (isRegistered)
            UberManager.Instance.BackManager.PriorityChanged();
    }

    /// <summary>
    /// Custom defers to the callback even when nothing ran. Otherwise the press is consumed only if
    /// something ran and CallResult is Handled. For example, an Unhandled handler that clicked its
    /// button returns false, so the next handler also runs.
    /// </summary>
    protected bool GetResult(bool wasInvoked)
    {
        if (CallResult == BackButtonHandlerResult.Custom)
            return CustomResultCallback(this, wasInvoked);

        if (wasInvoked)
        {
            switch (CallResult)
            {
                case BackButtonHandlerResult.Handled:
                    return true;
                case BackButtonHandlerResult.Unhandled:
                    return false;
            }
        }

        return false;
    }

    protected void OnEnable()
    {
        Register();
    }

    protected void OnDisable()
    {
        Unregister();
    }

    protected void OnDestroy()
    {
        Unregister();
    }

    public void Register()
    {
        if (!isRegistered)
        {
            isRegistered = true;
            UberManager.Instance.BackManager.RegisterHandler(this);
        }
    }

    public void Unregister()
    {
        if (isRegistered)
        {
            isRegistered = false;
            UberManager.Instance.BackManager.UnregisterHandler(this);
        }
    }

    public int CompareTo(BackButtonHandler other)
    {
        // Reversed comparison, so List.Sort orders by descending priority: 1 and 5 sort as 5, 1.
        return other.Priority.CompareTo(Priority);
    }
}

/// <summary>
/// Counts as invoked whenever the Handler event object exists, even if it has no listeners.
/// </summary>
public class BackButtonHandlerEx : BackButtonHandler
{
    public UnityEngine.Events.UnityEvent Handler;

    public override bool Invoke()
    {
        bool invoked = false;
        if (Handler != null)
        {
            Handler.Invoke();
            invoked = true;
        }

        return GetResult(invoked);
    }
}


public class BackButtonManager : MonoBehaviour
{
    private bool mDirty;
    /// <summary>
    /// Index 0 holds the highest priority and is tried first.
    /// </summary>
    private List<BackButtonHandler> mRegisteredHandlers = new List<BackButtonHandler>();

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && EventSystem.current != null)
        {
            int i = 0;
            bool processed = false;
            // Stops at the first handler that returns true.
            while (i < mRegisteredHandlers.Count && processed == false)
            {
                processed = mRegisteredHandlers[i++].Invoke();
            }
        }
    }

    /// <summary>
    /// Duplicates are ignored. The new handler goes before the first entry with a strictly lower
    /// priority, so equal priorities keep registration order. For example, in [5, 3] a new 4 lands
    /// at index 1 and a new 3 lands at the end.
    /// </summary>
    public void RegisterHandler(BackButtonHandler handler)
    {
        if (!mRegisteredHandlers.Contains(handler))
        {
            bool added = false;
            for (int i = 0; i < mRegisteredHandlers.Count && !added; i++)
            {
                if (mRegisteredHandlers[i].Priority < handler.Priority)
                {
                    mRegisteredHandlers.Insert(i, handler);
                    added = true;
                }
            }
            if (!added)
                mRegisteredHandlers.Add(handler);
        }
    }

    public void PriorityChanged()
    {
        mRegisteredHandlers.Sort();
    }

    public void UnregisterHandler(BackButtonHandler handler)
    {
        mRegisteredHandlers.Remove(handler);
    }
}
