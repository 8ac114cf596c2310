/*
 * Signs the user in with a username and password, or with Facebook. Both routes post to a check
 * URL and treat a reply containing "pass" as success. On success they fetch member info and store
 * the first record of the returned JSON in GlobalVariable.UserData, with its picture field turned
 * into a full address. Each route then waits for the nav drawer's ConfigLoginProcessing. The
 * Facebook route first makes sure the SDK is initialized and the user is logged in with read
 * permissions. It then reads the first name and calls FbLoginChecking with the Facebook user id.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MaterialUI;
using Facebook.Unity;
using System.Collections.Generic;

public class LoginManager : MonoBehaviour {

    [SerializeField]
    private InputField Username,Password;
    [SerializeField]
    private ScreenView screenView;
    [SerializeField]
    private NavDrawer Nav;
    /// <summary>
    /// Both fields are cleared each time the screen is shown, so earlier credentials do not
    /// reappear.
    /// </summary>
    void OnEnable()
    {
        Username.text = null;
        Password.text = null;
    }
    //Function below using for request login to system
    public void LoginButtonClick()
    {
        if (Username.text.Length < 1 || Password.text.Length < 1)
        {
            DialogManager.ShowAlert(
                "\n"+MsgManager.getAlertMSG("#info_require"),
                null,
                "<color=#009688>OK</color>"
            );
        }
        else
            StartCoroutine(LoginChecking());
    }
    //Function below using for request login to system with facebook account
    public void FBLoginClick()
    {
        // The login-or-fetch decision inside the Init callback repeats the two else branches. When
        // the SDK is not yet initialized, that step can only run after Init completes. All three
        // paths end in FetchFBProfile.
        if (!FB.IsInitialized)
            FB.Init(
            () =>
            {
                if (!FB.IsLoggedIn)
                {
                    List<string> permissions = new List<string>();
                    permissions.Add("public_profile");
                    permissions.Add("email");
                    permissions.Add("user_friends");
                    // FBHandleResult runs when the login dialog completes.
                    FB.LogInWithReadPermissions(permissions, FBHandleResult);
                }
                else
                {
                    FetchFBProfile();
                }
            });
        else if (!FB.IsLoggedIn)
        {
            List<string> permissions = new List<string>();
            permissions.Add("public_profile");
            permissions.Add("email");
            permissions.Add("user_friends");
            FB.LogInWithReadPermissions(permissions, FBHandleResult);
        }
        else
        {
            FetchFBProfile();
        }
    }
    //Function below using for recheck login info
    private void FBHandleResult(IResult result)
    {
        // A null result is ignored. Otherwise the profile is fetched only if the attempt left
        // FB.IsLoggedIn true, so an unsuccessful login ends without a message.
        if (result == null)
            return;

        if (FB.IsLoggedIn)
            FetchFBProfile();
    }
    //Function below using for Fetching facebook access
    private void FetchFBProfile()
    {
        // Only the first_name field is requested, with an empty parameter dictionary.
        FB.API("/me?fields=first_name", HttpMethod.GET, FetchProfileCallback, new Dictionary<string, string>());
    }
    //Function below using for Fetched Facebook's profile
    private void FetchProfileCallback(IGraphResult result)
    {
        IDictionary<string, object> profile = result.ResultDictionary;

        // The user id comes from the current access token, not from the result. The first name is
        // sent as the nickname.
        StartCoroutine(FbLoginChecking(AccessToken.CurrentAccessToken.UserId, profile["first_name"].ToString()));
    }
    //Function below using for request login to system with facebook account
    IEnumerator FbLoginChecking(string UserID, string Name)
    {
        var dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#authorizing"));

        WWWForm form = new WWWForm();
        form.AddField("idface", UserID);
        form.AddField("nickface", Name);
        WWW loginChecker = new WWW(WebServiceURL.checkLoginFbURL, form);
        yield return loginChecker;

        if (loginChecker.text.Contains("pass"))
        {
            WWWForm infoForm = new WWWForm();
            // The Facebook user id is sent as the username for the member-info lookup.
            infoForm.AddField("username", UserID);
            WWW infoGetter = new WWW(WebServiceURL.getInfoMemberURL, infoForm);
            yield return infoGetter;

            // Each yield return here yields the assigned value, which a Unity coroutine treats as
            // a one-frame wait. These three steps therefore run on successive frames. Indexing [0]
            // next relies on the parsed JSON being an array.
            yield return GlobalVariable.UserData = LitJson.JsonMapper.ToObject(infoGetter.text);
            // The picture field is replaced with the Facebook Graph large-picture address built
            // from the user id.
            yield return GlobalVariable.UserData[0]["HinhAnhTV"] = string.Format("https://graph.facebook.com/{0}/picture?type=large",UserID);
            // UserData is narrowed to its first record, so readers such as AccountInfoManager
            // index fields directly.
            yield return GlobalVariable.UserData = GlobalVariable.UserData[0];

            // Yielding the nav drawer's enumerator waits for it to finish before leaving the
            // screen.
            yield return Nav.ConfigLoginProcessing();
            // Facebook login returns to the previous screen, while password login moves to
            // DealScreen.
            screenView.Back();
        }
        else
        {
            DialogManager.ShowAlert(
                "\n"+MsgManager.getAlertMSG("#login_incorrect"),
                null,
                "<color=#009688>OK</color>"
            );
        }
        // The spinner is hidden after either branch.
        dialog.Hide();
    }
    //Function below using for request login to system
    IEnumerator LoginChecking()
    {
        var dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#authorizing"));

        WWWForm form = new WWWForm();
        form.AddField("username", Username.text);
        form.AddField("password", Password.text);
        WWW loginChecker = new WWW(WebServiceURL.checkLoginURL, form);
        yield return loginChecker;

        if (loginChecker.text.Contains("pass"))
        {
            WWWForm infoForm = new WWWForm();
            infoForm.AddField("username", Username.text);
            WWW infoGetter = new WWW(WebServiceURL.getInfoMemberURL,infoForm);
            yield return infoGetter;

            yield return GlobalVariable.UserData = LitJson.JsonMapper.ToObject(infoGetter.text);
            // The stored picture value is prefixed with WebServiceURL.ImageSourceURL.
            yield return GlobalVariable.UserData[0]["HinhAnhTV"]=WebServiceURL.ImageSourceURL + GlobalVariable.UserData[0]["HinhAnhTV"];
            yield return GlobalVariable.UserData = GlobalVariable.UserData[0];

            yield return Nav.ConfigLoginProcessing();
            screenView.Transition("DealScreen");
        }
        else
        {
            DialogManager.ShowAlert(
                "\n"+MsgManager.getAlertMSG("#login_incorrect"),
                null,
                "<color=#009688>OK</color>"
            );
        }
        dialog.Hide();
    }
}
