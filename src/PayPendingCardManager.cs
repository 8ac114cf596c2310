/*
 * Loads the shop's pending-payment entries from the web service and stacks one card per entry in a
 * scroll view, keeping only about seven cards active at a time. Enabling the object starts a
 * reload. Pulling the content down past -150 also starts one, and isReloading blocks further pulls
 * until it ends. A reload destroys the old cards, resets the content height and window, then
 * downloads and adds the new cards one per frame. The scroll listener turns the scroll offset into
 * a row index and slides the window of active cards to match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using LitJson;


public class PayPendingCardManager : MonoBehaviour {

	[SerializeField]
	GameObject card;
	[SerializeField]
	RectTransform rect;
	[SerializeField]
	float yStep = 80f;
	[SerializeField]
	ScrollRect scrollRect;

	/// <summary>
	/// Index is the row at the top of the view, derived from the scroll offset; MaxIndex is the row
	/// the active window started at after the last scroll event.
	/// </summary>
	int Index, MaxIndex;

	/// <summary>
	/// Set when a pull starts a reload and cleared by ReloadList once loading ends, so one long
	/// pull does not start several reloads.
	/// </summary>
	bool isReloading;

	List<GameObject> list = new List<GameObject>(); 

	void OnEnable(){
		scrollRect.onValueChanged.AddListener(OnScrollValueChange);
		StartCoroutine (ReloadList());
	}

	void OnScrollValueChange(Vector2 value){

		if (!isReloading) {
			if (rect.anchoredPosition.y < -150f) {
				StartCoroutine (ReloadList());
				isReloading = true;
			}
		}

		if(list.Count < 7) return;

		// Example: with yStep 80 and an anchored y of 250, Index is 3; a negative y clamps to 0.
		Index = (int)(rect.anchoredPosition.y / yStep);
		if (Index < 0) Index = 0;
		if (Index > list.Count - 1) Index = list.Count - 1;

		// i is at least 1 here, so i - 1 stays in range.
		if (Index > MaxIndex) {
			// Scrolling down: each step hides the row leaving the top and shows row i+6, so rows i
			// to i+6 stay active; from 0 to 2, rows 0 and 1 go off and rows 7 and 8 come on.
			for (int i = MaxIndex + 1; i <= Index; i++) {
				if (list [i - 1].activeSelf)
					list [i - 1].SetActive (false);
				if (i + 6 < list.Count && !list [i + 6].activeSelf) 
					list [i + 6].SetActive (true);
			}
			MaxIndex = Index;
		}else if (Index < MaxIndex){
			// Scrolling up reverses this: row i is shown again and row i+7, now below the window,
			// is hidden.
			for (int i = MaxIndex - 1; i >= Index; i--) {
				if (!list [i].activeSelf ) 
					list [i].SetActive (true);
				if (i + 7 < list.Count && list [i + 7].activeSelf )
					list [i + 7].SetActive (false);
			}
			MaxIndex = Index;
		}
	}

	IEnumerator LoadList(){

		yield return new WaitForEndOfFrame ();

		var dialog = MaterialUI.DialogManager.ShowProgressCircular ("\n" + MsgManager.getAlertMSG ("#loading"));

		WWWForm form = new WWWForm ();
		form.AddField ("idshop", GlobalVariable.UserData ["IDChuoiShop"].ToString());
		WWW DatasDownloader = new WWW (WebServiceURL.payPendingURL, form);
		yield return DatasDownloader;
		if (!string.IsNullOrEmpty (DatasDownloader.error)) {
			dialog.Hide ();
			yield break;
		}

		JsonData Datas = JsonMapper.ToObject (DatasDownloader.text);
		yield return Datas;

		var size = Datas.Count;
		for (int i = 0; i < size; i++) {
			// The first card sits at -40, the next at -120; only the first seven start active,
			// matching MaxIndex 0.
			list.Add (CreateCard (Datas [i], -(40f + yStep * list.Count), list.Count < 7));
			// The content grows one step per card so the scroll range covers every card.
			rect.offsetMin -= new Vector2 (0, yStep);
			yield return new WaitForEndOfFrame ();
		}

		dialog.Hide ();
	}

	public IEnumerator ReloadList(){
		// On a failed request the list stays empty, and isReloading is still cleared after
		// LoadList returns.
		rect.sizeDelta = new Vector2 (rect.sizeDelta.x, 0);
		foreach (var o in list)
			Destroy(o);
		list.Clear ();
		MaxIndex = 0;
		yield return LoadList ();
		isReloading = false;
	}

	GameObject CreateCard(JsonData Data, float yPos, bool enable){
		var obj = Instantiate(card);
		obj.transform.SetParent(transform);
		obj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, yPos);
		obj.transform.localScale = card.transform.localScale;

		obj.GetComponent<PayPendingCard> ().Data = Data;
		obj.SetActive (enable);
		return obj;
	}
}
