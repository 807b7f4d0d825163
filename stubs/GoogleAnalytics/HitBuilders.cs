// Stand-in for the Google Analytics v4 Unity plugin's hit builders (HitBuilder<T> and its event, timing, screen, item and transaction builders).
using System.Collections.Generic;

/// <summary>Custom dimensions and metrics shared by every hit; each setter returns the builder for chaining.</summary>
public abstract class HitBuilder<T> where T : HitBuilder<T>
{
    private readonly Dictionary<int, string> customDimensions = new Dictionary<int, string>();
    private readonly Dictionary<int, string> customMetrics = new Dictionary<int, string>();

    public T SetCustomDimension(int dimensionNumber, string value)
    {
        customDimensions[dimensionNumber] = value;
        return (T)this;
    }

    public Dictionary<int, string> GetCustomDimensions() { return customDimensions; }

    public T SetCustomMetric(int metricNumber, string value)
    {
        customMetrics[metricNumber] = value;
        return (T)this;
    }

    public Dictionary<int, string> GetCustomMetrics() { return customMetrics; }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    private string eventCategory = "";
    private string eventAction = "";
    private string eventLabel = "";
    private long eventValue;

    public string GetEventCategory() { return eventCategory; }
    public EventHitBuilder SetEventCategory(string eventCategory) { if (eventCategory != null) this.eventCategory = eventCategory; return this; }

    public string GetEventAction() { return eventAction; }
    public EventHitBuilder SetEventAction(string eventAction) { if (eventAction != null) this.eventAction = eventAction; return this; }

    public string GetEventLabel() { return eventLabel; }
    public EventHitBuilder SetEventLabel(string eventLabel) { if (eventLabel != null) this.eventLabel = eventLabel; return this; }

    public long GetEventValue() { return eventValue; }
    public EventHitBuilder SetEventValue(long eventValue) { this.eventValue = eventValue; return this; }
}

public class TimingHitBuilder : HitBuilder<TimingHitBuilder>
{
    private string timingCategory = "";
    private long timingInterval;
    private string timingName = "";
    private string timingLabel = "";

    public string GetTimingCategory() { return timingCategory; }
    public TimingHitBuilder SetTimingCategory(string timingCategory) { if (timingCategory != null) this.timingCategory = timingCategory; return this; }

    public long GetTimingInterval() { return timingInterval; }
    public TimingHitBuilder SetTimingInterval(long timingInterval) { this.timingInterval = timingInterval; return this; }

    public string GetTimingName() { return timingName; }
    public TimingHitBuilder SetTimingName(string timingName) { if (timingName != null) this.timingName = timingName; return this; }

    public string GetTimingLabel() { return timingLabel; }
    public TimingHitBuilder SetTimingLabel(string timingLabel) { if (timingLabel != null) this.timingLabel = timingLabel; return this; }
}

/// <summary>A screen view, made by LogScreen(title).</summary>
public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
    private string screenName = "";

    public string GetScreenName() { return screenName; }
    public AppViewHitBuilder SetScreenName(string screenName) { if (screenName != null) this.screenName = screenName; return this; }
}

/// <summary>One bought item of a transaction, made by LogItem.</summary>
public class ItemHitBuilder : HitBuilder<ItemHitBuilder>
{
    private string transactionID = "";
    private string name = "";
    private string SKU = "";
    private string category = "";
    private double price;
    private long quantity;
    private string currencyCode = "";

    public string GetTransactionID() { return transactionID; }
    public ItemHitBuilder SetTransactionID(string transactionID) { if (transactionID != null) this.transactionID = transactionID; return this; }

    public string GetName() { return name; }
    public ItemHitBuilder SetName(string name) { if (name != null) this.name = name; return this; }

    public string GetSKU() { return SKU; }
    public ItemHitBuilder SetSKU(string SKU) { if (SKU != null) this.SKU = SKU; return this; }

    public string GetCategory() { return category; }
    public ItemHitBuilder SetCategory(string category) { if (category != null) this.category = category; return this; }

    public double GetPrice() { return price; }
    public ItemHitBuilder SetPrice(double price) { this.price = price; return this; }

    public long GetQuantity() { return quantity; }
    public ItemHitBuilder SetQuantity(long quantity) { this.quantity = quantity; return this; }

    public string GetCurrencyCode() { return currencyCode; }
    public ItemHitBuilder SetCurrencyCode(string currencyCode) { if (currencyCode != null) this.currencyCode = currencyCode; return this; }
}

/// <summary>A whole purchase, made by LogTransaction.</summary>
public class TransactionHitBuilder : HitBuilder<TransactionHitBuilder>
{
    private string transactionID = "";
    private string affiliation = "";
    private double revenue;
    private double tax;
    private double shipping;
    private string currencyCode = "";

    public string GetTransactionID() { return transactionID; }
    public TransactionHitBuilder SetTransactionID(string transactionID) { if (transactionID != null) this.transactionID = transactionID; return this; }

    public string GetAffiliation() { return affiliation; }
    public TransactionHitBuilder SetAffiliation(string affiliation) { if (affiliation != null) this.affiliation = affiliation; return this; }

    public double GetRevenue() { return revenue; }
    public TransactionHitBuilder SetRevenue(double revenue) { this.revenue = revenue; return this; }

    public double GetTax() { return tax; }
    public TransactionHitBuilder SetTax(double tax) { this.tax = tax; return this; }

    public double GetShipping() { return shipping; }
    public TransactionHitBuilder SetShipping(double shipping) { this.shipping = shipping; return this; }

    public string GetCurrencyCode() { return currencyCode; }
    public TransactionHitBuilder SetCurrencyCode(string currencyCode) { if (currencyCode != null) this.currencyCode = currencyCode; return this; }
}
