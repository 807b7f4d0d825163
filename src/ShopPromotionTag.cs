/*
 * Shows a discount tag for promoted shop products. System products compare their quantity with the
 * base product's. Game products compare prices and also swap the normal price display for the old
 * and new prices.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPromotionTag : MonoBehaviour 
{
    public GameObject normalPriceObject;
    public ParametrizedTranslateText discountText;
    public Text oldPrice;
    public Text newPrice;

    public void Initialize(ShopManager.SystemProduct product)
    {
        var isActive = product.HasPromotion;
        gameObject.SetActive(isActive);
        if (isActive)
        {
            var baseProduct = product.BaseProduct;
            discountText.entry = "system_discount";
            discountText.parameters[0] = CalculateDiscount(product.quantity, baseProduct.quantity).ToString();
            discountText.TranslationChanged();
        }
    }

    public void Initialize(ShopManager.GameProduct product)
    {
        var isActive = product.HasPromotion;
        gameObject.SetActive(isActive);
        normalPriceObject.SetActive(!isActive);
        if (isActive)
        {
            var baseProduct = product.BaseProduct;
            oldPrice.text = baseProduct.price.ToString();
            newPrice.text = product.price.ToString();
            discountText.entry = "game_discount";
            discountText.parameters[0] = CalculateDiscount(product.price, baseProduct.price).ToString();
            discountText.TranslationChanged();
        }
    }

    private int CalculateDiscount(int newValue, int oldValue)
    {
        // Below the old value this gives the percent cut, e.g. 75 against 100 gives 25; otherwise
        // it gives the percent gain, e.g. 150 against 100 gives 50; both are rounded down.
        if (newValue < oldValue)
        {
            return Mathf.FloorToInt(100.0f * ((float) (oldValue - newValue)/oldValue));
        }
        else
        {
            return Mathf.FloorToInt(100.0f * ((float)(newValue) / oldValue - 1.0f));
        }
    }
}
