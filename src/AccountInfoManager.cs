/*
 * Shows the signed-in user's profile on an account screen and handles logout. OnEnable copies the
 * picture from a source RawImage and fills the text fields from keys in GlobalVariable.UserData.
 * LogOutClick asks for confirmation; on OK it clears the user data, starts the nav drawer's
 * ConfigLoginProcessing coroutine, and goes back one screen.
 */
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;

public class AccountInfoManager : MonoBehaviour {

    [SerializeField]
    private RawImage srcImage, Image;
    [SerializeField]
    private Text JoinDate, Name, Email, Phone, Birthday;
    [SerializeField]
    private NavDrawer nav;
    [SerializeField]
    private ScreenView screenView;
    //Function below using for user logout
    public void LogOutClick()
    {
        DialogManager.ShowAlert(
            "\n"+MsgManager.getAlertMSG("#logout_remind"),
            () =>
            {
                // UserData is cleared before the nav drawer's coroutine starts, so that coroutine
                // runs with no user set.
                GlobalVariable.UserData = null;
                StartCoroutine(nav.ConfigLoginProcessing());
                screenView.Back();
            },
            "<color=#009688>OK</color>",
            null,
            null,
            null,
            "<color=#009688>Cancel</color>"
        );
    }
    void OnEnable() // Function below using for Screen Account Info recognize user data
    {
        // The texture comparison acts as a change check: if the shown picture already matches the
        // source, none of the fields are refreshed.
        if (srcImage.texture != Image.texture)
        {
            Image.texture = srcImage.texture;
            // Each field turns a null value into empty text instead of calling ToString on null.
            JoinDate.text = string.Format(MsgManager.getUIMSG("#join_date"), GlobalVariable.UserData["TGThamGia"] == null ? string.Empty : GlobalVariable.UserData["TGThamGia"].ToString());
            Name.text = GlobalVariable.UserData["TenHienThi"] == null ? string.Empty : GlobalVariable.UserData["TenHienThi"].ToString();
            Email.text = GlobalVariable.UserData["Email"] == null ? string.Empty : GlobalVariable.UserData["Email"].ToString();
            Phone.text = GlobalVariable.UserData["Phone"] == null ? string.Empty : GlobalVariable.UserData["Phone"].ToString();
            Birthday.text = GlobalVariable.UserData["NgaySinh"] == null ? string.Empty : GlobalVariable.UserData["NgaySinh"].ToString();
        }
    }
}
