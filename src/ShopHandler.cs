/*
 * Runs the shop: wires each IAPItem's buttons, shows physics objects for the selected item, and
 * slides an in-game shop panel in and out. Start spawns inactive rigidbodies for every IAPVisuals
 * entry. Each physics step, FixedUpdate makes each set fall in or rise away based on _selectedIap,
 * which selectIap sets. init builds the slide and dimmer tweens only when shopLiteBase is
 * assigned, and tweenIn, tweenOut and startPurchase depend on it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System;

[Serializable]
public class IAPVisuals
{
    /// <summary>
    /// counts[j] is how many copies of prefabs[j] to spawn, and the two arrays are indexed
    /// together.
    /// </summary>
    public int[] counts;
    public GameObject[] prefabs;
    /// <summary>
    /// Filled by ShopHandler.Start with getTotalCount bodies, in prefab order.
    /// </summary>
    [HideInInspector]
    public Rigidbody[] bodies;

    public int getTotalCount()
    {
        int totalCount = 0;
        for(int i=0; i<counts.Length; i++)
        {
            totalCount += counts[i];
        }
        return totalCount;
    }

    public void disable()
    {
        for(int i=0; i<bodies.Length; i++)
        {
            if(bodies[i] != null)
                bodies[i].gameObject.SetActive(false);
        }
    }

    public void moveIn()
    {
        for (int i = 0; i < bodies.Length; i++)
        {
            // Only inactive bodies are switched on, so bodies already falling keep their motion.
            if (!bodies[i].gameObject.activeSelf)
            {
                bodies[i].gameObject.SetActive(true);
            }
        }
    }

    public void moveUp()
    {
        for (int i = 0; i < bodies.Length; i++)
        {
            // Above y = 20 a body is parked inactive with zero velocity and a random spin for its
            // next appearance. Below that height it is pushed up with a force of 200 each call.
            if (bodies[i].transform.position.y > 20f)
            {
                bodies[i].gameObject.SetActive(false);
                bodies[i].velocity = Vector3.zero;
                bodies[i].angularVelocity = new Vector3(UnityEngine.Random.value * 5f, UnityEngine.Random.value * 5f, UnityEngine.Random.value * 5f);
            }
            else
                bodies[i].AddForce(Vector3.up * 200f);
        }
    }
}

public class ShopHandler : MonoBehaviour
{
    public IAPVisuals[] iapVisuals;
    public GameObject coinHolder;
    public bool removePreviousVisuals;
    public Text extraDescriptionText;
    public GameObject videoObject;


    [Header("Ingame Shop")]
    public GameObject shopLiteBase;
    public Image shopLiteDimmer;

    Hashtable _colorArgs;
    Hashtable _moveArgs;
    bool _initDone;
    Vector2 _shopBasePos;

    IAPItem[] _items;

    int _selectedIap;
    
	void Start()
	{
        _items = GetComponentsInChildren<IAPItem>();

        for (int i = 0; i < _items.Length; i++)
        {
            // The closures capture this per-iteration local. The loop variable i is shared, and by
            // the time of a click it would equal _items.Length.
            IAPItem item = _items[i];
            _items[i].selectButton.onClick.AddListener(() => selectIap(item));
            _items[i].directBuyButton.onClick.AddListener(() => startPurchase(item));
            _items[i].iapIcon.sprite = ListConfig<IAPSpecs, IAPIds>.getSpecs(_items[i].itemId).icon;
        }

        foreach (IAPVisuals visuals in iapVisuals)
        {
            int counter = 0;
            visuals.bodies = new Rigidbody[visuals.getTotalCount()];
            for (int j = 0; j < visuals.counts.Length; j++)
            {
                for (int k = 0; k < visuals.counts[j]; k++)
                {
                    // k % 5 and (k/5) % 5 lay copies on a 5×5 grid centred near the origin, and
                    // each further 25 copies plus each prefab index start one unit lower. For
                    // example, j = 0 and k = 27 gives (−0.5, 19, −2.5).
                    visuals.bodies[counter] =
                        (Instantiate(visuals.prefabs[j], new Vector3(-2.5f + (k % 5), 20 - j - k / 5 / 5, -2.5f + (k / 5 % 5)),
                            Quaternion.Euler(UnityEngine.Random.value * 360, UnityEngine.Random.value * 360, UnityEngine.Random.value * 360)) as GameObject).GetComponent<Rigidbody>();
                    visuals.bodies[counter].gameObject.SetActive(false);
                    visuals.bodies[counter].gameObject.transform.SetParent(coinHolder.transform, false);
                    // Random mass from 1 to 10 and a random particle seed make copies behave
                    // differently.
                    visuals.bodies[counter].mass = (UnityEngine.Random.value * 9) + 1;
                    var particles = visuals.bodies[counter].GetComponentInChildren<ParticleSystem>(); 
                    if(particles)
                    {
                        particles.randomSeed = (uint) (UnityEngine.Random.value * 10000f);
                        particles.Clear();
                    }

                    counter++;
                }
            }
        }

        if (videoObject)
        {
            setVideoAdState();
        }
        
	    _items[0].selected();
	    _items[0].deselected();
        // Afterwards no item is selected, so every visual set rises away.
        _selectedIap = -1;

        init();
	}

    void init()
    {
        // Initialises only when the in-game shop base exists, and leaves _initDone false
        // otherwise.
        if (!_initDone &&
#pragma warning disable 162
            shopLiteBase)
#pragma warning restore 162
        {
            _initDone = true;
            _shopBasePos = shopLiteBase.GetComponent<RectTransform>().anchoredPosition;

            _moveArgs = new Hashtable();
            _moveArgs.Add("easeType", iTween.EaseType.easeOutSine);
            // The slide offset is 0.55 of the base's height.
            _moveArgs.Add("y", shopLiteBase.GetComponent<RectTransform>().rect.height * 0.55f);
            _moveArgs.Add("isrect", true);
            _moveArgs.Add("movetopath", false);
            _moveArgs.Add("ignoretimescale", true);
            _moveArgs.Add("time", 0.4f);

            _colorArgs = new Hashtable();
            _colorArgs.Add("easeType", iTween.EaseType.easeOutSine);
            _colorArgs.Add("a", 0);
            _colorArgs.Add("ignoretimescale", true);
            _colorArgs.Add("time", 0.4f);
            _colorArgs.Add("includechildren", false);
        }
    }

    void FixedUpdate()
    {
        for(int i=0; i<iapVisuals.Length; i++)
        {
            // Visual i falls in when it is the selected index. It also falls in when it is at or
            // below the selection, the selection is not the last item and removePreviousVisuals is
            // off. With 5 items and index 2 selected, sets 0 to 2 fall. With the last item
            // selected only its own set falls, and with −1 every set rises.
            if ((_selectedIap >= i && _selectedIap < _items.Length - 1 && !removePreviousVisuals) || _selectedIap == i)
                iapVisuals[i].moveIn();
            else
                iapVisuals[i].moveUp();
        }
    }

    /// <summary>
    /// All bodies are hidden when the shop closes.
    /// </summary>
    void OnDisable()
    {
        for(int i=0; i<iapVisuals.Length; i++)
        {
            iapVisuals[i].disable();
        }
    }

    public void startPurchase(IAPItem item)
    {
        // The video pack is routed to watchVideo. Every purchase also closes the in-game panel
        // when one exists.
        if (item.itemId == IAPIds.IAP_VIDEO_AD_PACK)
        {
            watchVideo();
        }

        if (shopLiteBase)
        {
            tweenOut();
        }
    }


    #region Ingame

    public void toggle()
    {
        if (gameObject.activeInHierarchy)
        {
            tweenOut();
        }
        else
        {
            tweenIn();
        }
    }

    public void tweenIn()
    {
        init();
        gameObject.SetActive(true);

        // The dimmer's resting colour is half-transparent black, faded in from alpha 0.
        Color color = Color.black;
        color.a = 0.5f;
        shopLiteDimmer.color = color;
        iTween.ColorFrom(shopLiteDimmer.gameObject, _colorArgs);

        // The base is reset to its stored resting position before sliding in from the offset.
        shopLiteBase.GetComponent<RectTransform>().anchoredPosition = _shopBasePos;
        iTween.MoveFrom(shopLiteBase, _moveArgs);
    }

    public void tweenOut()
    {
        init();
        iTween.ColorTo(shopLiteDimmer.gameObject, _colorArgs);
        iTween.MoveTo(shopLiteBase, _moveArgs);
        StartCoroutine(hideShop());
    }

    IEnumerator hideShop()
    {
        // Deactivates the shop once the 0.4 s slide-out ends.
        yield return new WaitForSecondsRealtime((float)_moveArgs["time"]);
        gameObject.SetActive(false);
    }

    public void watchVideo()
    {
    }

    private void returnedFromAd()
    {
        // Grants the video pack's configured coins.
        GameData.Instance.addCoins(ListConfig<IAPSpecs, IAPIds>.getSpecs(IAPIds.IAP_VIDEO_AD_PACK).coins);
        setVideoAdState();
    }

    private void setVideoAdState()
    {
        videoObject.SetActive(false);

    }
    #endregion

    public void selectIap(IAPItem item)
    {

        // The previous item is deselected first. If item is not in _items, nothing is selected
        // afterwards, but _selectedIap keeps its old index.
        if (_selectedIap >= 0 && _selectedIap < _items.Length)
        {
            _items[_selectedIap].deselected();
        }
        for(int i=0; i<_items.Length; i++)
        {
            if(item == _items[i])
            {
                _selectedIap = i;
                _items[i].selected();
            }
        }

        if (extraDescriptionText != null)
        {
            var specs = ListConfig<IAPSpecs, IAPIds>.getSpecs(item.itemId);
        }
    }
}
