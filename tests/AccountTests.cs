/*
 * Drives the app through named scene paths and command strings, then checks on-screen texts, the
 * alert, saved preferences and the global member data. Some tests also post form fields straight
 * to a service script to confirm what the app stored there. Each test starts with Session.Begin,
 * and when a step raises an alert, the next Run starts with "ok" before that screen is used again.
 */
using System.Linq;
using EngineHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests
{
    const string Login = "Canvas/Main/LoginScreen";
    const string Register = "Canvas/Main/RegisterScreen";

    [Fact]
    public void SignInKeepsTheMemberShowsThemInTheNavDrawerAndGoesToTheDeals()
    {
        Session.Begin();
        Session.SignIn("member1");

        Assert.Equal("Minh", Session.Text("Canvas/Nav/Header/Name"));
        Assert.Equal("Thành viên", Session.Text("Canvas/Nav/Header/Subtitle"));
        Assert.Equal(600, Session.Picture("Canvas/Nav/Header/Picture").width);
        Assert.True(Session.Active("Canvas/Main/DealScreen"));
        // The signed-in member's record is kept in the UserData preference as JSON, so it must
        // carry IDACC 1 for member1.
        Assert.Contains("\"IDACC\":\"1\"", PlayerPrefs.GetString("UserData", string.Empty));
    }

    [Fact]
    public void SignInRefusesAnEmptyFieldAndAWrongPassword()
    {
        Session.Begin();
        // Only the user name is typed, so the empty password gives the fill-in alert before any
        // sign-in request.
        Session.Run("call Canvas/Main Transition LoginScreen", "type " + Login + "/Username member1", "call " + Login + " LoginButtonClick");
        Assert.Equal("Vui lòng nhập đầy đủ thông tin", Session.Alert);

        // The user name typed in the previous step is still in its field, so only the password is
        // added here.
        Session.Run("ok", "type " + Login + "/Password wrong", "call " + Login + " LoginButtonClick");
        Assert.Equal("Tên tài khoản hoặc mật khẩu không đúng.", Session.Alert);
        // A refused sign-in must leave no member data and keep the guest header.
        Assert.Null(GlobalVariable.UserData);
        Assert.Equal("Guest", Session.Text("Canvas/Nav/Header/Name"));
    }

    [Fact]
    public void FacebookSignInFromTheLoginScreen()
    {
        Session.Begin();
        Session.Run("call Canvas/Main Transition LoginScreen", "call " + Login + " FBLoginClick");

        Assert.Equal("Hoa", Session.Text("Canvas/Nav/Header/Name"));
        Assert.True(Session.Active("Canvas/Main/DealScreen"));
    }

    [Fact]
    public void FacebookSignInFromTheRegisterScreenSendsTheFaceIdAndName()
    {
        Session.Begin();
        Session.Run("call Canvas/Main Transition RegisterScreen", "call " + Register + " FBLoginClick");

        Assert.Equal("Hoa", Session.Text("Canvas/Nav/Header/Name"));
        Assert.True(Session.Active("Canvas/Main/DealScreen"));
        // CheckLogin stores a face sign-in under the face ID as its Username, so looking that ID
        // up through dulieuthanhvien shows the name that was recorded for it.
        Assert.Contains("\"TenHienThi\":\"Hoa\"", Session.Post("dulieuthanhvien", "username=100000000000001"));
    }

    /// <summary>
    /// Fills every field and submits; the confirm argument goes into RePassword, so a value other
    /// than "secret" gives a mismatch.
    /// </summary>
    static void FillRegister(string username, string email, string confirm)
    {
        Session.Run("call Canvas/Main Transition RegisterScreen",
            "type " + Register + "/FullName Pham Thu Trang",
            "type " + Register + "/Username " + username,
            "type " + Register + "/Email " + email,
            "type " + Register + "/Phone 0909000111",
            "type " + Register + "/Password secret",
            "type " + Register + "/RePassword " + confirm,
            "call " + Register + " RegisterConfirm");
    }

    [Fact]
    public void RegisterSignsTheNewMemberIn()
    {
        Session.Begin();
        FillRegister("trang", "trang@example.com", "secret");

        Assert.NotNull(GlobalVariable.UserData);
        Assert.Equal("trang@example.com", GlobalVariable.UserData["Email"].ToString());
        Assert.True(Session.Active("Canvas/Main/DealScreen"));
        // Register stores the typed password, so the new account must then pass checklogin with
        // it.
        Assert.Equal("pass", Session.Post("checklogin", "username=trang&password=secret"));
    }

    [Fact]
    public void RegisterChecksEveryFieldTheEmailAndTheConfirmation()
    {
        Session.Begin();
        Session.Run("call Canvas/Main Transition RegisterScreen", "call " + Register + " RegisterConfirm");
        Assert.Equal("Vui lòng nhập đầy đủ thông tin", Session.Alert);

        Session.Run("ok");
        FillRegister("trang", "trang.example.com", "secret");
        Assert.Equal("Email không hợp lệ.", Session.Alert);
        Session.Run("ok");
        // After the bad-email alert is dismissed, the Email field is expected to be empty.
        Assert.Equal(string.Empty, Commands.Find(Register + "/Email").GetComponent<InputField>().text);

        // The other fields keep their values, so only the email and a different confirmation are
        // typed before submitting again.
        Session.Run("type " + Register + "/Email trang@example.com", "type " + Register + "/RePassword other", "call " + Register + " RegisterConfirm");
        Assert.Equal("Mật khẩu xác nhận không đúng.", Session.Alert);
        Assert.Null(GlobalVariable.UserData);
        // "fail" here shows that the mismatched confirmation stopped the form before any account
        // was stored.
        Assert.Equal("fail", Session.Post("checklogin", "username=trang&password=secret"));

        Session.Run("ok");
        // With the network off, a correct form must leave no member data and must not leave the
        // session waiting.
        Session.Network(false);
        FillRegister("trang", "trang@example.com", "secret");
        Assert.Null(GlobalVariable.UserData);
        Assert.False(Session.Waiting);
    }

    [Fact]
    public void ForgotPasswordWithTheMatchingPhoneGoesBackToSignIn()
    {
        Session.Begin();
        Session.Run("call Canvas/Main Transition LoginScreen", "call Canvas/Main Transition ForgotPasswordScreen",
            "type Canvas/Main/ForgotPasswordScreen/Username member1",
            "type Canvas/Main/ForgotPasswordScreen/Phone 0901000001",
            "call Canvas/Main/ForgotPasswordScreen ResetPassClick");
        Assert.Equal("Khôi phục mật khẩu thành công, vui lòng kiểm tra Email.", Session.Alert);

        Session.Run("ok");
        Assert.True(Session.Active(Login));
        // resetacc replaces the stored password with a random six-digit number, so the password
        // 123456 is expected to be refused after the reset.
        Assert.Equal("fail", Session.Post("checklogin", "username=member1&password=123456"));
    }

    [Fact]
    public void ForgotPasswordRefusesAWrongPhoneAndAnEmptyField()
    {
        Session.Begin();
        const string Forgot = "Canvas/Main/ForgotPasswordScreen";
        Session.Run("call Canvas/Main Transition ForgotPasswordScreen", "type " + Forgot + "/Username member1", "call " + Forgot + " ResetPassClick");
        Assert.Equal("Vui lòng nhập đầy đủ thông tin", Session.Alert);

        // Adding a phone that does not match the member's gets past the fill-in check and reaches
        // the wrong-phone alert; after "ok" the screen stays open.
        Session.Run("ok", "type " + Forgot + "/Phone 0000", "call " + Forgot + " ResetPassClick");
        Assert.Equal("Email hoặc số điện thoại không đúng.", Session.Alert);
        Session.Run("ok");
        Assert.True(Session.Active(Forgot));
    }

    [Fact]
    public void AccountInfoShowsTheMemberAndSignOutReturnsToGuest()
    {
        Session.Begin();
        Session.SignIn("member1");
        Session.Run("call Canvas/Main Transition AccountScreen");
        Assert.Equal("Minh", Session.Text("Canvas/Main/AccountScreen/Name"));
        Assert.Equal("minh@example.com", Session.Text("Canvas/Main/AccountScreen/Email"));
        Assert.Equal("0901000001", Session.Text("Canvas/Main/AccountScreen/Phone"));
        Assert.StartsWith("Đăng ký lúc: 20", Session.Text("Canvas/Main/AccountScreen/JoinDate"));

        Session.Run("call Canvas/Main/AccountScreen LogOutClick");
        Assert.Equal("Bạn có muốn đăng xuất ?", Session.Alert);
        Session.Run("ok");
        Assert.Null(GlobalVariable.UserData);
        Assert.Equal("Guest", Session.Text("Canvas/Nav/Header/Name"));
        Assert.True(Session.Active("Canvas/Nav/Buttons/Login"));
        Assert.True(Session.Active("Canvas/Main/DealScreen"));
    }

    /// <summary>
    /// Keeps the order of this fixed list, so the expected arrays below must list the buttons in
    /// the same order.
    /// </summary>
    static string[] NavButtons()
    {
        return new[] { "Login", "Register", "AccountInfo", "UsedDeal", "LogOut", "ShopStatistic", "PayPending" }
            .Where(b => Session.Active("Canvas/Nav/Buttons/" + b)).ToArray();
    }

    [Fact]
    public void NavDrawerButtonsAndSubtitleFollowGuestMemberAndShopOwner()
    {
        Session.Begin();
        Assert.Equal(new[] { "Login", "Register" }, NavButtons());
        Assert.Equal("Welcome", Session.Text("Canvas/Nav/Header/Subtitle"));

        Session.SignIn("member1");
        Assert.Equal(new[] { "AccountInfo", "UsedDeal", "LogOut" }, NavButtons());

        // Signing out from the drawer asks for confirmation first, hence the "ok" right after the
        // click.
        Session.Run("call Canvas/Nav LogOutClick", "ok");
        Assert.Equal(new[] { "Login", "Register" }, NavButtons());
        // shop1 gets two more buttons than member1 and the "Ban chủ nhiệm" subtitle.
        Session.SignIn("shop1");
        Assert.Equal(new[] { "AccountInfo", "UsedDeal", "LogOut", "ShopStatistic", "PayPending" }, NavButtons());
        Assert.Equal("Ban chủ nhiệm", Session.Text("Canvas/Nav/Header/Subtitle"));

        Session.Run("call Canvas/Nav ExitClick");
        // The exit button is only checked by the "Quit" entry in Host.Recorded.
        Assert.Contains("Quit", Host.Recorded);
    }

    [Fact]
    public void ChangeLanguageSavesItAndRebuildsTheSceneInThatLanguage()
    {
        Session.Begin();
        // The chosen code must be saved under LanguageCode, and both the screen titles and the
        // alerts must switch to English.
        Session.Run("call Canvas/Nav ChangeLanguageClick en");

        Assert.Equal("en", PlayerPrefs.GetString("LanguageCode", null));
        Assert.Equal("DEAL", Session.Text("Canvas/Main/DealScreen/Title"));
        Assert.True(Commands.Find("Canvas/Nav/Language/English").GetComponent<MaterialUI.MaterialRadio>().isOn);
        Session.Run("call Canvas/Main Transition LoginScreen", "call " + Login + " LoginButtonClick");
        Assert.Equal("Please input all information.", Session.Alert);

        // Switching back to "vi" must restore the Vietnamese title and select the Vietnamese radio
        // button.
        Session.Run("call Canvas/Nav ChangeLanguageClick vi");
        Assert.Equal("ƯU ĐÃI", Session.Text("Canvas/Main/DealScreen/Title"));
        Assert.True(Commands.Find("Canvas/Nav/Language/Vietnamese").GetComponent<MaterialUI.MaterialRadio>().isOn);
    }
}
