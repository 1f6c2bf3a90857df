/*
 * Polls connectivity every connectionCheckInterval seconds and shows a retry popup while offline.
 * Update marks the device offline at once when Unity reports no reachability. Otherwise it starts
 * checkConnection, which requests hosts from androidPingUrlList in turn until one returns data.
 * _checkConnectionRunning keeps a single check running at a time, and IsConnected exposes the
 * latest result.
 */
using System.Collections;
using UnityEngine;

/*
 * Use in a startup scene to check whether device is connected to Internet
 */

public class CheckInternetConnection : MonoBehaviour
{
    public PopupHandler noConnectionPopup;

    public float connectionCheckInterval = 3f;
    public float pingTimeOutInSecounds = 1f;
    public string[] pingUrlList =
    {
        "google-public-dns-a.google.com",
        "www.ebay.com",
        "facebook.com"
    };

    public string[] androidPingUrlList =
    {
        "facebook.com",
        "live.com",
        "time.is",
        "en.wikipedia.org/wiki/Blebleble"
    };

    private float _connectionCheckTime;
    private bool _isConnected;
    private bool _checkConnectionRunning;

    // Use this for initialization
    void Start()
    {
        _connectionCheckTime = Time.time;
        // The device is assumed online until a check says otherwise, so the popup cannot appear
        // before the first result.
        _isConnected = true;
        _checkConnectionRunning = false;
    }


    // Update is called once per frame
    void Update()
    {
        if (Time.time >= _connectionCheckTime)
        {
            _connectionCheckTime = Time.time + connectionCheckInterval;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                _isConnected = false;
            }
            else if (!_checkConnectionRunning)
            {
                StartCoroutine(checkConnection());
            }
        }

        // The activeSelf test keeps an open popup from being shown again each frame. Its callback
        // resets the timer, so the next Update checks again.
        if (!_isConnected && !noConnectionPopup.gameObject.activeSelf)
        {
            noConnectionPopup.ShowPopup(Localizer.text("SYS_NO_CONNECTION_TITLE"),
                                        Localizer.text("SYS_NO_CONNECTION_MESSAGE"),
                                        "InternetConnectionCheckPopup",
                                        Localizer.text("SYS_NO_CONNECTION_RETRY"),
                                        string.Empty,
                                        string.Empty,
                                        string.Empty,
                                        true,
                                        false,
                                        false,
                                        () => { _connectionCheckTime = Time.time; },
                                        null,
                                        null);
        }
    }

    public bool IsConnected()
    {
        return _isConnected;
    }

    IEnumerator checkConnection()
    {
        _checkConnectionRunning = true;
        bool isOnline = false;
        // The starting host is random and the modulo wraps the walk. With four hosts and a start
        // of 3, the order is 3, 0, 1, 2.
        int pingStartingIndex = Random.Range(0, androidPingUrlList.Length + 1);
        for (int i = 0; i < androidPingUrlList.Length && !isOnline; i++)
        {
            var www = new WWW("http://" + androidPingUrlList[(pingStartingIndex + i) % androidPingUrlList.Length]);
            yield return www;
            // Any downloaded bytes count as online and the loop stops at the first success. An
            // empty list leaves the device offline.
            isOnline = www.bytesDownloaded > 0;
        }
        _isConnected = isOnline;
        _checkConnectionRunning = false;
    }
}
