/*
 * One purchasable item in a shop list. Start fills the credits text and shows "..." as the price.
 * Update then polls each frame until a price string is available and writes it once. selected and
 * deselected play scale tweens on the item and show or hide its direct-buy button, using argument
 * tables built once by init.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class IAPItem : MonoBehaviour
{
    public IAPIds itemId;
    public Text priceText;
    public Image iapIcon;

    [Header("Optional")]
    public Text creditsText;
    public Text countText;
    public Button selectButton;
    public Button directBuyButton;

    private IAPSpecs _specs;

    bool _priceSet;
    bool _initDone;
    Hashtable _scaleOneArgs;
    Hashtable _scaleUpArgs;
    Hashtable _scaleDownArgs;

    // Use this for initialization
    void Start()
    {
        _specs = ListConfig<IAPSpecs, IAPIds>.getSpecs(itemId);

        if (creditsText)
        {
            if (_specs.coins > 0)
            {
                creditsText.text = Utils.formatThousands(_specs.coins);
            }
            else
            {
                // Items without coins show their localized name instead of a number.
                creditsText.text = Localizer.Instance.getLocalizedText(_specs.name);
            }
        }

        priceText.text = "...";

        init();
    }

    void init()
    {
        // Guarded so that selected or deselected, which may run before Start, can build the tween
        // tables on demand, and repeat calls do nothing.
        if (_initDone)
            return;

        _initDone = true;

        _scaleOneArgs = new Hashtable
        {
            {"easeType", iTween.EaseType.easeOutSine},
            {"scale", new Vector3(1f ,1f , 1f)},
            {"time", 0.25f},
            {"islocal", true},
            {"delay", 0.02f}
        };
        _scaleUpArgs = new Hashtable()
        {
            {"easeType", iTween.EaseType.easeOutSine},
            {"scale", new Vector3(1.1f ,1.1f , 1.1f)},
            {"time", 0.075f},
            {"islocal", true},
            {"delay", 0.02f}
        };
        _scaleDownArgs = new Hashtable()
        {
            {"easeType", iTween.EaseType.easeOutSine},
            {"scale", new Vector3(0.8f ,0.8f , 0.8f)},
            {"time", 0.1f},
            {"islocal", true},
            {"delay", 0.02f}
        };
    }

    void Update()
    {
        if (!_priceSet)
        {
            if (itemId != IAPIds.IAP_VIDEO_AD_PACK)
            {
                // Until the specs report a price string, _priceSet stays false and this check runs
                // again every frame.
                if (_specs.getPriceString() != null)
                {
                    _priceSet = true;
                    priceText.text = _specs.getPriceString();
                }
            }
            else
            {
                // The video ad pack has no store price, so it shows a localized label and stops
                // polling at once.
                _priceSet = true;
                priceText.text = Localizer.text("COIN_SHOP_ADS"); //this is just a quick fix :P
            } 
        }
    }

    public void selected()
    {
        init();
        directBuyButton.gameObject.transform.localScale = Vector3.one;
        directBuyButton.gameObject.SetActive(true);
        iTween.ScaleFrom(directBuyButton.gameObject, _scaleDownArgs);
        iTween.ScaleTo(gameObject, _scaleUpArgs);
    }

    public void deselected()
    {
        init();
        // Stops only the item's scale tweens before easing back to normal size; the buy button is
        // hidden right after its tweens stop.
        iTween.Stop(gameObject, "scale");
        iTween.Stop(directBuyButton.gameObject);
        iTween.ScaleTo(gameObject, _scaleOneArgs);
        directBuyButton.gameObject.SetActive(false);
    }
}
