/*
 * Fills the deal detail screen from the DealCard left in ObjectHolder.Object, copying its texts,
 * textures, discount line and tag states. For a logged-in user it then asks the server whether the
 * deal can still be claimed and whether it is liked. The claim, like and share buttons use the
 * same card's data, posting the account id and deal id to their service URLs. Every reply is read
 * only by looking for "-1" in its text, and button labels and colors are set from that.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

using MaterialUI;

public class DealDetail : MonoBehaviour
{
    [SerializeField]
    RawImage Logo;
    [SerializeField]
    RawImage Image;
    [SerializeField]
    Text Name;
    [SerializeField]
    Text Content;
    [SerializeField]
    Text VipDiscount;
    [SerializeField]
    Text DiscountText;
    [SerializeField]
    Button buttonUseDeal;
    [SerializeField]
    MaterialButton buttonLike;
    [SerializeField]
    ScreenView screenView;
    [SerializeField]
    GameObject[] DiscountTags;
    DealCard dealCard;
    /// <summary>
    /// Slot 0 takes TyLeChietKhau and slot 1 TyLeChietKhauThem, each shown as a red percentage. For
    /// example, 10 and 5 give two lines ending in "10%" and "5%".
    /// </summary>
    string discountFormat = "- Giảm giá: <color=red>{0}%</color>\n- Ralbevia Member Plus: <color=red>{1}%</color>";

    public void OnEnable()
    {
        // Runs on every enable, so the screen shows whichever card was stored last. The cast
        // throws if ObjectHolder.Object holds anything other than a DealCard, such as a
        // MemberCard.
        dealCard = (DealCard)ObjectHolder.Object;
        Name.text = dealCard.Name.text;
        Content.text = dealCard.Content.text;
        VipDiscount.text = dealCard.VipDiscount.text;
        Logo.texture = dealCard.Logo.texture;
        Image.texture = dealCard.Image.texture;
        DiscountText.text = string.Format(
            discountFormat,
            dealCard.Data["TyLeChietKhau"].ToString(),
            dealCard.Data["TyLeChietKhauThem"].ToString());

        // Loops over the card's tags, so this screen's DiscountTags array must be at least as
        // long. Each tag copies both its label and whether it is shown.
        for (int i = 0; i < dealCard.DiscountTags.Length; ++i)
        {
            DiscountTags[i].GetComponentInChildren<Text>().text = dealCard.DiscountTags[i].GetComponentInChildren<Text>().text;
            DiscountTags[i].SetActive(dealCard.DiscountTags[i].activeSelf);
        }

        if (GlobalVariable.UserData != null) StartCoroutine(UsableChecking());
    }

    /// <summary>
    /// One form serves both checks. A reply containing "-1" enables the claim button. Any other
    /// reply disables it, including the empty text of a failed request.
    /// </summary>
    System.Collections.IEnumerator UsableChecking()
    {
        WWWForm form = new WWWForm();
        form.AddField("username", GlobalVariable.UserData["IDACC"].ToString());
        form.AddField("iduudai", dealCard.Data["IDUuDai"].ToString());

        WWW DealRegisterChecker = new WWW(WebServiceURL.checkDealURL, form);
        yield return DealRegisterChecker;

        if (DealRegisterChecker.text.Contains("-1"))
        {
            buttonUseDeal.interactable = true;
            buttonUseDeal.GetComponentInChildren<Text>().text = MsgManager.getUIMSG("#use_deal_on");
        }
        else
        {
            buttonUseDeal.interactable = false;
            buttonUseDeal.GetComponentInChildren<Text>().text = MsgManager.getUIMSG("#use_deal_off");
        }

        // The same form goes to the like check. "-1" gives the yellow color; anything else gives
        // the pink that LikeClick also sets after a like.
        WWW LikeChecker = new WWW(WebServiceURL.checkLikedURL, form);
        yield return LikeChecker;

        if (LikeChecker.text.Contains("-1"))
        {
            buttonLike.iconColor = new Color(0.925f, 0.733f, 0.165f, 1f);
            buttonLike.textColor = new Color(0.925f, 0.733f, 0.165f, 1f);
        }
        else
        {
            buttonLike.iconColor = new Color(0.914f, 0.118f, 0.388f, 1f);
            buttonLike.textColor = new Color(0.914f, 0.118f, 0.388f, 1f);
        }
    }

    // "OnClick" function of button "Nhan Ưu đãi"
    System.Collections.IEnumerator UseDealProcessing()
    {
        // The progress dialog opens before the login check, so the final Hide closes it on both
        // paths, including the one behind the login alert.
        DialogProgress dialog = DialogManager.ShowProgressCircular("\n" + MsgManager.getAlertMSG("#processing"), null, null, false);

        if (GlobalVariable.UserData == null)
        {
            DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#login_require"),
                delegate
                {
                    // Pressing the login label moves this screen view to LoginScreen.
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
            form.AddField("username", GlobalVariable.UserData["IDACC"].ToString());
            // The claim service takes the deal id under "theuudai", not the "iduudai" key used by
            // the check and like requests.
            form.AddField("theuudai", dealCard.Data["IDUuDai"].ToString());

            WWW UseDealProcessor = new WWW(WebServiceURL.registerDealURL, form);
            yield return UseDealProcessor;

            // Here a failed request or "-1" means the claim was refused; anything else counts as
            // success and disables the button.
            if (!string.IsNullOrEmpty(UseDealProcessor.error) || UseDealProcessor.text.Contains("-1"))
            {
                DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#deal_used"), null, "<color=#009688>OK</color>");
            }
            else
            {
                // Leaves the button in the same state a later UsableChecking would give a claimed
                // deal.
                buttonUseDeal.interactable = false;
                buttonUseDeal.GetComponentInChildren<Text>().text = MsgManager.getUIMSG("#use_deal_off");
                DialogManager.ShowAlert("\n" + MsgManager.getAlertMSG("#use_deal_successful"), null, "<color=#009688>OK</color>");
            }
        }

        dialog.Hide();
    }

    /// <summary>
    /// Button entry point that runs UseDealProcessing as a coroutine.
    /// </summary>
    public void UseDealClick()
    {
        StartCoroutine(UseDealProcessing());
    }

    // "OnClick" function "Thich"
    public void LikeClick()
    {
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
            form.AddField("username", GlobalVariable.UserData["IDACC"].ToString());
            form.AddField("iduudai", dealCard.Data["IDUuDai"].ToString());
            // The request starts when the WWW is built and is never waited on. The button turns
            // pink at once, whatever the server replies.
            WWW LikeRegisterProcessor = new WWW(WebServiceURL.likeURL, form);

            buttonLike.iconColor = new Color(0.914f, 0.118f, 0.388f, 1f);
            buttonLike.textColor = new Color(0.914f, 0.118f, 0.388f, 1f);
        }
    }

    public void ShareClick()
    {
        // Opens the Android share intent with the deal's NoiDungChiaSe text as the message.
        AndroidSocialGate.StartShareIntent("Share",
            dealCard.Data["NoiDungChiaSe"].ToString(),
            string.Empty);
    }
}
