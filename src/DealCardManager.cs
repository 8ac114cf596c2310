/*
 * Downloads the deal list and builds one card per entry of the chosen category in a vertical
 * scroll content. Only a small window of cards sits under the visible content parent; the rest
 * wait in a recycle box. ScrollerScrollingChanged, wired to the scroll view, either starts a
 * pull-to-reload or moves that window, and isReloading blocks both while ReloadList clears and
 * refetches. Every five seconds Update starts SliderChange, which shows the picture and name of a
 * random loaded card in a banner with a crossfade. listSize is only set once a load has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.SceneManagement;
using MaterialUI;
using LitJson;
using UnityEngine.UI;

public class DealCardManager : MonoBehaviour
{

    /// <summary>
    /// A type of zero or below accepts every entry; a positive type keeps only entries whose
    /// CodeLoai equals it.
    /// </summary>
    [SerializeField]
    private int type; //1 khac, 2 do an, 3 cafe
    [SerializeField]
    private GameObject Card;

    private int listSize;
    private List<GameObject> list = new List<GameObject>();

    /// <summary>
    /// How far, in content units, the list must be pulled down past its top before a reload starts.
    /// </summary>
    private float pullDistance = 150f;
    private bool isReloading = false;

    //
    [SerializeField]
    private RawImage PrimaryImage;
    [SerializeField]
    private RawImage SecondaryImage;
    [SerializeField]
    private Text SliderDealName;

    /// <summary>
    /// False until the first slider image has faded in; after that, changes use the crossfade
    /// branch.
    /// </summary>
    bool isSlide = false;
    float SliderStick = 0f;

    [SerializeField]
    private RectTransform rectTransformScrollContent;

    //*** Recycle List Properties ***//
    [SerializeField]
    private Transform transformContent;
    [SerializeField]
    private Transform transformRecycleBox;
    /// <summary>
    /// Index is the card at the scroll position, and LastIndex is the one the window was last moved
    /// for. ApplyRange sets both the minimum list size for recycling and how many cards start in
    /// the content parent.
    /// </summary>
    private int Index = 0, LastIndex = 0, RecycleRange = 3, ApplyRange = 3;
    //*******************************//

    //--------------------------------
    public void ScrollerScrollingChanged()
    {
        if (!isReloading)
        {
            // With pullDistance 150, a content position of -160 starts a reload, and the flag
            // keeps further scroll events from starting another.
            if (rectTransformScrollContent.anchoredPosition.y < -pullDistance)
            {
                StartCoroutine(ReloadList());
                isReloading = true;
                return;
            }
        }
        else
        {
            return;
        }
        // This also covers the first load, where listSize is still 0 until LoadList ends.
        if (listSize < ApplyRange) { return; }
        RectTransform rt = list[Index].GetComponent<RectTransform>();
        // Compares the scroll offset with the card's top (|y|) and bottom (|y| + height). For a
        // card at y -320 with height 200, an offset of 300 steps back one card and an offset of
        // 530 steps forward one.
        if (rectTransformScrollContent.anchoredPosition.y < Mathf.Abs(rt.anchoredPosition.y))
        {
            Index = Index - 1;
        }
        else if (rectTransformScrollContent.anchoredPosition.y > Mathf.Abs(rt.anchoredPosition.y) + rt.sizeDelta.y)
        {
            Index = Index + 1;
        }
        Index = Mathf.Clamp(Index, 0, listSize - 1);
        // Index moves by at most one per call, so this branch parks the card just left behind and
        // brings in the one RecycleRange ahead.
        if (Index > LastIndex)
        {
            list[LastIndex].transform.SetParent(transformRecycleBox, false);
            if (LastIndex + RecycleRange < listSize)
            {
                list[LastIndex + RecycleRange].transform.SetParent(transformContent, false);
            }
            LastIndex = Index;
        }
        else if (Index < LastIndex)
        {
            // Scrolling back restores the card at Index and parks the one RecycleRange beyond it.
            list[Index].transform.SetParent(transformContent, false);
            if (Index + RecycleRange < listSize)
            {
                list[Index + RecycleRange].transform.SetParent(transformRecycleBox, false);
            }
            LastIndex = Index;
        }
    }

    //
    // Use this for initialization

    void Start()
    {
        StartCoroutine(LoadList());
    }

    // Update is called once per frame
    void Update()
    {
        // Counts seconds so that a new slider change starts every five seconds, whether or not
        // earlier ones have finished.
        SliderStick += Time.deltaTime;
        if (SliderStick > 5f)
        {
            StartCoroutine(SliderChange());
            SliderStick = 0f;
        }


    }

    //Load List
    private IEnumerator LoadList()
    {
        DialogProgress dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#loading"), null, null, false);
        // Resets the content height to 320 before cards are added, since CreateCard places each
        // card at the current bottom.
        rectTransformScrollContent.sizeDelta = new Vector2(rectTransformScrollContent.sizeDelta.x, 320f);

        WWWForm form = new WWWForm();
        // The request sends fixed values for lang, idcuoi and soluong.
        form.AddField("lang", 0);
        form.AddField("idcuoi", 0);
        form.AddField("soluong", 15);
        WWW DatasDownloader = new WWW(WebServiceURL.dealCardURL, form);
        yield return DatasDownloader;
        if (!string.IsNullOrEmpty(DatasDownloader.error))
        {
            dialog.Hide();
            // On a network error the list stays empty and listSize keeps its old value.
            yield break;
        }
        JsonData Datas = JsonMapper.ToObject(DatasDownloader.text);
        // Yielding a plain object makes the coroutine resume on the next frame.
        yield return Datas;
        int size = Datas.Count;
        for (int i = 0; i < size; i++)
        {
            int CodeLoai;
            // An empty CodeLoai counts as 0, which never matches a positive type.
            if (Datas[i]["CodeLoai"].ToString() == string.Empty)
            {
                CodeLoai = 0;
            }
            else
            {
                CodeLoai = Convert.ToInt32(Datas[i]["CodeLoai"].ToString());
            }

            if (type > 0 && CodeLoai != type) //Condition filter
            {
                continue;
            }
            // Counts 0 through ApplyRange (four cards with a range of 3) go to the visible content
            // parent; later cards start in the recycle box.
            this.list.Add(CreateCard(Datas[i], list.Count <= ApplyRange ? transformContent : transformRecycleBox));
            // Creates at most one card per frame.
            yield return new WaitForEndOfFrame();
        }

        listSize = list.Count;

        StartCoroutine(SliderChange());

        dialog.Hide();
    }

    private IEnumerator ReloadList()
    {
        foreach (GameObject obj in list)
        {
            Destroy(obj);
        }
        list.Clear();
        Index = 0;
        LastIndex = 0;

        // Running LoadList inline means isReloading is only cleared once the new list and its
        // listSize are in place.
        yield return LoadList();
        isReloading = false;
    }

    //Handle Slider
    private IEnumerator SliderChange()
    {
        // Polls once a second until at least one card has both images loaded, then picks one of
        // those at random.
        List<GameObject> LoadedList = list.Where(x => x.GetAddComponent<DealCard>().isLoaded == true).ToList();

        while (LoadedList.Count < 1)
        {
            LoadedList = list.Where(x => x.GetAddComponent<DealCard>().isLoaded == true).ToList();

        yield return new WaitForSeconds(1f);
        }
        DealCard card = LoadedList[UnityEngine.Random.Range(0, LoadedList.Count)].GetComponent<DealCard>();
        SliderDealName.text = card.Name.text;
        if (!isSlide)
        {
            // On the first change, the primary image takes the card's picture and fades in over
            // about a second.
            PrimaryImage.texture = card.Image.texture;
            while (PrimaryImage.color.a < 1)
            {
                PrimaryImage.color += new Color(0, 0, 0, Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
            isSlide = true;
        }
        else
        {
            // On later changes, the new picture shows on the secondary image while the primary
            // fades out above it. The primary then takes the new picture at full alpha, and the
            // secondary is hidden again.
            SecondaryImage.texture = card.Image.texture;
            SecondaryImage.color += new Color(1, 1, 1, 1);
            while (PrimaryImage.color.a > 0)
            {
                PrimaryImage.color -= new Color(0, 0, 0, Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
            PrimaryImage.texture = card.Image.texture;
            PrimaryImage.color += new Color(0, 0, 0, 1);
            SecondaryImage.color -= new Color(0, 0, 0, 1);
        }

    }

    //-------------------------------
    private GameObject CreateCard(JsonData Data, Transform parent)
    {
        GameObject newCard = Instantiate(Card);
        newCard.transform.SetParent(parent);
        // Places the card at the current bottom of the content, then grows the content downward by
        // the card's height. With a starting height of 320 and 200-high cards, the cards land at
        // -320, -520 and -720.
        newCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -rectTransformScrollContent.sizeDelta.y);

        //Fix scale
        newCard.transform.localScale = Card.transform.localScale;
        // Data is set in the same frame as Instantiate, before the card's Start runs and before
        // its loader passes its end-of-frame wait.
        newCard.GetComponent<DealCard>().Data = Data;
        rectTransformScrollContent.offsetMin -= new Vector2(0f, newCard.GetComponent<RectTransform>().sizeDelta.y);
        return newCard;
    }
}
