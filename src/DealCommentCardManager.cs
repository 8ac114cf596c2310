/*
 * Each time the screen is enabled, loads the comments of the deal whose card was last clicked,
 * reading its IDUuDai through ObjectHolder.Object, and builds one row per comment in a scroll
 * content. Rows are created one after another. Each is fully loaded before it is placed under the
 * content parent or the recycle box and added to the list. OnDisable destroys the rows and resets
 * the content height and indexes, so each enable starts from an empty list. Scrolling moves a
 * window of rows between the two parents with the same index logic as DealCardManager, using a
 * range of 6.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using MaterialUI;
using LitJson;
using UnityEngine.UI;

public class DealCommentCardManager : MonoBehaviour
{

    [SerializeField]
    private GameObject Card;

    private int listSize;
    private List<GameObject> list = new List<GameObject>();

    [SerializeField]
    private RectTransform rectTransformScrollContent;

    //*** Recycle List Properties ***//
    [SerializeField]
    private Transform transformContent;
    [SerializeField]
    private Transform transformRecycleBox;
    private int Index = 0, LastIndex = 0, RecycleRange = 6, ApplyRange = 6;
    //*******************************//
    void OnEnable()
    {

        StartCoroutine(LoadList());

    }

    void OnDisable()
    {
        RemoveList();

    }
    //--------------------------------
    public void ScrollerScrollingChanged()
    {
        // listSize stays 0 while rows are still loading, so recycling starts only after the whole
        // list is built.
        if (listSize < ApplyRange) { return; }
        RectTransform rt = list[Index].GetComponent<RectTransform>();
        if (rectTransformScrollContent.anchoredPosition.y < Mathf.Abs(rt.anchoredPosition.y))
        {
            Index--;
        }
        else if (rectTransformScrollContent.anchoredPosition.y > Mathf.Abs(rt.anchoredPosition.y) + rt.sizeDelta.y)
        {
            Index++;
        }
        Index = Mathf.Clamp(Index, 0, listSize - 1);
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
            list[Index].transform.SetParent(transformContent, false);
            if (Index + RecycleRange < listSize)
            {
                list[Index + RecycleRange].transform.SetParent(transformRecycleBox, false);
            }
            LastIndex = Index;
        }
    }

    //Load List
    private IEnumerator LoadList()
    {
        yield return new WaitForEndOfFrame();
        DialogProgress dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#loading"), null, null, false);
        WWWForm form = new WWWForm();
        // Requires ObjectHolder.Object to hold a DealCard, which CardClick sets before this screen
        // opens.
        form.AddField("iduudai", ((DealCard)ObjectHolder.Object).Data["IDUuDai"].ToString());
        WWW DatasDownloader = new WWW(WebServiceURL.viewCommentURL, form);
        yield return DatasDownloader;
        if (!string.IsNullOrEmpty(DatasDownloader.error))
        {
            dialog.Hide();
            yield break;
        }
        JsonData Datas = JsonMapper.ToObject(DatasDownloader.text);
        int size = Datas.Count;
        Debug.Log(size);
        for (int i = 0; i < size; i++)
        {
            // Indices 0 to 6 go to the content parent and later rows go to the recycle box; each
            // CreateCard runs to completion before the next starts.
            yield return CreateCard(Datas[i], i <= ApplyRange ? transformContent : transformRecycleBox);
        }

        listSize = size;

        dialog.Hide();
    }

    private void RemoveList()
    {
        // The next LoadList does not reset the height, so it relies on this reset to place its
        // first row at the top.
        rectTransformScrollContent.sizeDelta = new Vector2(rectTransformScrollContent.sizeDelta.x, 0f);
        foreach (GameObject obj in list)
        {
            Destroy(obj);
        }
        list.Clear();
        listSize = 0;
        Index = 0;
        LastIndex = 0;
    }
    //-------------------------------
    private IEnumerator CreateCard(JsonData Data, Transform parent)
    {
        GameObject newCard = Instantiate(Card);
        // While loading, the row sits under the content parent; it moves to its target parent only
        // once LoadData is done.
        newCard.transform.SetParent(transformContent); //Load Data but it not affect to parent-child relation
        yield return newCard.GetComponent<DealCommentCard>().LoadData(Data);
        newCard.transform.SetParent(parent);
        // Places the row at the current bottom, then grows the content downward by the row's
        // height, as in DealCardManager.CreateCard.
        newCard.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -rectTransformScrollContent.sizeDelta.y);

        //Fix scale
        newCard.transform.localScale = Card.transform.localScale;

        rectTransformScrollContent.offsetMin -= new Vector2(0f, newCard.GetComponent<RectTransform>().sizeDelta.y);
        list.Add(newCard);
    }
}
