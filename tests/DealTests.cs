/*
 * Checks the deal screens: the list for each filter, the detail screen with the member's used and
 * liked state, using a deal, liking, sharing, comments and the used-deals list, and what happens
 * while the service is down. Session.Begin already shows the deal screen, so the lists are read
 * without a transition. Results are checked in the scene through Session helpers and in the
 * service through Session.Post. Some tests post extra rows to the service before opening a screen,
 * so that a list holds more entries than its window of cards and has to be scrolled.
 */
using System.IO;
using System.Linq;
using EngineHost;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DealTests
{
    /// <summary>
    /// The unfiltered tab. Filtered tabs such as food sit next to it under DealScreen.
    /// </summary>
    const string All = "Canvas/Main/DealScreen/all";
    const string Detail = "Canvas/Main/DealDetailScreen";

    [Fact]
    public void DealListsFollowTheirFilterWithTextsTagsAndCachedImages()
    {
        Session.Begin();

        // Four cards are in the list and four spares wait in RecycleBox.
        Assert.Equal(new[] { "Cà phê sáng", "Bánh ngọt chiều", "Massage thư giãn", "Tiệc công ty" }, Session.Names(All + "/List/Content"));
        Assert.Equal(4, Session.Children(All + "/RecycleBox"));
        // The food tab shows only its two deals, and one of them is also in the unfiltered list.
        Assert.Equal(new[] { "Bánh ngọt chiều", "Trà chiều" }, Session.Names("Canvas/Main/DealScreen/food/List/Content"));
        const string Card = All + "/List/Content/0";
        Assert.Equal("3", Session.Text(Card + "/CommentCount"));
        Assert.Equal("2", Session.Text(Card + "/LikeCount"));
        Assert.EndsWith(" Plus 5%", Session.Text(Card + "/VipDiscount"));
        // Tags fill fixed slots: Tag0 and Tag2 show 10% and 20% while Tag1 is hidden. The detail
        // screen's text below holds the list as 10,0,20%.
        Assert.Equal(new[] { "10%", "20%" }, new[] { Session.Text(Card + "/Tag0/Text"), Session.Text(Card + "/Tag2/Text") });
        Assert.False(Session.Active(Card + "/Tag1"));
        Assert.Equal(640, Session.Picture(Card + "/Image").width);
        Assert.Equal(128, Session.Picture(Card + "/Logo").width);
        Assert.Equal(640, Session.Picture(All + "/List/Content/1/Image").width);
        // Card pictures are 640 wide and logos 128. The card picture is cached in the data folder
        // under a name built from its image path.
        Assert.True(File.Exists(Session.DataPath + "images_deals_1.png"));
        Assert.NotEqual(string.Empty, Session.Text(All + "/Slider/Name"));

        // After a fresh start that keeps the data folder, the card shows the same 640-wide picture
        // again.
        Session.Begin();
        Assert.Equal(640, Session.Picture(Card + "/Image").width);
    }

    [Fact]
    public void ListKeepsAWindowOfCardsAndReloadsWhenPulledDown()
    {
        Session.Begin();
        // After scrolling to 700 and then 1000, three cards remain, and one of them is a fifth
        // deal not shown at first.
        Session.Run("scroll " + All + "/List 700", "scroll " + All + "/List 1000");
        Assert.Equal(new[] { "Massage thư giãn", "Tiệc công ty", "Chăm sóc da" }, Session.Names(All + "/List/Content"));

        // Back at the top, the three cards hold the first deals. Their order among the children is
        // not checked, so they are sorted before comparing.
        Session.Run("scroll " + All + "/List 0", "scroll " + All + "/List 0");
        Assert.Equal(new[] { "Bánh ngọt chiều", "Cà phê sáng", "Massage thư giãn" }, Session.Names(All + "/List/Content").OrderBy(n => n));

        var before = Commands.Find(All + "/List/Content/0");
        // A pull-down rebuilds the list with new card objects and restores four cards and four
        // spares.
        Session.Run("scroll " + All + "/List -200");
        Assert.NotSame(before, Commands.Find(All + "/List/Content/0"));
        Assert.Equal(4, Session.Children(All + "/List/Content"));
        Assert.Equal(4, Session.Children(All + "/RecycleBox"));
    }

    [Fact]
    public void DealDetailShowsTheCardAndTheMembersUsedAndLikedState()
    {
        Session.Begin();
        Session.SignIn("member3");
        Session.Run("call " + All + "/List/Content/0 CardClick");

        Assert.Equal("Cà phê sáng", Session.Text(Detail + "/Name"));
        Assert.Contains("10,0,20%", Session.Text(Detail + "/DiscountText"));
        Assert.False(Session.Active(Detail + "/Tag1"));
        Assert.Equal(640, Session.Picture(Detail + "/Image").width);
        Assert.True(Commands.Find(Detail + "/UseDeal").GetComponent<Button>().interactable);
        // A red of 0.914 marks a liked deal and 0.925 one not liked, as the like test below shows
        // by flipping it.
        Assert.Equal(0.914f, Commands.Find(Detail + "/Like").GetComponent<MaterialButton>().iconColor.r);

        Session.Run("call Canvas/Main Back", "call " + All + "/List/Content/1 CardClick");
        Assert.Equal("Bánh ngọt chiều", Session.Text(Detail + "/Name"));
        // A deal this member has already used shows the used label and cannot be used again.
        Assert.False(Commands.Find(Detail + "/UseDeal").GetComponent<Button>().interactable);
        Assert.Equal("ĐÃ SỬ DỤNG", Session.Text(Detail + "/UseDeal/Label"));
        Assert.Equal(0.925f, Commands.Find(Detail + "/Like").GetComponent<MaterialButton>().iconColor.r);
    }

    [Fact]
    public void MemberUsesADealOnceAndItsShopChainGetsAPendingBill()
    {
        Session.Begin();
        Session.SignIn("member1");
        Session.Run("call " + All + "/List/Content/0 CardClick", "call " + Detail + " UseDealClick");

        Assert.Equal("Sử dụng thẻ thành công.", Session.Alert);
        Assert.Equal("ĐÃ SỬ DỤNG", Session.Text(Detail + "/UseDeal/Label"));
        // The service now reports the deal as used, and the shop's pending-payment list names the
        // member.
        Assert.Equal("1", Session.Post("checkuudai", "username=1&iduudai=1"));
        Assert.Contains("\"TenHienThi\":\"Minh\"", Session.Post("thechothanhtoan", "idshop=1"));

        // A second attempt on the same deal gets the already-used alert.
        Session.Run("ok", "call " + Detail + " UseDealClick");
        Assert.Equal("Thẻ này đã được sử dụng.", Session.Alert);
    }

    [Fact]
    public void LikeIsSentAndShownAndShareHandsTheShareText()
    {
        Session.Begin();
        Session.SignIn("member1");
        Session.Run("call " + All + "/List/Content/0 CardClick");
        Assert.Equal(0.925f, Commands.Find(Detail + "/Like").GetComponent<MaterialButton>().iconColor.r);

        // The like is sent to the service and the icon turns to the liked red. Share records its
        // text, starting with "Share ", in Host.Recorded.
        Session.Run("call " + Detail + " LikeClick", "call " + Detail + " ShareClick");
        Assert.Equal(0.914f, Commands.Find(Detail + "/Like").GetComponent<MaterialButton>().iconColor.r);
        Assert.Equal("1", Session.Post("checklike", "username=1&iduudai=1"));
        Assert.Contains("Share Ưu đãi cà phê sáng tại Lan Coffee Hoàn Kiếm", Host.Recorded);
    }

    [Fact]
    public void CommentsOfTheSelectedDeal()
    {
        Session.Begin();
        Session.Run("call " + All + "/List/Content/0 CardClick", "call Canvas/Main Transition CommentScreen");

        Assert.Equal("Cà phê sáng", Session.Text("Canvas/Main/CommentScreen/DealName"));
        // Comments appear in the order the service returns them, and each comment text ends in a
        // newline.
        Assert.Equal(new[] { "Hung", "Nguyet", "Hung" }, Session.Names("Canvas/Main/CommentScreen/List/Content"));
        Assert.Equal("Cà phê ngon, phục vụ nhanh.\n", Session.Text("Canvas/Main/CommentScreen/List/Content/0/Comment"));
        Assert.Equal(300, Session.Picture("Canvas/Main/CommentScreen/List/Content/0/Image").width);
    }

    [Fact]
    public void CommentsScrolledAgainAfterTheScreenReopensShowTheSameWindow()
    {
        Session.Begin();
        // Seven more comments, c4 to c10, are stored for deal 1, so the list needs scrolling.
        for (int i = 4; i <= 10; i++) Session.Post("guigopy", "username=1&idshop=1&iduudai=1&idchuoishop=0&gopy=c" + i);
        Session.Run("call " + All + "/List/Content/0 CardClick");
        string[] first = null;
        for (int pass = 0; pass < 2; pass++)
        {
            // Each pass opens the comment screen, scrolls in three steps, then goes back. The
            // second pass must show exactly the window the first one did.
            Session.Run("call Canvas/Main Transition CommentScreen", "scroll Canvas/Main/CommentScreen/List 160",
                "scroll Canvas/Main/CommentScreen/List 310", "scroll Canvas/Main/CommentScreen/List 460");
            var shown = Session.Names("Canvas/Main/CommentScreen/List/Content", "Comment");
            Assert.Equal(first ?? new[] { "c4\n", "c5\n", "c6\n", "c7\n", "c8\n", "c9\n" }, shown);
            first = shown;
            Session.Run("call Canvas/Main Back");
        }
    }

    [Fact]
    public void MembersCommentIsStoredAndThenShown()
    {
        Session.Begin();
        Session.SignIn("member1");
        Session.Run("call " + All + "/List/Content/0 CardClick", "call Canvas/Main Transition SendCommentScreen",
            "type Canvas/Main/SendCommentScreen/Comment Rất tốt", "call Canvas/Main/SendCommentScreen SubmitCommentClick");

        // A stored comment returns the app to the detail screen, and the comment list ends with
        // the signed-in member's name.
        Assert.True(Session.Active(Detail));
        Assert.Contains("Rất tốt", Session.Post("xemgopy", "iduudai=1"));
        Session.Run("call Canvas/Main Transition CommentScreen");
        Assert.Equal("Minh", Session.Names("Canvas/Main/CommentScreen/List/Content").Last());
    }

    [Fact]
    public void UsedDealsListTheMembersDeals()
    {
        Session.Begin();
        Session.SignIn("member3");
        Session.Run("call Canvas/Main Transition UsedDealScreen");

        Assert.Equal(new[] { "Bánh ngọt chiều", "Tiệc công ty", "Xông hơi" }, Session.Names("Canvas/Main/UsedDealScreen/List/Content"));

        // Three more deals are registered for this member, so the used list needs scrolling.
        foreach (var deal in new[] { "1", "3", "5" }) Session.Post("dangkysudung", "username=3&theuudai=" + deal);
        for (int pass = 0; pass < 2; pass++)
        {
            // Each pass leaves for the deal screen and returns, so the list is loaded again before
            // the same three scrolls.
            Session.Run("call Canvas/Main Transition DealScreen", "call Canvas/Main Transition UsedDealScreen",
                "scroll Canvas/Main/UsedDealScreen/List 350", "scroll Canvas/Main/UsedDealScreen/List 700", "scroll Canvas/Main/UsedDealScreen/List 1000");
            Assert.Equal(new[] { "Tiệc công ty", "Chăm sóc da", "Xông hơi" }, Session.Names("Canvas/Main/UsedDealScreen/List/Content"));
        }
    }

    [Fact]
    public void ALostNetworkShowsNoSuccessAndLeavesNoDialogOpen()
    {
        Session.Begin();
        Session.SignIn("member1");
        Session.Run("call " + All + "/List/Content/0 CardClick");
        Session.Network(false);

        Session.Run("call " + Detail + " UseDealClick");
        Assert.NotEqual("Sử dụng thẻ thành công.", Session.Alert);
        // A failed use leaves the button enabled so that the member can try again.
        Assert.True(Commands.Find(Detail + "/UseDeal").GetComponent<Button>().interactable);

        Session.Run("ok", "call Canvas/Main Transition SendCommentScreen",
            "type Canvas/Main/SendCommentScreen/Comment Rất tốt", "call Canvas/Main/SendCommentScreen SubmitCommentClick");
        Assert.Equal("Không thể gửi góp ý.", Session.Alert);
        // A failed comment keeps the member on the send screen with the text entered.
        Assert.True(Session.Active("Canvas/Main/SendCommentScreen"));

        Session.Run("ok", "call Canvas/Main Transition CommentScreen");
        // Opening the comment list, the used list and a deal pull-down while the service is down
        // must each leave no progress dialog.
        Assert.False(Session.Waiting);
        Session.Run("call Canvas/Main Transition UsedDealScreen");
        Assert.False(Session.Waiting);
        Session.Run("call Canvas/Main Transition DealScreen", "scroll " + All + "/List -200");
        Assert.False(Session.Waiting);

        Session.Network(true);
        // Once the service is back, a pull-down reloads the four cards.
        Session.Run("scroll " + All + "/List -200");
        Assert.Equal(4, Session.Children(All + "/List/Content"));
    }
}
