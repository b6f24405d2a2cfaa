using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class AdvertisementManager : MonoBehaviour
{
    private Sprite sprite;
    public Image image;
    public GameObject parent;
    public RawImage miniIcon;
    public Text iconText;
    [NonSerialized]
    public bool inView;
    public static AdvertisementManager instance;
    string url;
    Texture2D adImage;

    [NonSerialized]
    public bool isShown;
    private void Awake()
    {
        instance = this;
        inView = false;
        isShown = false;
    }

    // Use this for initialization
    IEnumerator Start()
    {
        string platform = "ios";
#if UNITY_IOS
        platform = "ios";
#elif UNITY_ANDROID
        platform = "android";
#endif
        WWW www = new WWW(Uri.EscapeUriString("http://reklam.meltaza.com/?game=96&platform=" + platform));
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("hata yok");

            AdData data = new AdData();
            try
            {
                data = JsonUtility.FromJson<AdData>(www.text);
            }
            catch (Exception)
            {
                Debug.Log("hataa " + www.text);
                yield break;
            }
            if (string.IsNullOrEmpty(data.yayinDurum) || data.yayinDurum.ToLower() == "false")
            {
                isShown = true;
                yield break;
            }

            if (!string.IsNullOrEmpty(data.banner))
            {
                WWW picture = new WWW(Uri.EscapeUriString("http://reklam.meltaza.com/upload/reklamlar/" + data.banner));
                yield return picture;
                if (string.IsNullOrEmpty(picture.error) && picture.texture != null)
                {
                    adImage = picture.texture;
                }
            }
            else
            {
                isShown = true;
                yield break;
            }

            if (!string.IsNullOrEmpty(data.url))
            {
                url = data.url;
                ShowAd(adImage, url);
            }
            else
            {
                isShown = true;
            }

            if (!string.IsNullOrEmpty(data.icon))
            {

                WWW picture = new WWW(Uri.EscapeUriString("http://reklam.meltaza.com/upload/reklamlar/" + data.icon));
                yield return picture;
                if (string.IsNullOrEmpty(picture.error) && picture.texture != null)
                {
                    miniIcon.texture = picture.texture;

                    miniIcon.GetComponent<Button>().onClick.AddListener(() => { Application.OpenURL(url); });
                    iconText.text = "Play " + data.yazi;
                    miniIcon.gameObject.SetActive(true);
                    miniIcon.transform.parent.parent.gameObject.SetActive(true);
                    iconText.gameObject.SetActive(true);
                }
            }
            else
            {
                isShown = true;
                yield break;
            }
        }
        else
        {
            Debug.Log("hata var");
            isShown = true;
        }
    }

    public bool IsAdActive()
    {
        return inView;
    }

    public void ShowAd()
    {
        ShowAd(adImage, url);
    }

    public void ShowAd(Texture2D picture, string url)
    {
        if (picture == null)
            return;
        if (Gameplay.Player.PlayerController.instance._isGameStarted)
        {
            return;
        }
        isShown = true;
        sprite = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));
        image.sprite = sprite;
        inView = true;
        image.GetComponent<Button>().onClick.AddListener(() =>
        {
            inView = false;
            parent.SetActive(false);
            Application.OpenURL(url);
        });
        parent.SetActive(true);
        float width = image.sprite.rect.width;
        float height = image.sprite.rect.height;
        double rate = width / height;
        float screenWidth = image.GetComponent<RectTransform>().rect.width;
        float screenHeight = image.GetComponent<RectTransform>().rect.height;
        double new_width = screenHeight * rate;
        if (new_width <= screenWidth)
        {
            ResizeRect((float)new_width, screenHeight);
        }
        else
        {
            double new_height = screenWidth / rate;
            ResizeRect(screenWidth, (float)new_height);
        }
    }

    void ResizeRect(float width, float height)
    {
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }

    public void CloseAd()
    {
        inView = false;
        parent.SetActive(false);
    }
}
