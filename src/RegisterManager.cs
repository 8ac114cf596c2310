/*
 * Handles sign-up through a form and sign-in through Facebook. Both paths end by fetching the
 * member record, storing it in GlobalVariable.UserData, updating the nav drawer and moving to
 * DealScreen. RegisterConfirm checks the fields locally and only then starts RegisterProcessing.
 * The Facebook path runs FBLoginClick, a login if needed, FetchFBProfile, FetchProfileCallback,
 * then FbLoginChecking. FbLoginChecking asks the server to accept the Facebook user and looks the
 * member up by the Facebook user id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MaterialUI;
using System;
using System.Linq;
using Facebook.Unity;
using LitJson;

public class RegisterManager : MonoBehaviour
{

    [SerializeField]
    private InputField FullName;
    [SerializeField]
    private InputField Username;
    [SerializeField]
    private InputField Email;
    [SerializeField]
    private InputField Phone;
    [SerializeField]
    private InputField Password;
    [SerializeField]
    private InputField RePassword;

    [SerializeField]
    private ScreenView screenView;
    [SerializeField]
    private NavDrawer Nav;

    //--------------------
    private void OnEnable()
    {
        // Clears every field each time the screen is shown.
        FullName.text = null;
        Username.text = null;
        Email.text = null;
        Phone.text = null;
        Password.text = null;
        RePassword.text = null;
    }

    //--------------------
    //----------------------------------------------- 

    //Register && Login
    public void RegisterConfirm()
    {
        // Every field must have at least one character; otherwise an alert shows and its OK
        // handler clears Email.
        if (FullName.text.Length < 1 || Username.text.Length < 1 || Email.text.Length < 1 || Phone.text.Length < 1 || Password.text.Length < 1 || RePassword.text.Length < 1) //Check full
        {
            DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#info_require"), () =>
            {
                Email.text = string.Empty;
            }, "<color=#009688>OK</color>", null, null, null, null);
            return;
        }

        // The only email check is that it contains an "@".
        if (!Email.text.Contains("@"))
        {
            DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#email_invalid"), () =>
            {
                Email.text = string.Empty;
            }, "<color=#009688>OK</color>", null, null, null, null);
            return;
        }
        // Both passwords must compare equal; on a mismatch both are cleared.
        if (Password.text.CompareTo(RePassword.text) != 0)
        {
            DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#confirm_invalid"), () =>
            {
                Password.text = string.Empty;
                RePassword.text = string.Empty;
            }, "<color=#009688>OK</color>", null, null, null, null);
            return;
        }
        StartCoroutine(RegisterProcessing());
    }
    //
    private IEnumerator RegisterProcessing()
    {
        DialogProgress dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#processing"), null, null, false);
        WWWForm form = new WWWForm();
        form.AddField("hoten", FullName.text);
        form.AddField("email", Email.text);
        form.AddField("phone", Phone.text);
        form.AddField("username", Username.text);
        form.AddField("password", Password.text);
        WWW registerProcessor = new WWW(WebServiceURL.registerURL, form);
        yield return registerProcessor;
        // A network error or any "-1" in the response text counts as a failed sign-up and shows
        // the invalid email message.
        if (!string.IsNullOrEmpty(registerProcessor.error) || registerProcessor.text.Contains("-1"))
        {
            DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#email_invalid"), null, "Đồng Ý", null, null, null, null);
        }
        else
        {
            WWWForm infoForm = new WWWForm();
            infoForm.AddField("username", Username.text);
            // The member is looked up by the username just registered.
            WWW infoGetter = new WWW(WebServiceURL.getInfoMemberURL, infoForm);
            yield return infoGetter;

            //Add is picture url completed
            yield return GlobalVariable.UserData = JsonMapper.ToObject(infoGetter.text);
            // The response is a JSON array. Its first element's HinhAnhTV gets the image server
            // prefix before UserData is replaced by that element on the next line, and each of
            // these yields waits one frame.
            yield return GlobalVariable.UserData[0]["HinhAnhTV"] = WebServiceURL.ImageSourceURL + GlobalVariable.UserData[0]["HinhAnhTV"];
            yield return GlobalVariable.UserData = GlobalVariable.UserData[0];

            // Waits on what ConfigLoginProcessing returns before the screen changes.
            yield return Nav.ConfigLoginProcessing();
            screenView.Transition("DealScreen");
        }

        dialog.Hide();
    }

    //------------------------------------------ Facebook
    // FACEBOOK SCRIPTING ***********************************************************************
    public void FBLoginClick()
    {
        // There are three cases. If the SDK is not initialized, Init runs first and its callback
        // logs in or fetches. If it is initialized but logged out, it logs in. If it is already
        // logged in, the profile is fetched directly.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(() =>
            {
                if (!FB.IsLoggedIn)
                {
                    // Only the public_profile permission is requested.
                    var permissions = new List<string>() { "public_profile" };
                    FB.LogInWithReadPermissions(permissions, FBHandleResult);
                }
                else
                {
                    FetchFBProfile();
                }
            });
        }
        else if (!FB.IsLoggedIn)
        {
            var permissions = new List<string>() { "public_profile" };
            FB.LogInWithReadPermissions(permissions, FBHandleResult);
        }
        else
        {
            FetchFBProfile();
        }
    }
    private void FBHandleResult(IResult result) {
        // A missing result or a login that did not complete, such as a cancel, ends the flow
        // without a message.
        if (result == null || !FB.IsLoggedIn) {
            return;
        }
        
        FetchFBProfile();

    }

    private void FetchFBProfile() {
        // Asks the Graph API for the current user's first name only.
        var query = "/me?fields=first_name";
        FB.API(query, HttpMethod.GET, FetchProfileCallback, new Dictionary<string, string>());
    }

    private void FetchProfileCallback(IGraphResult result) {
        // The Facebook user id comes from the current access token, and first_name comes from this
        // result, which must hold that key.
        var resultDict = result.ResultDictionary;
        //Authorizing Process
        StartCoroutine(FbLoginChecking(AccessToken.CurrentAccessToken.UserId, resultDict["first_name"].ToString()));
    }

    private IEnumerator FbLoginChecking(string UserID, string Name)
    {
        DialogProgress dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#authorizing"), null, null, false);

        WWWForm form = new WWWForm();
        form.AddField("idface", UserID);
        form.AddField("nickface", Name);
        WWW loginChecker = new WWW(WebServiceURL.checkLoginFbURL, form);
        yield return loginChecker;
        // Success is any response text containing "pass"; anything else, including an empty reply,
        // shows the incorrect-login alert.
        if (loginChecker.text.Contains("pass")) //Fb login successfully completed
        {
            WWWForm infoForm = new WWWForm();
            // The Facebook user id serves as the username for the member lookup.
            infoForm.AddField("username", UserID);
            WWW infoGetter = new WWW(WebServiceURL.getInfoMemberURL, infoForm);
            yield return infoGetter;
            yield return GlobalVariable.UserData = JsonMapper.ToObject(infoGetter.text);
            // The stored picture becomes the user's large Facebook profile picture instead of a
            // server image.
            yield return GlobalVariable.UserData[0]["HinhAnhTV"] = "https://graph.facebook.com/" + UserID + "/picture?type=large";
            yield return GlobalVariable.UserData = GlobalVariable.UserData[0];
            yield return Nav.ConfigLoginProcessing();
            screenView.Transition("DealScreen");

        }
        else { //Fb login failed
            DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#login_incorrect"), null, "<color=#009688>OK</color>", null, null, null, null);
        }
        // The progress dialog is hidden after either outcome.
        dialog.Hide();

    }
}
