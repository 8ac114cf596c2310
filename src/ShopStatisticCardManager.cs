/*
 * Loads the shop's paid bills each time the object is enabled, creates one card per bill and adds
 * each fee to the ShopStatisticManager total. Disabling it destroys the cards and resets the
 * content height. All cards are created in one frame. The scroll listener is added once in Start
 * and keeps a window of nine cards active.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using LitJson;

public class ShopStatisticCardManager : MonoBehaviour {

	[SerializeField]
	GameObject Card;

	[SerializeField]
	ShopStatisticManager manager;

	[SerializeField]
	RectTransform rect;

	[SerializeField]
	ScrollRect scrollRect;

	int Index, MaxIndex;

	List<GameObject> list = new List<GameObject>(); 

	float yStep = 80;

	void Start () {
		scrollRect.onValueChanged.AddListener (OnScrollValueChange);
	}

	void OnEnable(){
		StartCoroutine (LoadList ());
	}

	void OnDisable(){
		RemoveList ();
		rect.sizeDelta -= new Vector2 (0, rect.sizeDelta.y);
	}

	void OnScrollValueChange(Vector2 value){
		// With fewer than nine cards all are active, so no windowing is needed.
		if(list.Count < 9) return;
		
		// Example: an anchored y of 170 over a step of 80 gives row 2.
		Index = (int)(rect.anchoredPosition.y / yStep);
		if (Index < 0) Index = 0;
		if (Index > list.Count - 1) Index = list.Count - 1;

		if (Index > MaxIndex) {
			// Scrolling down hides the row leaving the top and shows row i+8, keeping rows i to
			// i+8 active.
			for (int i = MaxIndex + 1; i <= Index; i++) {
				if (list [i - 1].activeSelf)
					list [i - 1].SetActive (false);
				if (i + 8 < list.Count && !list [i + 8].activeSelf) 
					list [i + 8].SetActive (true);
			}
			MaxIndex = Index;
		}else if (Index < MaxIndex){
			// Scrolling up shows row i again and hides row i+9, which is now below the window.
			for (int i = MaxIndex - 1; i >= Index; i--) {
				if (!list [i].activeSelf ) 
					list [i].SetActive (true);
				if (i + 9 < list.Count && list [i + 9].activeSelf )
					list [i + 9].SetActive (false);
			}
			MaxIndex = Index;
		}
	}

	IEnumerator LoadList(){
		yield return new WaitForEndOfFrame ();
		var dialog = MaterialUI.DialogManager.ShowProgressCircular ("\n" + MsgManager.getAlertMSG ("#loading"));
		WWWForm form = new WWWForm ();
		form.AddField ("idchuoishop", GlobalVariable.UserData ["IDChuoiShop"].ToString ());
		WWW dataDownloader = new WWW (WebServiceURL.paidListURL, form);
		yield return dataDownloader;
		if (!string.IsNullOrEmpty (dataDownloader.error)) {
			dialog.Hide ();
			yield break;
		}
		JsonData Datas = JsonMapper.ToObject (dataDownloader.text);
		yield return Datas;
		var size = Datas.Count;
		for (int i = 0; i < size; i++) {
			// Each bill's fee is added to the running total before its card is made.
			manager.SumFee (Convert.ToInt64(Datas [i] ["Fee"].ToString()));
			// Cards sit at -40, -120, -200 and so on; only rows 0 to 8 start active, matching
			// MaxIndex 0.
			list.Add (CreateCard (Datas [i], -(40 + yStep * i), i < 9));
			rect.offsetMin -= new Vector2 (0, yStep);
		}
		dialog.Hide ();
	}

	void RemoveList(){
		rect.sizeDelta = new Vector2 (rect.sizeDelta.x, 0);
		foreach (var o in list)
			Destroy(o);
		list.Clear ();
		MaxIndex = 0;
	}

	GameObject CreateCard(JsonData Data, float yPos, bool enable){
		var obj = Instantiate(Card);
		obj.transform.SetParent(transform);
		obj.transform.localScale = Card.transform.localScale;
		obj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, yPos);
		obj.GetComponent<ShopStatisticCard> ().Data = Data;
		obj.SetActive (enable);
		return obj;
	}
}
