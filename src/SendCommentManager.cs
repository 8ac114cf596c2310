/*
 * Sends the text typed in CommentInput as feedback on the deal whose DealCard is in
 * ObjectHolder.Object. It includes the user's account id, the deal's IDShop and IDUuDai, and the
 * user's IDChuoiShop. The input is cleared each time the screen is enabled. Without a login, the
 * user is offered the login screen; after an accepted reply, the screen view goes back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using MaterialUI;

using JsonData = LitJson.JsonData;
using JsonMapper = LitJson.JsonMapper;

public class SendCommentManager : MonoBehaviour
{
    [SerializeField]
    InputField CommentInput;
    [SerializeField]
    ScreenView screenView;

    void OnEnable()
    {
        CommentInput.text = string.Empty;
    }

    public void SubmitCommentClick()
    {
        StartCoroutine(SubmitProcessing());
    }

    IEnumerator SubmitProcessing()
    {
        // Opened before the login check, so the Hide at the end closes it on both paths.
        DialogProgress dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#processing"), null, null, false);

        if (GlobalVariable.UserData == null)
        {
            DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#login_require"),
                delegate
                {
                    screenView.Transition("LoginScreen");
                },
                "<color=#009688>" + MsgManager.getUIMSG("#login") + "</color>",
                null,
                null,
                null,
                "<color=#009688>Cancel</color>");
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("username",   GlobalVariable.UserData["IDACC"].ToString());
            // The cast throws unless the last object stored in ObjectHolder is a DealCard.
            form.AddField("idshop",     ((DealCard)ObjectHolder.Object).Data["IDShop"].ToString());
            form.AddField("iduudai",    ((DealCard)ObjectHolder.Object).Data["IDUuDai"].ToString());
            // The shop chain id comes from the user's data, not from the deal.
            form.AddField("idchuoishop", GlobalVariable.UserData["IDChuoiShop"].ToString());
            form.AddField("gopy",       CommentInput.text);

            WWW SendCommentProcessor = new WWW(WebServiceURL.sendCommentURL, form);
            yield return SendCommentProcessor;

            // A failed request or "-1" means the comment was not stored; any other reply closes the screen.
            if (!string.IsNullOrEmpty(SendCommentProcessor.error) || SendCommentProcessor.text.Contains("-1"))
            {
                DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#comment_issue"), null, "<color=#009688>OK</color>");
            }
            else
            {
                // The screen goes back with no message, and the cleared input waits for the next
                // enable.
                screenView.Back();
            }    
        }

        dialog.Hide();
    }
}
