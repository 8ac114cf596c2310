/*
 * Lists the logged-in user's registered deals each time the object is enabled, and destroys the
 * list on disable. Cards are stacked downward in a scroll content whose height grows by each
 * card's height. Only a window of cards sits under the visible content; the rest wait in a recycle
 * box. ScrollerScrollingChanged tracks the top card and moves one card at each end of the window
 * between the two parents as the scroll crosses card edges.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using MaterialUI;
using System.Collections.Generic;

using JsonData = LitJson.JsonData;
using JsonMapper = LitJson.JsonMapper;

public class RegisteredDealManager : MonoBehaviour
{
    [SerializeField]
    GameObject Card;
    List<GameObject> list = new List<GameObject>();
    int listSize;
    [SerializeField]
    RectTransform rectTransformScrollContent;
    [SerializeField]
    Transform transformContent;
    [SerializeField]
    Transform transformRecycleBox;
    int RecycleRange = 3;
    int ApplyRange = 3;
    int Index, LastIndex;

    void OnEnable()
    {
        StartCoroutine(LoadList());
    }

    void OnDisable()
    {
        RemoveList();
    }

    public void ScrollerScrollingChanged()
    {
        // listSize stays 0 until loading finishes, so scrolling during the load does nothing, and
        // so does any list shorter than ApplyRange.
        if (listSize < ApplyRange)
            return;

        RectTransform rect = list[Index].GetComponent<RectTransform>();

        // Index is the card at the top of the view. It steps back when the content offset is above
        // that card's top, and forward once the offset is past its bottom, one card per call.
        if (rectTransformScrollContent.anchoredPosition.y < Mathf.Abs(rect.anchoredPosition.y))
        {
            Index--;
        }
        else if (rectTransformScrollContent.anchoredPosition.y > Mathf.Abs(rect.anchoredPosition.y) + rect.sizeDelta.y)
        {
            Index++;
        }

        Index = Mathf.Clamp(Index, 0, listSize - 1);

        // Scrolling down from card 2 to 3 with RecycleRange 3 parks card 2 and brings back card 5.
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
            // Scrolling up from card 3 to 2 restores card 2 and parks card 5.
            list[Index].transform.SetParent(transformContent, false);

            if (Index + RecycleRange < listSize)
            {
                list[Index + RecycleRange].transform.SetParent(transformRecycleBox, false);
            }

            LastIndex = Index;
        }
    }

    // Tải danh sách Deal đã đăng kí
    IEnumerator LoadList()
    {
        yield return new WaitForEndOfFrame();

        DialogProgress dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#loading"), null, null, false);
        WWWForm form = new WWWForm();
        // UserData must be set before this object is enabled.
        form.AddField("username", GlobalVariable.UserData["IDACC"].ToString());

        WWW DatasDownloader = new WWW(WebServiceURL.registeredDealURL, form);
        yield return DatasDownloader;
        if (!string.IsNullOrEmpty(DatasDownloader.error))
        {
            dialog.Hide();
            yield break;
        }

        JsonData Datas = JsonMapper.ToObject(DatasDownloader.text);
        yield return Datas;

        int size = Datas.Count;
        for (int i = 0; i < size; i++)
        {
            // The test is on the count before adding, so cards 0 to 3 start under the content and
            // the rest start in the recycle box.
            list.Add(CreateCard(Datas[i], list.Count <= ApplyRange ? transformContent : transformRecycleBox));
            yield return new WaitForEndOfFrame();
        }

        // Set only after every card is made, which turns on the scroll handling.
        listSize = list.Count;

        dialog.Hide();
    }

    void RemoveList()
    {
        // Resets the content height, so the next load stacks cards from the top again.
        rectTransformScrollContent.sizeDelta = new Vector2(rectTransformScrollContent.sizeDelta.x, 0);

        foreach (GameObject go in list)
            Destroy(go);

        list.Clear();
        listSize = 0;
        Index = 0;
        LastIndex = 0;
    }

    GameObject CreateCard(JsonData Data, Transform parent)
    {
        GameObject o = Instantiate(Card);
        o.transform.SetParent(parent);
        // Places the card at the content's current bottom. After two 120-pixel cards, the third
        // goes to y = -240. Lowering offsetMin then grows the content by this card's height.
        o.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -rectTransformScrollContent.sizeDelta.y);
        o.transform.localScale = Card.transform.localScale;
        o.GetComponent<DealCard>().Data = Data;

        rectTransformScrollContent.offsetMin -= new Vector2(0, o.GetComponent<RectTransform>().sizeDelta.y);
        return o;
    }
}
