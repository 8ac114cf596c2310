/*
 * Keeps a running total of the fees passed to SumFee and shows it formatted. The total is reset on
 * enable and disable, and disabling clears the label because zero formats as empty text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopStatisticManager : MonoBehaviour {

	[SerializeField]
	Text TotalFee;

	long Fee;

	void OnEnable () {
		Fee = 0;
	}

	void OnDisable(){
		Fee = 0;
		TotalFee.text = string.Format("{0:#,##0 VND;(#,##0 VNĐ);''}", Fee);
	}

	public void SumFee(long fee){
		Fee += fee;
		TotalFee.text = string.Format("{0:#,##0 VND;(#,##0 VNĐ);''}", Fee);
	}
}
