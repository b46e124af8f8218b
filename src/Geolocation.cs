using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Geo data structure
/// </summary>
public class GeoData {
    /// <summary>
    /// The field name must match the JSON key, because JsonUtility maps by field name.
    /// </summary>
    [SerializeField] private string country_code;

    public GeoData(string cc)
    {
        country_code = cc;
    }

    /// <summary>
    /// Gets the country code.
    /// </summary>
    public string countryCode {
        get { return country_code; }
    }
}

/// <summary>
/// Retrieves the country code for the current user.
/// Country is based on the location of the device, and does not consider
/// user language or other factors (used to comply with EU law)
/// </summary>
public class Geolocation : MonoBehaviour {

    [SerializeField] string url;
    private bool isRequesting;

    void Awake() {
        isRequesting = false;
    }

    public Geolocation SetURL(string url) {
        this.url = url;
        return this;
    }

    /// <summary>
    /// Queries the geo data.
    /// </summary>
    /// <param name="onError">On error.</param>
    /// <param name="onSuccess">On success.</param>
    public void QueryGeoData(Action onError, Action<GeoData> onSuccess)
    {
        if (isRequesting)
        {
            return;
        }

        isRequesting = true;

        StartCoroutine(GetGeoInfo(onError, onSuccess));
    }

    /// <summary>
    /// Gets the geo info coroutine
    /// </summary>
    /// <returns>IEnumerator</returns>
    /// <param name="onError">Error callback</param>
    /// <param name="onSuccess">Success callback</param>
    private IEnumerator GetGeoInfo(Action onError, Action<GeoData> onSuccess)
    {
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.Send();

        // On a network error the busy flag is cleared before the error callback runs, so the
        // callback can retry.
        if (www.isError)
        {
            isRequesting = false;
            www.Dispose();
            onError();
            yield break;
        }

        try
        {
            // A parse failure, or an exception thrown inside onSuccess, also triggers onError.
            onSuccess(JsonUtility.FromJson<GeoData>(www.downloadHandler.text));
        }
        catch
        {
            onError();
        }

        www.Dispose();
        isRequesting = false;
    }
}
