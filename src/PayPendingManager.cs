/*
 * Shows one pending entry, computes the payment fee from the sales figure typed in and the entry's
 * discount percent, and posts the bill after the user confirms. LoadContent must run first,
 * because it sets entryData, and PayFeeCal and SavePendingClick do nothing without it. A
 * successful save clears the form and entryData and reloads the card list.
 */
using System;
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using LitJson;
using MaterialUI;

public class PayPendingManager : MonoBehaviour {

	[SerializeField]
	Text MemberName;
	[SerializeField]
	Text DealName;
	[SerializeField]
	Text DiscountPercent;
	[SerializeField]
	Text PayFee;
	[SerializeField]
	InputField inputSales;
	[SerializeField]
	PayPendingCardManager cardManager;

	JsonData entryData;
	long Fee;

	public void LoadContent(JsonData Data){
		entryData = Data;
		MemberName.text = Data ["TenHienThi"].ToString();
		DealName.text = Data ["TenUuDai"].ToString();
		DiscountPercent.text = Data ["TyLeChietKhau"].ToString() + "%";
		inputSales.text = string.Empty;
	}

	public void PayFeeCal(){
		if (entryData == null)
			return;
		// The field is expected to hold a whole number.
		var sales = Convert.ToInt64 (inputSales.text);
		var percent = Convert.ToInt32 (entryData ["TyLeChietKhau"].ToString ());
		// Integer division drops the remainder, then rounds down to a thousand: sales 1,234,567 at
		// 10% gives 1,111,110, then 1,111,000.
		Fee = sales * (100 - percent) / 100 / 1000 * 1000;
		// The three sections format positive values, negative values in brackets, and zero as
		// empty text.
		PayFee.text = string.Format("{0:#,##0 VND;(#,##0 VND);''}", Fee);
	}

	public void SavePendingClick(){
		if (entryData == null)
			return;
		
		// The save runs only from the OK button.
		DialogManager.ShowAlert ("Are you sure ?", () => {
			StartCoroutine(SavePendingProcessing());
		}, "<color=#009688>OK</color>", null, null, null, "<color=#009688>Cancel</color>");
	}

	IEnumerator SavePendingProcessing(){

		var dialog = MaterialUI.DialogManager.ShowProgressCircular ("\n" + MsgManager.getAlertMSG ("#processing"));
		// With no sales figure the alert shows and nothing is sent, but the progress dialog is
		// still hidden at the end.
		if (inputSales.text.Length < 1) {
			DialogManager.ShowAlert ("Input Missing", null, "<color=#009688>OK</color>");
		} else {
			WWWForm form = new WWWForm ();
			form.AddField ("username", entryData ["IDACC"].ToString ());
			form.AddField ("idshop", entryData ["IDChuoiShop"].ToString ());
			form.AddField ("iduudai", entryData ["IDUuDai"].ToString ());
			form.AddField ("hanguudai", entryData ["HangUuDai"].ToString ());
			form.AddField ("chietkhau", entryData ["TyLeChietKhau"].ToString ());
			form.AddField ("doanhso", inputSales.text);
			// Sends the fee from the last PayFeeCal call; it is not computed again here.
			form.AddField ("phithanhtoan", Fee.ToString());

			WWW www = new WWW (WebServiceURL.savePendingURL, form);

			yield return www;

			string result = www.text;
			// A failed request or a reply with "-1" is a failure; any other reply counts as success.
			if (!string.IsNullOrEmpty (www.error) || result.Contains ("-1")) {
				DialogManager.ShowAlert ("Fail", null, "<color=#009688>OK</color>");
			} else {

				DialogManager.ShowAlert ("OK", null, "<color=#009688>OK</color>");

				// Clearing entryData turns PayFeeCal and SavePendingClick into no-ops until
				// another entry is loaded.
				entryData = null;
				MemberName.text = string.Empty;
				DealName.text = string.Empty;
				DiscountPercent.text = string.Empty;
				PayFee.text = string.Empty;
				inputSales.text = string.Empty;

				StartCoroutine(cardManager.ReloadList());
			}
		}
		dialog.Hide ();
	}
}
