/*
 * Downloads the news list on start and shows it as a scrolling column of NewsCard objects, keeping
 * only a window of them inside the visible content. LoadList posts to the news service, builds one
 * card per frame, and stacks each card below the last by growing the content height.
 * ScrollerScrollingChanged swaps cards between transformContent and transformRecycleBox as the
 * scroll moves. A pull past 150 units starts ReloadList, which destroys the cards and downloads
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using MaterialUI;

public class NewsCardManager : MonoBehaviour {

    [SerializeField]
    GameObject Card;

    /// <summary>
    /// Cards in the order the service returned them.
    /// </summary>
    List<GameObject> list = new List<GameObject>();
    /// <summary>
    /// Set from list.Count when a load finishes; below ApplyRange the scroll callback does no
    /// recycling.
    /// </summary>
    int listSize;

    float pullDistance = 150;
    /// <summary>
    /// True from the pull that starts a reload until ReloadList ends; every scroll event is ignored
    /// in the meantime.
    /// </summary>
    bool isReloading;
    /// <summary>
    /// RecycleRange is how far after Index a card joins or leaves the content; ApplyRange makes
    /// cards 0 to 6 start in the content and the rest in the recycle box.
    /// </summary>
    int RecycleRange = 6;
    int ApplyRange = 6;

    [SerializeField]
    RectTransform rectTransformScrollContent;
    [SerializeField]
    Transform transformContent;
    [SerializeField]
    Transform transformRecycleBox;
    

    /// <summary>
    /// Index is the card the scroll position is over; LastIndex is the card the window was last
    /// adjusted for.
    /// </summary>
    int Index = 0;
    int LastIndex = 0;

    /// <summary>
    /// Called on every scroll change. A pull down past pullDistance starts a reload. Otherwise
    /// Index steps at most one card, and one card moves into the content while one moves out.
    /// </summary>
    public void ScrollerScrollingChanged() {
        if (isReloading == false) {
            if (rectTransformScrollContent.anchoredPosition.y < -pullDistance) {
                StartCoroutine(ReloadList());
                isReloading = true;
                return;
            }
        }
        else {
            return;
        }

        if (listSize < ApplyRange) {
            return;
        }

        RectTransform rect = list[Index].GetComponent<RectTransform>();

        // Example: the card at Index 3 has top 600 and height 200; positions below 600 move Index
        // to 2, and positions above 800 move it to 4.
        if (rectTransformScrollContent.anchoredPosition.y < Mathf.Abs(rect.anchoredPosition.y)) {
            Index -= 1;
        }
        else if (rectTransformScrollContent.anchoredPosition.y > Mathf.Abs(rect.anchoredPosition.y) + rect.sizeDelta.y) {
            Index += 1;
        }

        Index = Mathf.Clamp(Index, 0, listSize - 1);

        if (Index > LastIndex) {
            // SetParent with false keeps the card's local position, so it reappears exactly where
            // CreateCard put it.
            list[LastIndex].transform.SetParent(transformRecycleBox,false);
            if(LastIndex + RecycleRange < listSize)
            list[LastIndex+RecycleRange].transform.SetParent(transformContent, false);

            LastIndex = Index;
        }
        else if (Index < LastIndex) {
            list[Index].transform.SetParent(transformContent, false);
            if (Index + RecycleRange < listSize)
                list[Index + RecycleRange].transform.SetParent(transformRecycleBox, false);

            LastIndex = Index;
        }

    }

    // Use this for initialization
    void Start () {
        StartCoroutine(LoadList());
    }

    IEnumerator LoadList()
    {
        DialogProgress dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#loading"), null, null, false);

        WWWForm form = new WWWForm();
        form.AddField("idcuoi", 0);
        form.AddField("soluong", 0);
        form.AddField("lang", 100); 
        WWW dataDownloader = new WWW(WebServiceURL.newsURL,form);
        yield return dataDownloader;
        // On failure the dialog closes and no cards are built; after a reload this leaves the list
        // empty.
        if (!string.IsNullOrEmpty(dataDownloader.error))
        {
            dialog.Hide();
            yield break;
        }
        JsonData Datas = JsonMapper.ToObject(dataDownloader.text);
        yield return Datas;

        int size = Datas.Count;

        for (int i = 0; i != size; ++i) {
            // list.Count is read before the add, so cards 0 to 6 go to the content.
            list.Add(CreateCard(Datas[i], list.Count <= ApplyRange ? transformContent : transformRecycleBox));
            yield return new WaitForEndOfFrame();
        }

        listSize = list.Count;

        dialog.Hide();
    }

    IEnumerator ReloadList()
    {
        // Zero height makes CreateCard start placing cards at the top again.
        rectTransformScrollContent.sizeDelta = new Vector2(rectTransformScrollContent.sizeDelta.x, 0);

        foreach (GameObject item in list)
        {
            Destroy(item);
        }

        list.Clear();
        Index = 0;
        LastIndex = 0;

        yield return LoadList();

        isReloading = false;
    }

    GameObject CreateCard(JsonData Data, Transform parent)
    {
        GameObject card = Instantiate(Card);
        card.transform.SetParent(parent);

        // The card's top goes at minus the content height, then the content grows by the card's
        // height; cards 150 high land at 0, -150 and -300.
        card.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -rectTransformScrollContent.sizeDelta.y);
        // SetParent above kept world space, which can alter the local scale; this restores the
        // prefab's scale.
        card.transform.localScale = Card.transform.localScale;

        card.GetComponent<NewsCard>().Data = Data;
        rectTransformScrollContent.offsetMin -= new Vector2(0, card.GetComponent<RectTransform>().sizeDelta.y);
        return card;
    }
    
}
