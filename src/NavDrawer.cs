/*
 * Sets up the side menu for the current user and handles its language, log-out and exit actions.
 * ConfigLoginProcessing reads GlobalVariable.UserData to choose the header image, name, role
 * subtitle and which menu buttons show. Log-out clears that data and runs the method again to get
 * the guest view. A language change stores the code in PlayerPrefs and GlobalVariable, then
 * reloads MainScene so its scripts start again with the new code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;
using MaterialUI;

public class NavDrawer : MonoBehaviour {

    /// <summary>
    /// Needs at least seven entries: 0 and 1 show for guests only, 2 to 4 for signed-in users, and
    /// 5 and 6 only for users whose shop id is above zero.
    /// </summary>
    [SerializeField]
    GameObject[] Buttons;
    [SerializeField]
    Texture2D defaultHeaderImage;
    [SerializeField]
    RawImage HeaderImage;
    [SerializeField]
    Text HeaderName;
    [SerializeField]
    Text Subtitle;
    [SerializeField]
    MaterialRadio RadioButtonLangeViet;
    [SerializeField]
    MaterialRadio RadioButtonLangeEng;

    // Use this for initialization
    void Start () {
        StartCoroutine(ConfigLoginProcessing());
        // The radio buttons mirror the current language; any code other than "vi" shows English as
        // chosen.
        if (GlobalVariable.LanguageCode == "vi")
        {
            RadioButtonLangeViet.TurnOn();
            RadioButtonLangeEng.TurnOff();
        }
        else {
            RadioButtonLangeViet.TurnOff();
            RadioButtonLangeEng.TurnOn();
        }
    }

    public IEnumerator ConfigLoginProcessing() {
        if (GlobalVariable.UserData != null)
        {
            JsonData UserData = GlobalVariable.UserData;

            // The photo download finishes before the name, subtitle and buttons are set, so those
            // keep their previous values until then.
            if (UserData["HinhAnhTV"] != null)
            {
                WWW wwwMemberImage = new WWW(UserData["HinhAnhTV"].ToString());
                yield return wwwMemberImage;
                HeaderImage.texture = wwwMemberImage.texture;
            }

            HeaderName.text = (UserData["TenHienThi"] == null) ? string.Empty : UserData["TenHienThi"].ToString();
            string type = (UserData["LoaiTV"] == null) ? string.Empty : UserData["LoaiTV"].ToString();
            // LoaiTV values from -1 to 5 map to role titles; any other value, or a missing one,
            // leaves the subtitle as it was.
            switch (type)
            {
                case "-1":
                    Subtitle.text = "Không là thành viên";
                    break;
                case "0":
                    Subtitle.text = "Đang xem xét";
                    break;
                case "1":
                    Subtitle.text = "Thành viên";
                    break;
                case "2":
                    Subtitle.text = "Ban chủ nhiệm";
                    break;
                case "3":
                    Subtitle.text = "Trưởng CLB";
                    break;
                case "4":
                    Subtitle.text = "Phó chủ tịch";
                    break;
                case "5":
                    Subtitle.text = "Chủ tịch";
                    break;
            }

            Buttons[0].SetActive(false); Buttons[1].SetActive(false);
            Buttons[2].SetActive(true); Buttons[3].SetActive(true); Buttons[4].SetActive(true);
            int Permission = 0;
            // A missing or empty IDChuoiShop counts as 0, which means no shop permission.
            if (UserData["IDChuoiShop"] != null && UserData["IDChuoiShop"].ToString() != string.Empty) {
                // Throws FormatException if IDChuoiShop is not an integer string.
                Permission = System.Convert.ToInt32(UserData["IDChuoiShop"].ToString());
            }

            if (Permission > 0)
            {
                Buttons[5].SetActive(true);
                Buttons[6].SetActive(true);
            }
            else {
                Buttons[5].SetActive(false);
                Buttons[6].SetActive(false);
            }
        }
        else
        {
            HeaderImage.texture = defaultHeaderImage;
            HeaderName.text = "Guest";
            Subtitle.text = "Welcome";

            Buttons[0].SetActive(true); Buttons[1].SetActive(true);
            Buttons[2].SetActive(false); Buttons[3].SetActive(false); Buttons[4].SetActive(false);
            Buttons[5].SetActive(false);
            Buttons[6].SetActive(false);
        }

    }
    
    public void ExitClick() {
        Application.Quit();
    }

    public void ChangeLanguageClick(string code) {
        StartCoroutine(ChangeLanguageProcessing(code));
    }

    public void LogOutClick() {
        // Only OK clears the user, and ConfigLoginProcessing then takes the guest branch; Cancel
        // changes nothing.
        DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#logout_remind"), () => {
            GlobalVariable.UserData = null;
            StartCoroutine(ConfigLoginProcessing());
        }, "<color=#009688>OK</color>", null, null, null, "<color=#009688>Cancel</color>");
    }

    IEnumerator ChangeLanguageProcessing(string code) {
        DialogProgress dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#processing"), null, null, false);
        // Any code other than "vi" is stored as "en".
        if (code == "vi")
        {
            PlayerPrefs.SetString("LanguageCode","vi");
            GlobalVariable.LanguageCode = "vi";
        }
        else {
            PlayerPrefs.SetString("LanguageCode", "en");
            GlobalVariable.LanguageCode = "en";
        }
        PlayerPrefs.Save();
        // WaitForSeconds counts scaled time, so the pause before the reload is two real seconds
        // only at time scale 1.
        yield return new WaitForSeconds(2);
        SceneManager.LoadScene("MainScene");
    }
}
