/*
 * Requests a password reset from a username and phone number. Both inputs are cleared each time
 * the screen is enabled. ResetPassClick checks that both are filled, then starts
 * ForgotPassProcessing. That coroutine shows a spinner, posts the form to resetPassURL, and waits
 * for the reply. Any reply text containing "reset" counts as success and opens a modal alert whose
 * OK goes back one screen; any other reply shows an error alert.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MaterialUI;

public class ForgotPassManager : MonoBehaviour
{
    [SerializeField]
    private InputField Username, Phone;
    [SerializeField]
    private ScreenView screenView;
    void OnEnable()
    {
        Username.text = null;
        Phone.text = null;
    }
    //Function below using for request resetting password
    public void ResetPassClick()
    {
        // A length below 1 means the field is empty. A value of only spaces passes this check.
        if (Username.text.Length < 1 || Phone.text.Length < 1)
        {
            DialogManager.ShowAlert(
                "\n"+MsgManager.getAlertMSG("#info_require"),
                null,
                "<color=#009688>OK</color>"
            );
        }
        else
            StartCoroutine(ForgotPassProcessing());
    }
    IEnumerator ForgotPassProcessing()
    {
        var dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#processing"));

        WWWForm form = new WWWForm();
        form.AddField("username", Username.text);
        form.AddField("dienthoat", Phone.text);
        WWW ForgotProcessor = new WWW(WebServiceURL.resetPassURL, form);
        yield return ForgotProcessor;

        // This is a substring check, so any response whose text contains "reset" is treated as
        // success.
        if (ForgotProcessor.text.Contains("reset"))
        {
            var msgBox = DialogManager.CreateAlert();
            msgBox.Initialize("\n" + MsgManager.getAlertMSG("#forgot_successful"),
                () => 
                {
                    screenView.Back();
                }, "<color=#009688>OK</color>");
            msgBox.ShowModal();
        }
        else
        {
            DialogManager.ShowAlert(
                "\n"+ MsgManager.getAlertMSG("#forgot_incorrect"),
                null,
                "<color=#009688>OK</color>"
            );
        }
        // The spinner is hidden only after the request finishes, whichever branch ran.
        dialog.Hide();
    }
}
