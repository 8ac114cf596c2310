/*
 * Shows one pending payment from Data, and on click passes that Data to the scene's
 * PayPendingManager.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class PayPendingCard : MonoBehaviour {

    [SerializeField]
    Text MemberName;
    [SerializeField]
    Text DealName;
    [SerializeField]
    Text DiscountPercent;

    PayPendingManager manager;

    public JsonData Data { get; set; }

    // Use this for initialization
    void Start () {
        manager = FindObjectOfType<PayPendingManager>();
        MemberName.text = Data["TenHienThi"].ToString();
        DealName.text = Data["TenUuDai"].ToString();
        // The rate is shown as given, with a percent sign: 15 becomes "15%".
        DiscountPercent.text = Data["TyLeChietKhau"].ToString()+"%";
	}
	
	public void CardClick () {
        manager.LoadContent(Data);
	}
}
