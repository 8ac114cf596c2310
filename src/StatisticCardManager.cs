/*
 * Loads the logged-in user's paid bills on enable, creates one card per bill 100 units apart and
 * adds each fee to StatisticManager. With no user data nothing is requested. Update slides a
 * window of seven active cards every frame. Disabling the object destroys the cards and resets the
 * content height.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

using MaterialUI;
using LitJson;

public class StatisticCardManager : MonoBehaviour {

	[SerializeField]
	GameObject StatisticCard;

	[SerializeField]
	StatisticManager statisticManager;

	[SerializeField]
	RectTransform rect;

	int Index, MaxIndex;

	List<GameObject> list = new List<GameObject>(); 

	float yStep = 100;

	void OnEnable(){
		if(GlobalVariable.UserData !=null)
			StartCoroutine (LoadStatisticList ());
	}

	void OnDisable(){
		RemoveList ();
		rect.sizeDelta -= new Vector2 (0, rect.sizeDelta.y);
	}

	void Update(){
		// With fewer than seven cards all are active.
		if(list.Count < 7) return;
		
		// Example: an anchored y of 350 over a step of 100 gives row 3.
		Index = (int)(rect.anchoredPosition.y / yStep);
		if (Index < 0) Index = 0;
		if (Index > list.Count - 1) Index = list.Count - 1;
		
		if (Index > MaxIndex) {
			// Scrolling down hides the row leaving the top and shows row i+6, keeping rows i to
			// i+6 active.
			for (int i = MaxIndex + 1; i <= Index; i++) {
				if (list [i - 1].activeSelf)
					list [i - 1].SetActive (false);
				if (i + 6 < list.Count && !list [i + 6].activeSelf) 
					list [i + 6].SetActive (true);
			}
			MaxIndex = Index;
		}else if (Index < MaxIndex){
			// Scrolling up shows row i again and hides row i+7.
			for (int i = MaxIndex - 1; i >= Index; i--) {
				if (!list [i].activeSelf ) 
					list [i].SetActive (true);
				if (i + 7 < list.Count && list [i + 7].activeSelf )
					list [i + 7].SetActive (false);
			}
			MaxIndex = Index;
		}
	}

	IEnumerator LoadStatisticList(){
		yield return new WaitForEndOfFrame ();
		WWWForm form = new WWWForm ();
		form.AddField ("username", GlobalVariable.UserData ["IDACC"].ToString());
		WWW dataDownloader = new WWW (WebServiceURL.statisticListURL, form);
		yield return dataDownloader;
		// The reply is parsed without checking the request's error field.
		JsonData StatisticCardDatas = JsonMapper.ToObject (dataDownloader.text);
		yield return StatisticCardDatas;
		var size = StatisticCardDatas.Count;
		for (int i = 0; i < size; i++) {
			statisticManager.SumFee (Convert.ToInt64(StatisticCardDatas [i] ["Fee"].ToString()));
			// Cards sit at -50, -150, -250 and so on; only rows 0 to 6 start active.
			list.Add (CreateCard (StatisticCardDatas [i], -(50 + yStep * i), i < 7));
			rect.offsetMin -= new Vector2 (0, yStep);
		}
	}

	void RemoveList(){
		rect.sizeDelta = new Vector2 (rect.sizeDelta.x, 0);
		foreach (var o in list)
			Destroy(o);
		list.Clear ();
		MaxIndex = 0;
	}

	GameObject CreateCard(JsonData StatisticCardData, float yPos, bool enable){
		var obj = Instantiate(StatisticCard);
		obj.transform.SetParent(transform);
		obj.transform.localScale = StatisticCard.transform.localScale;
		obj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, yPos);
		obj.GetComponent<StatisticCard> ().StatisticCardData = StatisticCardData;
		obj.SetActive (enable);
		return obj;
	}
}
