/*
 * Shows one event at a time from a list fetched at start, with left and right buttons that wrap
 * around the list. index is the shared cursor: LoadContent, the check and join requests and the
 * image loader all read the event it points at. Each event's image comes from a file cache in
 * persistent storage or a download. It is cropped to a banner shape and kept in eventTextures, so
 * returning to an event skips the work. For a logged-in user, the join button state is asked from
 * the server each time an event is shown.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using MaterialUI;

using System;
using System.Collections.Generic;

using JsonData = LitJson.JsonData;
using JsonMapper = LitJson.JsonMapper;

public class EventManager : MonoBehaviour
{
    [SerializeField]
    RawImage Image;
    [SerializeField]
    Text Name;
    [SerializeField]
    Text Content;
    [SerializeField]
    Button buttonJoinEvent;
    [SerializeField]
    ScreenView screenView;

    JsonData EventDatas;
    /// <summary>
    /// Starts at 0, the first event.
    /// </summary>
    int index;
    /// <summary>
    /// Cropped textures kept by event index.
    /// </summary>
    Dictionary<int, Texture2D> eventTextures = new Dictionary<int, Texture2D>();

    void Start()
    {
        StartCoroutine(LoadList());
    }

    /// <summary>
    /// Only started when UserData is set. "-1" in the reply enables joining; any other text,
    /// including an empty failed reply, disables it.
    /// </summary>
    IEnumerator UsableChecking()
    {
        WWWForm form = new WWWForm();
        form.AddField("username",   GlobalVariable.UserData["IDACC"].ToString());
        form.AddField("idsukien",   EventDatas[index]["IDSuKien"].ToString());

        WWW EventRegisterChecker = new WWW(WebServiceURL.checkEventURL, form);
        yield return EventRegisterChecker;

        if (EventRegisterChecker.text.Contains("-1"))
        {
            buttonJoinEvent.interactable = true;
            buttonJoinEvent.GetComponentInChildren<Text>().text = MsgManager.getUIMSG("#join_event_on");
        }
        else
        {
            buttonJoinEvent.interactable = false;
            buttonJoinEvent.GetComponentInChildren<Text>().text = MsgManager.getUIMSG("#join_event_off");
        }
    }

    IEnumerator JoinEventProcessing()
    {
        // Opened before the login check, so the Hide at the end closes it on both paths.
        DialogProgress dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#processing"), null, null, false);

        if (GlobalVariable.UserData == null)
        {
            DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#login_require"),
                delegate
                {
                    screenView.Transition("LoginScreen");
                },
                "<color=#009688>" + MsgManager.getUIMSG("#login") + "</color>",
                null,
                null,
                null,
                "<color=#009688>Cancel</color>");
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("username", GlobalVariable.UserData["IDACC"].ToString());
            // Joins whichever event index points at when the button is pressed.
            form.AddField("idsukien", EventDatas[index]["IDSuKien"].ToString());

            WWW EventRegisterProcessor = new WWW(WebServiceURL.registerEventURL, form);
            yield return EventRegisterProcessor;

            // A failed request or "-1" (the user was already registered) is a refusal; any other
            // reply counts as success.
            if (!string.IsNullOrEmpty(EventRegisterProcessor.error) || EventRegisterProcessor.text.Contains("-1"))
            {
                DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#event_registered"), null, "<color=#009688>OK</color>");
            }
            else
            {
                DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#event_register_succressful"), null, "<color=#009688>OK</color>");
            }
        }

        dialog.Hide();
    }

    // Tải danh sách Event
    IEnumerator LoadList()
    {
        yield return new WaitForEndOfFrame();

        WWWForm form = new WWWForm();
        // The request fields are fixed values, and lang is always 0 rather than LanguageCode.
        form.AddField("idcuoi", 0);
        form.AddField("soluong", 15);
        form.AddField("lang", 0);

        WWW DatasDownloader = new WWW(WebServiceURL.eventURL, form);
        yield return DatasDownloader;

        EventDatas = JsonMapper.ToObject(DatasDownloader.text);
        yield return EventDatas;
        // Only a non-empty list is shown, starting with event 0.
        if (EventDatas.Count > 0) LoadContent();
    }

    void LoadContent()
    {
        // A missing name or content field shows as empty text.
        Name.text       = EventDatas[index]["TenSuKien"] == null ? string.Empty : EventDatas[index]["TenSuKien"].ToString();
        Content.text    = EventDatas[index]["NoiDungSK"] == null ? string.Empty : EventDatas[index]["NoiDungSK"].ToString();

        // Runs again on every move, so the join button follows the event on screen.
        if (GlobalVariable.UserData != null) StartCoroutine(UsableChecking());
        // An index not in the cache falls through to loading the image, dimmed to half alpha
        // until it arrives.
        try
        {
            Image.texture = eventTextures[index];
        }
        catch
        {
            Image.color = new Color(1f, 1f, 1f, 0.5f);
            StartCoroutine(LoadImage());
        }
    }

    IEnumerator LoadImage()
    {
        // The event this image is for, kept while it downloads, since paging moves index.
        int at = index;
        // The cache file name is the HinhAnhSK path with slashes turned to underscores, so
        // "img/ev/1.jpg" becomes "img_ev_1.jpg".
        string FilePath = Application.persistentDataPath + "/" + (EventDatas[index]["HinhAnhSK"] == null ? string.Empty : EventDatas[index]["HinhAnhSK"].ToString()).Replace("/", "_");

        if (System.IO.File.Exists(FilePath))
        {
            byte[] ImageData = System.IO.File.ReadAllBytes(FilePath);
            Texture2D FileImage = new Texture2D(0, 0);

            if (FileImage.LoadImage(ImageData))
            {
                // Nothing yields on this path, so index still equals at here.
                Texture2D img = CropImage(FileImage);
                Image.texture = img;
                // The cached image jumps straight from half to full opacity instead of fading.
                Image.color += new Color(0, 0, 0, 1);
                eventTextures[index] = img;
            }
        }
        else if (EventDatas[index]["HinhAnhSK"] != null)
        {
            WWW imageLoader = new WWW(WebServiceURL.ImageSourceURL + EventDatas[index]["HinhAnhSK"]);
            yield return imageLoader;

            if (imageLoader.size > 0)
            {
                Texture2D download = imageLoader.texture;
                Texture2D img = CropImage(download);
                // The uncropped download is what gets saved, so a later load from the file crops
                // it again.
                System.IO.File.WriteAllBytes(FilePath, download.EncodeToJPG());
                // The texture is shown only if the user is still on that event, but it is cached
                // under at either way.
                if (at == index) Image.texture = img;
                eventTextures[at] = img;

                // Fades from the 0.5 set in LoadContent, adding Time.deltaTime per frame, which
                // takes about half a second.
                while (Image.color.a < 1)
                {
                    Image.color += new Color(0, 0, 0, Time.deltaTime);
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }

    // Cắt cho ra aspect ratio 16:9
    Texture2D CropImage(Texture2D src)
    {
        int offX = 0;
        int offY = 0;
        int W = src.width;
        int H = src.height;

        // The crop keeps height at 0.55 of width. A tall 1000×800 image gives change 25, so H
        // drops by 250 to 550. offY 250 then cuts the bottom rows, because GetPixels counts rows
        // from the bottom.
        float change = (float)H / W * 100f - 55f;

        if (change > 0)
        {
            H -= (int)(W * change / 100f);
            offY = src.height - H;
        }
        else
        {
            // For a wide image, e.g. 1000×500 (change −5), 90 columns are cut from the left,
            // leaving 910×500.
            W -= (int)(W * -change / 55f);
            offX = src.width - W;
        }

        Color[] pix = src.GetPixels(offX, offY, W, H);

        Texture2D croppedImage = new Texture2D(W, H, TextureFormat.RGB24, false);
        croppedImage.SetPixels(0, 0, W, H, pix);
        croppedImage.Apply();

        return croppedImage;
    }

    // "OnClick" function of button |<
    public void MoveLeftClick()
    {
        // With 5 events, moving left from 0 wraps to 4.
        index--;

        if (index < 0)
        {
            index = EventDatas.Count - 1;
        }

        LoadContent();
    }

    // "OnClick" function of button >|
    public void MoveRightClick()
    {
        // With 5 events, moving right from 4 wraps to 0.
        index++;

        if (index > EventDatas.Count - 1)
        {
            index = 0;
        }

        LoadContent();
    }

    public void JoinEventClick()
    {
        StartCoroutine(JoinEventProcessing());
    }
}
