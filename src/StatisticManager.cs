/*
 * Resets the total on enable and, one frame later, checks for a logged-in user; without one, an
 * alert offers a button that moves to LoginScreen. SumFee adds each fee and shows the total.
 * Disabling only resets the label, and Fee is cleared on the next enable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using MaterialUI;

public class StatisticManager : MonoBehaviour {

	[SerializeField]
	ScreenView screenView;

	[SerializeField]
	Text TotalFee;

	long Fee;

	void OnEnable () {
		Fee = 0;
		StartCoroutine (LoginChecking());
	}

	void OnDisable(){
		TotalFee.text = "0 VNĐ";
	}

	IEnumerator LoginChecking(){
		yield return new WaitForEndOfFrame ();
		if (GlobalVariable.UserData == null) {
			DialogManager.ShowAlert ("\n" + MsgManager.getAlertMSG ("#login_require"), () => {
				screenView.Transition ("LoginScreen");
			}, "<color=#009688>" + MsgManager.getUIMSG ("#login") + "</color>", null, null, null, "<color=#009688>Cancel</color>");
		}
	}

	public void SumFee(long fee){
		Fee += fee;
		TotalFee.text = string.Format("{0:#,##0 VND;(#,##0 VNĐ);''}", Fee);
	}
}
