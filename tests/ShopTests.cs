/*
 * Covers the shop-side screens, the pending payment list and form and the statistics for a member
 * and for a shop chain, and checks a drag fling on the deal list. PromptTests checks that
 * guest-only blocks send a guest to sign-in and that the service's refusals each give their alert.
 * Every test starts from Session.Begin and a sign-in where needed. Saving a payment asks for
 * confirmation, so an "ok" command has to follow SavePendingClick.
 */
using System.Linq;
using EngineHost;
using Xunit;

public class ShopTests
{
    const string Pay = "Canvas/Main/PayPendingScreen";

    [Fact]
    public void PendingPaymentIsFilledCalculatedSavedAndTheListReloaded()
    {
        Session.Begin();
        Session.SignIn("shop1");
        Session.Run("call Canvas/Main Transition PayPendingScreen");
        // The shop's chain has one bill waiting for payment.
        Assert.Equal(1, Session.Children(Pay + "/List/Content"));
        Assert.Equal("Hung", Session.Text(Pay + "/List/Content/0/MemberName"));

        Session.Run("call " + Pay + "/List/Content/0 CardClick", "type " + Pay + "/Form/Sales 1234567");
        Assert.Equal("Bánh ngọt chiều", Session.Text(Pay + "/Form/DealName"));
        Assert.Equal("10%", Session.Text(Pay + "/Form/DiscountPercent"));
        // This matches 90% of 1,234,567, which is 1,111,110.3, cut to whole thousands.
        Assert.Equal("1,111,000 VND", Session.Text(Pay + "/Form/PayFee"));

        Session.Run("call " + Pay + " SavePendingClick");
        Assert.Equal("Are you sure ?", Session.Alert);
        Session.Run("ok");
        // After confirming, the save succeeds: the form is cleared, the pending list is emptied,
        // and the chain's bill list holds the fee.
        Assert.Equal("OK", Session.Alert);
        Assert.Equal(string.Empty, Session.Text(Pay + "/Form/MemberName"));
        Assert.Equal(0, Session.Children(Pay + "/List/Content"));
        Assert.Contains("\"Fee\":\"1111000\"", Session.Post("billchuoishop", "idchuoishop=1"));
    }

    [Fact]
    public void PendingPaymentNeedsTheSalesFigure()
    {
        Session.Begin();
        Session.SignIn("shop1");
        Session.Run("call Canvas/Main Transition PayPendingScreen", "call " + Pay + "/List/Content/0 CardClick",
            "type " + Pay + "/Form/Sales 12abc");
        // Sales that are not a number leave the fee blank.
        Assert.Equal(string.Empty, Session.Text(Pay + "/Form/PayFee"));

        Session.Run("type " + Pay + "/Form/Sales", "call " + Pay + " SavePendingClick", "ok");
        // Saving with empty sales gives this alert once confirmed, and the bill stays pending.
        Assert.Equal("Input Missing", Session.Alert);
        Assert.Equal(1, Session.Children(Pay + "/List/Content"));
    }

    [Fact]
    public void PendingListShowsTheRowsAtTheViewAfterAFastScroll()
    {
        Session.Begin();
        // Twelve members register deal 1, so the pending list gets enough rows to need scrolling.
        for (int member = 1; member <= 12; member++) Session.Post("dangkysudung", "username=" + member + "&theuudai=1");
        Session.SignIn("shop1");
        Session.Run("call Canvas/Main Transition PayPendingScreen", "scroll " + Pay + "/List 400");
        // After scrolling to 400, only rows 5 to 11 are active.
        Assert.Equal(Enumerable.Range(5, 7), ActiveRows());

        Session.Run("scroll " + Pay + "/List 0");
        Assert.Equal(Enumerable.Range(0, 7), ActiveRows());
    }

    /// <summary>
    /// Returns the child indices under the list's content whose objects are active themselves, not
    /// counting their parents.
    /// </summary>
    static int[] ActiveRows()
    {
        return Enumerable.Range(0, Session.Children(Pay + "/List/Content"))
            .Where(i => Commands.Find(Pay + "/List/Content/" + i).activeSelf).ToArray();
    }

    [Fact]
    public void ALostNetworkShowsNoSuccessAndLeavesNoDialogOpen()
    {
        Session.Begin();
        Session.SignIn("shop1");
        Session.Run("call Canvas/Main Transition PayPendingScreen", "call " + Pay + "/List/Content/0 CardClick", "type " + Pay + "/Form/Sales 1000000");
        Session.Network(false);

        Session.Run("call " + Pay + " SavePendingClick", "ok");
        // A failed save keeps the filled form so that it can be sent again.
        Assert.Equal("Fail", Session.Alert);
        Assert.Equal("Hung", Session.Text(Pay + "/Form/MemberName"));

        Session.Run("ok", "scroll " + Pay + "/List -200");
        Assert.False(Session.Waiting);
        Session.Network(true);
        // Once the service is back with fresh data, a pull-down reloads the single pending bill.
        Session.Run("scroll " + Pay + "/List -200");
        Assert.Equal(1, Session.Children(Pay + "/List/Content"));

        Session.Network(false);
        // Opening shop statistics while the service is down must leave no progress dialog.
        Session.Run("call Canvas/Main Transition ShopStatisticScreen");
        Assert.False(Session.Waiting);
    }

