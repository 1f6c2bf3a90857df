/*
 * Drives one free reward chest. Each frame it shows either a countdown or a ready prompt, and it
 * swaps the chest material when readiness flips. A click on a ready chest grants a random coin
 * amount, marks the slot opened and plays the opening sequence. That sequence turns and animates
 * the chest, counts the coins up in the bottom text and spawns physics coins, then shrinks the
 * chest to nothing and regrows it. IsOpening is set on this chest and on its FreeChestsHandler at
 * click time, but each is cleared at a different point, so the texts resume before the handler's
 * flag clears.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FreeChest : MonoBehaviour
{
    public FreeChestsHandler FreeChestsHandler;
    public SkinnedMeshRenderer MeshRenderer;
    public Text TopText;
    public Animation ChestAnimation;
    public Text BottomText;
    public GameObject BottomCoinImage;
    public GameObject CoinImage;
    public Transform CoinHolder;
    public int SlotIndex;

    [HideInInspector]
    public FreeChestData FreeChestData;

    private readonly float _scaleFactor = 4f;
    private readonly Vector3 _rotationVector = new Vector3(21f, 210f, 11.5f);

    /// <summary>
    /// Holds the inclusive minimum and maximum coin reward parsed from a "min-max" string; the
    /// default "100-150" becomes {100, 150}.
    /// </summary>
    private int[] _coinstRange;
    private string _availableS, _readyS, _tapToOpenS;
    /// <summary>
    /// Starts true, so the first Update for a chest that is still counting down sees a change and
    /// applies the grayed material.
    /// </summary>
    private bool _isReadyForOpening = true;

    [HideInInspector]
    public bool IsOpening;

    private void Start()
    {
        // The attribute must be two integers joined by a hyphen, since OnClick reads indices 0 and
        // 1.
        _coinstRange = Array.ConvertAll(SWRVE.GetResourceAttribute("FreeChests", "CoinsRange", "100-150").Split('-'), int.Parse);
        _availableS = Localizer.text("AVAILABLE_IN");
        _readyS = Localizer.text("READY_!");
        _tapToOpenS = Localizer.text("TAP_TO_OPEN");
    }

    private void Update()
    {
        // Texts are left alone during the opening sequence, because the coroutine writes the coin
        // count into BottomText.
        if (FreeChestData == null || IsOpening)
            return;

        double remainingTime = FreeChestData.GetRemainingTime();

        TopText.text = remainingTime > 0 ? _availableS : _readyS;
        // The countdown is recomputed from openTime minus the current timestamp; for example, 3725
        // seconds formats as 01:02:05.
        BottomText.text = remainingTime > 0 ? FormatCountDown(FreeChestData.openTime - Utils.getSystemTimestamp()) : _tapToOpenS;

        bool isReady = remainingTime <= 0;
        // The material is assigned only when readiness changes, not on every frame.
        if (_isReadyForOpening != isReady)
        {
            MeshRenderer.material = isReady ? FreeChestsHandler.readyChestMaterial : FreeChestsHandler.grayedChestMaterial;
            _isReadyForOpening = isReady;
        }
    }

    public void OnClick()
    {
        // A click does nothing while the chest is still counting down or has no data assigned.
        if (FreeChestData == null || FreeChestData.GetRemainingTime() > 0)
            return;

        FreeChestsHandler.IsOpening = true;
        IsOpening = true;

        // The integer Random.Range excludes its maximum, so the +1 makes the upper bound
        // reachable: 100-150 yields 100 through 150.
        int coinsToGive = UnityEngine.Random.Range(_coinstRange[0], _coinstRange[1] + 1);
        GameData.Instance.addCoins(coinsToGive);

        // Refresh replaces each opened slot with newly created chest data, saves and reschedules
        // notifications, so the slot must be marked first.
        GameData.Instance.GetFreeChests()[SlotIndex].isOpened = true;
        FreeChestsHandler.Refresh();

        StartCoroutine(OpenChestCoroutine(coinsToGive));

        SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
        eventBuilder.AddParam("type", "SC");
        eventBuilder.AddParam("amount", coinsToGive);
        SWRVE.SendEvent("menu.openFreeRewardChest", eventBuilder);
        SWRVE.SendUserAttributes();
    }

    private IEnumerator OpenChestCoroutine(int coinsToGive)
    {
        // Auto-rotation is turned off so it does not compete with the iTween rotation to the fixed
        // presentation angle.
        ChestAnimation.GetComponent<CFX2_AutoRotate>().enabled = false;
        iTween.RotateTo(ChestAnimation.gameObject, new Hashtable
        {
            { "rotation", _rotationVector },
            { "time", 1f },
            { "islocal", true }
        });

        CanvasGroup topCg = TopText.GetComponent<CanvasGroup>();
        CanvasGroup botCg = BottomText.transform.parent.GetComponent<CanvasGroup>();
        StartCoroutine(FadeCanvasGroup(topCg, false));
        StartCoroutine(FadeCanvasGroup(botCg, false));

        ChestAnimation.Play();
        yield return new WaitForSeconds(1.75f);

        BottomCoinImage.SetActive(true);
        BottomText.text = "0";
        StartCoroutine(FadeCanvasGroup(botCg, true));
        yield return new WaitForSeconds(0.75f);
        StartCoroutine(CountCoins(coinsToGive));

        // The number of spawned coin objects is a third of the reward, kept between 25 and 75 by
        // this check and the loop bound; 150 coins spawn 50 objects, and 60 coins spawn 25.
        int minCoins = (int)(coinsToGive / 3f);
        if (minCoins < 25)
        {
            minCoins = 25;
        }

        for (int i = 0; i < minCoins && i < 75; i++)
        {
            GameObject gameObj = Instantiate(CoinImage, CoinHolder);

            gameObj.transform.localScale = new Vector3(0.500f, 0.050f, 0.500f);
            gameObj.transform.Rotate(UnityEngine.Random.Range(-180f, 180f), UnityEngine.Random.Range(-180f, 180f), UnityEngine.Random.Range(-180f, 180f));
            // Each coin starts 3 units above the chest and 1 unit back in z, with a random x
            // offset between -1 and 1.
            gameObj.transform.position = new Vector3(ChestAnimation.transform.position.x + UnityEngine.Random.Range(-1f, 1f), ChestAnimation.transform.position.y + 3, ChestAnimation.transform.position.z + -1);

            gameObj.SetActive(true);

            Rigidbody rbody = gameObj.GetComponent<Rigidbody>();
            rbody.velocity = new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(11f, 15f), UnityEngine.Random.Range(-5f, 5f));

            // Each coin destroys itself after 5 s; OnDisable removes any still under CoinHolder
            // sooner.
            StartCoroutine(DestroyCoin(gameObj));

            // A 0.02 s gap spreads 50 coins over about one second.
            yield return new WaitForSeconds(0.020f);
        }

        yield return new WaitForSeconds(1f);
        StartCoroutine(FadeCanvasGroup(botCg, false));

        float scale = _scaleFactor;
        while (scale > 0f)
        {
            // The scale drops by 1.5 times full scale per second, so shrinking from 4 to 0 takes
            // about two thirds of a second.
            scale -= Time.deltaTime * _scaleFactor * 1.5f;
            if (scale < 0f)
            {
                scale = 0f;
            }
            ChestAnimation.transform.localScale = new Vector3(scale, scale, scale);

            yield return null;
        }

        // The chest is reset to the first frame of its clip while it is invisible at scale 0.
        ChestAnimation.clip.SampleAnimation(ChestAnimation.gameObject, 0);

        // Clearing the flag here lets Update write the new chest's countdown while the chest
        // regrows.
        IsOpening = false;

        ChestAnimation.GetComponent<CFX2_AutoRotate>().enabled = true;
        // All chests, including ones that were not opened, turn to the same angle.
        FreeChestsHandler.RotateChestsTo(_rotationVector);
        BottomCoinImage.SetActive(false);
        StartCoroutine(FadeCanvasGroup(topCg, true));
        StartCoroutine(FadeCanvasGroup(botCg, true));

        while (scale < _scaleFactor)
        {
            scale += Time.deltaTime * _scaleFactor * 1.5f;
            if (scale > _scaleFactor)
            {
                scale = _scaleFactor;
            }
            ChestAnimation.transform.localScale = new Vector3(scale, scale, scale);

            yield return null;
        }

        // The handler's flag clears only after the chest is back at full size.
        FreeChestsHandler.IsOpening = false;
    }

    private IEnumerator CountCoins(int coins)
    {
        float i = 0;
        while (i <= 45f)
        {
            // The count steps 46 times from 0 to the full amount, showing i/45 of the coins
            // rounded up; for 150 coins, step 1 shows 4.
            BottomText.text = ((int)Math.Ceiling(i / 45f * coins)).ToString();
            yield return new WaitForSeconds(0.016f);
            ++i;
        }
    }

    /// <summary>
    /// Alpha changes by 1.5 per second until it reaches the target, so a full fade takes about two
    /// thirds of a second.
    /// </summary>
    private static IEnumerator FadeCanvasGroup(CanvasGroup cg, bool fadeIn)
    {
        if (fadeIn)
        {
            while (cg.alpha < 1f)
            {
                cg.alpha += Time.deltaTime * 1.5f;
                yield return null;
            }
        }
        else
        {
            while (cg.alpha > 0f)
            {
                cg.alpha -= Time.deltaTime * 1.5f;
                yield return null;
            }
        }
    }

    public void ResetChestRotation()
    {
        ChestAnimation.transform.eulerAngles = _rotationVector;
    }

    private static IEnumerator DestroyCoin(GameObject coinObject)
    {
        yield return new WaitForSeconds(5f);
        Destroy(coinObject);
    }

    /// <summary>
    /// Restores the idle look, because disabling the object stops the opening coroutines partway
    /// through.
    /// </summary>
    private void OnEnable()
    {
        IsOpening = false;
        gameObject.GetComponent<CanvasGroup>().alpha = 1;
        TopText.GetComponent<CanvasGroup>().alpha = 1;
        BottomText.transform.parent.GetComponent<CanvasGroup>().alpha = 1;
        BottomCoinImage.SetActive(false);
        ChestAnimation.transform.localScale = new Vector3(_scaleFactor, _scaleFactor, _scaleFactor);
        ResetChestRotation();
        ChestAnimation.GetComponent<CFX2_AutoRotate>().enabled = true;
    }

    private void OnDisable()
    {
        foreach (Transform child in CoinHolder)
        {
            Destroy(child.gameObject);
        }

        ChestAnimation.Stop();
        // Samples frame 0 so the chest is not left in a mid-open pose.
        ChestAnimation.clip.SampleAnimation(ChestAnimation.gameObject, 0);
    }

    private static string FormatCountDown(double time)
    {
        TimeSpan t = TimeSpan.FromSeconds(time);
        // TotalHours keeps countdowns longer than a day in hours, so 26 hours shows 26:00:00.
        return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds);
    }
}
