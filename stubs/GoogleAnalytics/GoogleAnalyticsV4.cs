// Stand-in for the Google Analytics v4 Unity plugin (GoogleAnalyticsV4): the scene's tracker object; hits are kept in SentHits, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tracker that the first scene holds. Its Awake makes it the instance (the first one alive
/// stays), its OnDestroy clears it, so with no tracker in the scene instance reads as null as in
/// Unity. Each Log call records its hit builder in SentHits; nothing leaves the machine.
/// </summary>
public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance = null;

    /// <summary>Every hit logged by any tracker, oldest first, as the builder that describes it
    /// (EventHitBuilder, TimingHitBuilder, AppViewHitBuilder, ItemHitBuilder, TransactionHitBuilder).
    /// A test reads or clears it.</summary>
    public static readonly List<object> SentHits = new List<object>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void OnDestroy()
    {
        if (ReferenceEquals(instance, this)) instance = null;
    }

    public void LogScreen(string title)
    {
        LogScreen(new AppViewHitBuilder().SetScreenName(title));
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        Record(builder);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        LogEvent(new EventHitBuilder()
            .SetEventCategory(eventCategory)
            .SetEventAction(eventAction)
            .SetEventLabel(eventLabel)
            .SetEventValue(value));
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Record(builder);
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        LogTiming(new TimingHitBuilder()
            .SetTimingCategory(timingCategory)
            .SetTimingInterval(timingInterval)
            .SetTimingName(timingName)
            .SetTimingLabel(timingLabel));
    }

    public void LogTiming(TimingHitBuilder builder)
    {
        Record(builder);
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode)
    {
        Record(new ItemHitBuilder()
            .SetTransactionID(transID)
            .SetName(name)
            .SetSKU(sku)
            .SetCategory(category)
            .SetPrice(price)
            .SetQuantity(quantity)
            .SetCurrencyCode(currencyCode));
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        Record(new TransactionHitBuilder()
            .SetTransactionID(transID)
            .SetAffiliation(affiliation)
            .SetRevenue(revenue)
            .SetTax(tax)
            .SetShipping(shipping)
            .SetCurrencyCode(currencyCode));
    }

    static void Record(object hit)
    {
        lock (SentHits) SentHits.Add(hit);
    }
}
