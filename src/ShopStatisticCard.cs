/*
 * Fills the name, date and fee labels from Data at Start and then removes itself, so Data must be
 * set before the card's first frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using LitJson;

public class ShopStatisticCard : MonoBehaviour {

	public JsonData Data { get; set; }

	[SerializeField]
	Text MemberName;
	[SerializeField]
	Text Date;
	[SerializeField]
	Text Fee;

	void Start () {
		MemberName.text = Data["TenHienThi"].ToString();
		Date.text = Data["ThoiGian"].ToString();
		Fee.text = string.Format("{0:#,##0 VND;(#,##0 VNĐ);''}", Convert.ToInt32(Data["Fee"].ToString()));

		Destroy (this);
	}
}
