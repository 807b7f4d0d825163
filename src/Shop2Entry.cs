/*
 * Fills one shop row from a product: the description text, the icon and, for gold-priced life
 * products, a price label. An optional promotion tag is given the same product.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class Shop2Entry : MonoBehaviour {
    public Image icon;
    public ParametrizedTranslateText description;
    public Text price;
    public Button buy;
    public ShopPromotionTag promotionTag;

    public void Initialize(ShopManager.GameProduct product, Sprite[] icons) {
        description.parameters = new [] { product.quantity.ToString() };
        SetDescription(product.item);
        SetIcon(product.icon, icons);
        price.text = product.price.ToString();
        if (promotionTag != null) promotionTag.Initialize(product);
    }

    public void Initialize(ShopManager.SystemProduct product, Sprite[] icons) {
        string priceString;
        // A store price string is used as given; otherwise the configured price gets a dollar
        // sign, e.g. 2 becomes 2$.
        if (!String.IsNullOrEmpty(product.storePrice)) {
            priceString = product.storePrice;
        } else {
            priceString = product.price.ToString() + "$";
        }
        description.parameters = new [] { priceString, product.quantity.ToString() };
        SetDescription(product.item);
        SetIcon(product.icon, icons);
        if (promotionTag != null) promotionTag.Initialize(product);
    }

    public void Initialize() {
    }

    private void SetDescription(string item) {
        // The translation key is the item name plus _text, e.g. gold becomes gold_text.
        description.entry = String.Format("{0}_text", item);
        description.TranslationChanged();
    }

    private void SetIcon(string icon, Sprite[] icons) {
        try {
            // First throws InvalidOperationException when no sprite has the name. The exception is
            // caught, and the icon keeps its current sprite.
            this.icon.sprite = (from sprite in icons where sprite.name == icon select sprite).First();
        } catch (InvalidOperationException) {
        }
    }
}
