/*
 * Downloads the club list when the scene starts and builds one ClubCard per entry under this
 * object, behind a circular progress dialog. The first card is a made-up all-clubs card with id 0
 * and a localized name. Each card gets its JSON right after it is instantiated, before its own
 * Start reads it. On a download error the dialog closes and no cards are made, not even the all
 * card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using MaterialUI;

using JsonData = LitJson.JsonData;
using JsonMapper = LitJson.JsonMapper;

public class ClubCardManager : MonoBehaviour
{
    [SerializeField]
    GameObject Card;

    [SerializeField]
    RectTransform rect;
    [SerializeField]
    ScrollRect scrollRect;
    [SerializeField]
    MemberManager manager;
    [SerializeField]
    float yStep = 60; // Chiều cao tính theo pixel 1 thẻ club

    int Index, MaxIndex;

    List<GameObject> list = new List<GameObject>();
    List<string> clubs = new List<string>();

    void Start()
    {
        StartCoroutine(LoadList());
    }

    // Tải danh sách Club
    IEnumerator LoadList()
    {
        DialogProgress dialog = DialogManager.ShowProgressCircular("Đang lấy danh sách câu lạc bộ.", null, null, false);

        WWW DatasDownloader = new WWW(WebServiceURL.clubListURL);
        yield return DatasDownloader;
        if (!string.IsNullOrEmpty(DatasDownloader.error))
        {
            dialog.Hide();
            yield break;
        }

        // The reply must be a JSON array, since it is read by Count and index below.
        JsonData Datas = JsonMapper.ToObject(DatasDownloader.text);

        // Tạo thể All
        CreateCard(JsonMapper.ToObject("{\"IDNhom\":\"0\",\"CodeNhom\":\"WLINALL\",\"TenNhom\":\"" + MsgManager.getUIMSG("#all_club") + "\",\"GhiChu\":\"\"}"));

        int size = Datas.Count;
        for (int i = 0; i < size; i++)
        {
            // CreateCard returns a plain GameObject, so this yield only waits one frame, and the
            // cards appear one per frame.
            yield return CreateCard(Datas[i]);
        }

        dialog.Hide();
    }

    GameObject CreateCard(JsonData Data)
    {
        GameObject o = Instantiate(Card);
        o.transform.SetParent(transform); // set parent của instantiate
        o.transform.localScale = Card.transform.localScale;
        o.GetComponent<ClubCard>().Data = Data;

        return o;
    }
}
