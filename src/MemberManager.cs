using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using MaterialUI;
using UnityEngine.UI;

/// <summary>
/// Holds every downloaded member row; Datas filters those rows by ClubID when they are read.
/// </summary>
public class MemberManager : MonoBehaviour {

    JsonData MemberDatas;
    public Text ClubName;
    public int ClubID;

    /// <summary>
    /// ClubID 0 or below means all clubs. A new list is built on every read; it is empty until
    /// MemberDatas is loaded.
    /// </summary>
    public List<JsonData> Datas {
        get {
            List<JsonData> list = new List<JsonData>();
            int size = MemberDatas == null ? 0 : MemberDatas.Count;
            for (int i = 0; i != size; ++i) {
                if (ClubID > 0) {
                    if (System.Convert.ToInt32(MemberDatas[i]["IDCLB"].ToString()) == ClubID) {
                        list.Add(MemberDatas[i]);
                    }
                }
                else {
                    list.Add(MemberDatas[i]);
                }
            }
            return list;
        }
    }

    public IEnumerator LoadData()
    {
        WWWForm form = new WWWForm();
        form.AddField("idthutu", 0);
        // The request asks for the first 10 members, starting at position 0.
        form.AddField("soluong", 10);
        WWW DatasDownloader = new WWW(WebServiceURL.memberListURL,form);
        yield return DatasDownloader;
        // A failed download keeps the members loaded before.
        if (string.IsNullOrEmpty(DatasDownloader.error)) MemberDatas = JsonMapper.ToObject(DatasDownloader.text);
    }

    /// <summary>
    /// MemberDatas is null until the new download finishes, so Datas is empty during that time.
    /// </summary>
    public void ReLoad() {
        MemberDatas = null;
        StartCoroutine(LoadData());
    }

}
