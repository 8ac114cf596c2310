/*
 * Shows the members of the club chosen in MemberManager as a scrolling column of cards, keeping
 * only a window of them inside the visible content. Start loads the members and LoadList then
 * builds one card per frame, stacking each card below the last by growing the content height.
 * ScrollerScrollingChanged follows the scroll position to move cards between transformContent and
 * transformRecycleBox. A pull, a search or a club change on enable all rebuild the cards through
 * ReloadList, which resets the window state before loading again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using MaterialUI;

public class MemberCardManager : MonoBehaviour {

    [SerializeField]
    GameObject Card;
    [SerializeField]
    InputField searchInp;

    [SerializeField]
    MemberManager manager;

    /// <summary>
    /// Every card built, in data order; list[i] belongs to the i-th member of the last load.
    /// </summary>
    List<GameObject> list = new List<GameObject>();
    /// <summary>
    /// Set from list.Count only when a load finishes and zeroed by ReloadList, so the scroll
    /// callback skips recycling while cards are being rebuilt.
    /// </summary>
    int listSize;
    /// <summary>
    /// Club the current cards were built for; OnEnable compares it with manager.ClubID.
    /// </summary>
    int currentClub;

    float pullDistance = 150;
    bool isReloading;
    /// <summary>
    /// RecycleRange is how far after Index a card joins or leaves the content. ApplyRange puts the
    /// cards at positions 0 to 6 in the content at build time, and lists shorter than 6 skip
    /// recycling.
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
    /// Counts the loads started; a load stops adding cards once a newer one has started.
    /// </summary>
    int loads;

    /// <summary>
    /// Scroll callback. A pull more than pullDistance (150) units down starts a reload, and every
    /// scroll event is ignored until that reload sets isReloading back to false.
    /// </summary>
    public void ScrollerScrollingChanged() {
        if (isReloading == false) {
            if (rectTransformScrollContent.anchoredPosition.y < -pullDistance) {
                StartCoroutine(ReloadList(null));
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

        // Index moves by at most one per scroll event. Example: the card at Index 2 has top 400
        // and height 200; a scroll position of 650 moves Index to 3, 350 moves it to 1, and 400 to
        // 600 leaves it at 2.
        if (rectTransformScrollContent.anchoredPosition.y < Mathf.Abs(rect.anchoredPosition.y)) {
            Index -= 1;
        }
        else if (rectTransformScrollContent.anchoredPosition.y > Mathf.Abs(rect.anchoredPosition.y) + rect.sizeDelta.y) {
            Index += 1;
        }

        Index = Mathf.Clamp(Index, 0, listSize - 1);

        // Moving down, the card just passed leaves the content and the card six places after it
        // joins; moving up reverses that. SetParent with false keeps local positions, so a card
        // returns exactly where it was built.
        if (Index > LastIndex) {
            list[LastIndex].transform.SetParent(transformRecycleBox, false);
            if (LastIndex + RecycleRange < listSize)
                list[LastIndex + RecycleRange].transform.SetParent(transformContent, false);

            LastIndex = Index;
        }
        else if (Index < LastIndex) {
            list[Index].transform.SetParent(transformContent, false);
            if (Index + RecycleRange < listSize)
                list[Index + RecycleRange].transform.SetParent(transformRecycleBox, false);

            LastIndex = Index;
        }

    }

    void OnEnable() {
        // Rebuilds only when the club changed since the last finished load.
        if (manager.ClubID != currentClub) {
            StartCoroutine(ReloadList(manager.Datas));
        }
    }

    // Use this for initialization
    void Start () {
        searchInp.onEndEdit.AddListener(OnSearchFilled);

        StartCoroutine(InitProcessing());
    }

    IEnumerator InitProcessing()
    {
        yield return manager.LoadData();
        yield return LoadList(manager.Datas);
        currentClub = manager.ClubID;
    }

    IEnumerator LoadList(List<JsonData> Datas) {
        int load = ++loads;
        yield return new WaitForEndOfFrame();

        DialogProgress dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#loading"), null, null, false);
        int size = Datas.Count;

        for (int i = 0; i != size && load == loads; ++i) {
            // list.Count is read before the add, so cards 0 to 6 go to the content; yielding after
            // each card spreads the work over frames.
            list.Add(CreateCard(Datas[i], list.Count <= ApplyRange ? transformContent : transformRecycleBox));
            yield return new WaitForEndOfFrame();
        }

        listSize = list.Count;

        dialog.Hide();
    }

    IEnumerator ReloadList(List<JsonData> Datas) {

        // A pull passes no list: the members are downloaded again and the cards are built from
        // the fresh copy.
        if (Datas == null) {
            yield return manager.LoadData();
            Datas = manager.Datas;
        }

        // Zero height makes CreateCard place the first new card at the top again.
        rectTransformScrollContent.sizeDelta = new Vector2(rectTransformScrollContent.sizeDelta.x, 0);

        foreach (GameObject item in list) {
            Destroy(item);
        }

        list.Clear();
        listSize = 0;
        Index = 0;
        LastIndex = 0;

        yield return LoadList(Datas);

        currentClub = manager.ClubID;

        isReloading = false;
    }

    GameObject CreateCard(JsonData Data, Transform parent) {
        GameObject card = Instantiate(Card);
        card.transform.SetParent(parent);

        // The card's top goes at minus the content height, then the content grows by the card's
        // height. With cards 200 high, the first three land at 0, -200 and -400.
        card.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-rectTransformScrollContent.sizeDelta.y );
        // SetParent above keeps world space, which can change the local scale; this restores the
        // prefab's scale.
        card.transform.localScale = Card.transform.localScale;

        card.GetComponent<MemberCard>().Data = Data;
        rectTransformScrollContent.offsetMin -= new Vector2(0, card.GetComponent<RectTransform>().sizeDelta.y);
        return card;
    }

    public void OnSearchFilled(string value) {
        
        if (value != string.Empty)
        {
            value = value.ToLower();
            // Case-insensitive substring match on 'HoTen' within the current club: 'an' matches
            // 'Lan' and 'AN'.
            var Datas = manager.Datas.Where(x => x["HoTen"].ToString().ToLower().Contains(value)).ToList();
            StartCoroutine(ReloadList(Datas));
        }
        else {
            StartCoroutine(ReloadList(manager.Datas));
        }
        
    }
}
