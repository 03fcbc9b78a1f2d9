using UnityEngine;
using System.Collections;
using System;

public class PromoButton : MonoBehaviour
{
    
    [Serializable]
    public class Promo
    {
        public PromoSpecification[] promoSpecifications;

    }

    [Serializable]
    public class PromoSpecification
    {
        public int appId;
        public int platformId;
        public PromoItem[] promoItems;

        [Serializable]
        public class PromoItem
        {
            public string productPageUrl;
            public string productThumbnailUrl;
        }
    }

    public GameObject objectToTexture;

    public GameObject widget;
    bool incomplete = false;

    public string textureQueryUrl = "https://promo.example/crossPromo/icon_GAMENAME.png";

    public string destinationQueryUrl_and = "https://promo.example/crossPromo/url_GAMENAME_and.txt";
    public string destinationQueryUrl_ios = "https://promo.example/crossPromo/url_GAMENAME_ios.txt";

    private string destinationUrl = string.Empty;

    public void Present()
    {      
        if (PlayerPrefs.HasKey("numSessions") == false)
        {
            PlayerPrefs.SetInt("numSessions", 1);
        }
        else
        {
            PlayerPrefs.SetInt("numSessions", PlayerPrefs.GetInt("numSessions") + 1);
        }

        if (PlayerPrefs.HasKey("promoLink") == false)
        {
            PlayerPrefs.SetString("promoLink", string.Empty);
        }

        if( PlayerPrefs.HasKey("promoPressed") == false)
        {
            PlayerPrefs.SetInt("promoPressed", 0);
        }

        if (objectToTexture == null || PlayerPrefs.GetInt("numSessions") <= 1 || PlayerPrefs.GetInt("noAds", 0) == 1)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            foreach (var renderer in GetComponentsInChildren<Renderer>())
            {
                renderer.enabled = false;
            }

            incomplete = true;

            StartCoroutine(FetchInfo());
            StartCoroutine(DestroyIfIncomplete(2f));
        }
    }

    IEnumerator DestroyIfIncomplete(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (incomplete == true)
        {
            Destroy(gameObject);
        }
    }

    IEnumerator FetchInfo()
    {       
        var destUrl = destinationQueryUrl_and;
#if UNITY_IOS
        destUrl = destinationQueryUrl_ios;
#endif
        
        var wwwTexture = new WWW(textureQueryUrl);
        yield return Util.WWWTimeout(wwwTexture, () =>
        {
            if (wwwTexture.texture != null)
            {
                objectToTexture.GetComponent<Renderer>().material.mainTexture = wwwTexture.texture;
                incomplete = false;

                var wwwDestination = new WWW(destUrl);
                StartCoroutine(Util.WWWTimeout(wwwDestination, () =>
                {
                    if (wwwDestination.text != string.Empty)
                    {
                        destinationUrl = wwwDestination.text;

                        if(PlayerPrefs.GetString("promoLink") != destinationUrl) // first impression or new item.
                        {
                            PlayerPrefs.SetString("promoLink", destinationUrl);
                            PlayerPrefs.SetInt("promoPressed", 0);
                        }
                        else if (PlayerPrefs.GetInt("promoPressed") == 1)
                        {
                            if (gameObject != null)
                            {
                                Destroy(gameObject);
                            }
                            return;
                        }

                        foreach (var renderer in GetComponentsInChildren<Renderer>())
                        {
                            renderer.enabled = true;
                        }
                        
                        widget.SetActive(true);

						GetComponent<Animation>().Play();

						AnalyticsManager.CustomEvent("CrossPromo_Shown", null);
                    }
                }, () =>
                {
                    if (gameObject != null)
                    {
                        Destroy(gameObject);
                    }
                    return;
                }));
            }
        },
        () =>
        {
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
            return;
        });
    }

    public void OnClick()
    {
        if (destinationUrl == string.Empty)
        {
            return;
        }

        Application.OpenURL(destinationUrl);
        PlayerPrefs.SetInt("promoPressed", 1);
        AnalyticsManager.CustomEvent("CrossPromo_Clicked", null);
        Destroy(gameObject) ;
    }

    public void OnKill()
    {
        AnalyticsManager.CustomEvent("CrossPromo_Dismissed", null);
        Destroy(gameObject);
    }

    void OnEnable()
    {
        widget.SetActive(false);
    }

    void OnDisable()
    {
        widget.SetActive(false);
    }
}
