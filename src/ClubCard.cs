/*
 * Shows one club's name from its JSON Data. When clicked, it passes that club's id and name to the
 * MemberManager and moves the member screen view to its member list.
 */
using UnityEngine;
using UnityEngine.UI;

using MaterialUI;
using JsonData = LitJson.JsonData;

public class ClubCard : MonoBehaviour
{
    ScreenView screenView;
    MemberManager manager;

    public JsonData Data { get; set; }
    [SerializeField]
    Text Name;

    void Start()
    {
        screenView = GameObject.FindGameObjectWithTag("MemberScreenView").GetComponent<ScreenView>();
        manager = FindObjectOfType<MemberManager>();

        Name.text = Data["TenNhom"] != null ? Data["TenNhom"].ToString() : string.Empty;
    }

    // Khi click vào thẻ Club
    public void CardClick()
    {
        // IDNhom must be integer text. The all card built by ClubCardManager carries "0" here.
        manager.ClubID = System.Convert.ToInt32(Data["IDNhom"].ToString());
        manager.ClubName.text = Data["TenNhom"] != null ? Data["TenNhom"].ToString() : string.Empty;
        screenView.Transition("MemberListView");
    }
}