    [Fact]
    public void StatisticsListTheMembersPaidBillsAndTheirTotal()
    {
        Session.Begin();
        Session.SignIn("member3");
        Session.Run("call Canvas/Main Transition StatisticScreen");

        const string Content = "Canvas/Main/StatisticScreen/List/Content";
        Assert.Equal(new[] { "Lan Coffee Hoàn Kiếm", "Sen Spa Đà Nẵng" }, new[] { Session.Text(Content + "/0/ShopName"), Session.Text(Content + "/1/ShopName") });
        Assert.Equal("400,000 VNĐ", Session.Text(Content + "/0/Fee"));
        Assert.Equal("12 Hàng Bài, Hà Nội", Session.Text(Content + "/0/Address"));
        // Each shop row shows its fee and address, and the total sums the member's paid bills.
        Assert.Equal("620,000 VND", Session.Text("Canvas/Main/StatisticScreen/Total"));
    }

    [Fact]
    public void ShopStatisticsListTheChainsPaidBillsAndTheirTotal()
    {
        Session.Begin();
        Session.SignIn("shop1");
        Session.Run("call Canvas/Main Transition ShopStatisticScreen");

        const string Content = "Canvas/Main/ShopStatisticScreen/List/Content";
        Assert.Equal(new[] { "Hung", "Nguyet" }, new[] { Session.Text(Content + "/0/MemberName"), Session.Text(Content + "/1/MemberName") });
        Assert.Equal("140,000 VND", Session.Text(Content + "/1/Fee"));
        // The total sums the chain's paid bills.
        Assert.Equal("540,000 VND", Session.Text("Canvas/Main/ShopStatisticScreen/Total"));
    }

    [Fact]
    public void AQuickDragFlingsTheListAndAShortOneDoesNot()
    {
        Session.Begin();
        const string Content = "Canvas/Main/DealScreen/all/List/Content";
        // A drag of 50 leaves the list where it was.
        Session.Run("drag 50");
        Assert.Equal(0f, Commands.Find(Content).GetComponent<UnityEngine.RectTransform>().anchoredPosition.y);

        // A drag of 300 flings the list past 600, and the first deal's card is no longer among its
        // children.
        Session.Run("drag 300");
        Assert.True(Commands.Find(Content).GetComponent<UnityEngine.RectTransform>().anchoredPosition.y > 600);
        Assert.DoesNotContain("Cà phê sáng", Enumerable.Range(0, Session.Children(Content)).Select(i => Session.Text(Content + "/" + i + "/Name")));
    }
}

public class PromptTests
{
    /// <summary>Each action a guest can't take asks to sign in, and the prompt's button opens the sign-in screen.</summary>
    [Theory]
    [InlineData("call Canvas/Main/DealScreen/all/List/Content/0 CardClick", "call Canvas/Main/DealDetailScreen UseDealClick")]
    [InlineData("call Canvas/Main/DealScreen/all/List/Content/0 CardClick", "call Canvas/Main/DealDetailScreen LikeClick")]
    [InlineData("call Canvas/Main/DealScreen/all/List/Content/0 CardClick", "call Canvas/Main Transition SendCommentScreen", "call Canvas/Main/SendCommentScreen SubmitCommentClick")]
    [InlineData("call Canvas/Main Transition EventScreen", "call Canvas/Main/EventScreen JoinEventClick")]
    [InlineData("call Canvas/Main Transition StatisticScreen")]
    public void AGuestIsAskedToSignInAndTakenToTheSignInScreen(params string[] steps)
    {
        // Begin leaves a guest, so the last step in each data row triggers the sign-in prompt.
        Session.Begin();
        Session.Run(steps);
        Assert.Equal("Vui lòng đăng nhập để sử dụng chức năng này", Session.Alert);

        Session.Run("ok");
        Assert.True(Session.Active("Canvas/Main/LoginScreen"));
    }

    /// <summary>The service's -1 answers each give their alert.</summary>
    [Fact]
    public void RefusalsFromTheServiceGiveTheirAlerts()
    {
        Session.Begin();
        Session.Run("call Canvas/Main Transition RegisterScreen");
        foreach (var field in new[] { "FullName Minh", "Username member1", "Email new@example.com", "Phone 090", "Password a", "RePassword a" })
            Session.Run("type Canvas/Main/RegisterScreen/" + field);
        // The service refuses this registration. The app shows the alert it ties to that answer
        // and stores no user.
        Session.Run("call Canvas/Main/RegisterScreen RegisterConfirm");
        Assert.Equal("Email không hợp lệ.", Session.Alert);
        Assert.Null(GlobalVariable.UserData);

        Session.Run("ok");
        Session.SignIn("member3");
        Session.Run("call Canvas/Main/DealScreen/all/List/Content/0 CardClick", "call Canvas/Main Transition SendCommentScreen",
            "call Canvas/Main/SendCommentScreen SubmitCommentClick");
        Assert.Equal("Không thể gửi góp ý.", Session.Alert);

        // This member is already registered for the event shown first, so joining gets the
        // already-registered alert.
        Session.Run("ok", "call Canvas/Main Transition EventScreen", "call Canvas/Main/EventScreen JoinEventClick");
        Assert.Equal("Sự kiện này đã được đăng ký.", Session.Alert);
    }
}
