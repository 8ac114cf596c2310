/*
 * Drives the event, news and member screens through Session's command strings, then reads back
 * texts, pictures, child counts and alerts from the scene, and asks the service through
 * Session.Post what it stored. Each test starts with Session.Begin, which gives a fresh service
 * and a guest on a newly loaded scene, so SignIn has to follow it before any member-only action.
 * Some tests call component methods directly and only then Host.RunUntilIdle, so that several
 * requests are in flight before any reply is handled. Network(false) stops the service to check
 * that failures show no success and leave no progress dialog open.
 */
using System.IO;
using System.Linq;
using EngineHost;
using UnityEngine.UI;
using Xunit;

public class ClubTests
{
    /// <summary>
    /// Scene paths that the tests extend with child names and pass to Commands.Find or into command
    /// strings.
    /// </summary>
    const string Events = "Canvas/Main/EventScreen";
    const string List = "Canvas/Main/MemberScreen/Members/MemberListView";
    const string Clubs = "Canvas/Main/MemberScreen/Members/ClubView/List/Content";
    const string News = "Canvas/Main/NewsScreen";

    [Fact]
    public void EventJoinAndTheJoinButtonFollowTheRegistration()
    {
        Session.Begin();
        Session.SignIn("member3");
        // The screen opens on an event this member has already registered for, so the join button
        // shows the registered label and is disabled.
        Session.Run("call Canvas/Main Transition EventScreen");
        Assert.Equal("Gặp mặt đầu xuân", Session.Text(Events + "/Name"));
        Assert.Equal("ĐÃ ĐĂNG KÝ SỰ KIỆN", Session.Text(Events + "/Join/Label"));
        Assert.False(Commands.Find(Events + "/Join").GetComponent<Button>().interactable);

        // One page to the right reaches an event without a registration, so the label switches to
        // the join wording.
        Session.Run("call " + Events + " MoveRightClick");
        Assert.Equal("THAM DỰ SỰ KIỆN", Session.Text(Events + "/Join/Label"));
        Session.Run("call " + Events + " JoinEventClick");
        Assert.Equal("Đăng ký tham gia sự kiện thành công.", Session.Alert);
        // A "1" from checksukien for username 3 and event 2 shows that the service stored the
        // registration, so the event one page to the right has id 2.
        Assert.Equal("1", Session.Post("checksukien", "username=3&idsukien=2"));

        // "ok" closes the success alert, and paging away and back makes the screen show that event
        // again, now with the stored registration.
        Session.Run("ok", "call " + Events + " MoveLeftClick", "call " + Events + " MoveRightClick");
        Assert.Equal("ĐÃ ĐĂNG KÝ SỰ KIỆN", Session.Text(Events + "/Join/Label"));
    }

    [Fact]
    public void EachEventKeepsItsOwnPictureCroppedTo16By9WhenPagingLeftFirst()
    {
        Session.Begin();
        Session.Run("call Canvas/Main Transition EventScreen");
        // Every picture shown has the same width-to-height ratio: 1000/550, 1280/704 and 1091/600
        // each come to about 1.82.
        var first = Session.Picture(Events + "/Image");
        Assert.Equal(new[] { 1000, 550 }, new[] { first.width, first.height });
        Assert.True(File.Exists(Session.DataPath + "images_events_1.png"));

        // Paging left from the first event reaches a different event from the one reached by
        // paging right. Two rights then go from there back through the first event to the third.
        Session.Run("call " + Events + " MoveLeftClick");
        Assert.Equal("Giải golf mùa hè", Session.Text(Events + "/Name"));
        Assert.Equal(new[] { 1280, 704 }, new[] { Session.Picture(Events + "/Image").width, Session.Picture(Events + "/Image").height });

        Session.Run("call " + Events + " MoveRightClick");
        // Coming back to the first event shows the same texture object again, not a newly loaded
        // copy.
        Assert.Same(first, Session.Picture(Events + "/Image"));
        Session.Run("call " + Events + " MoveRightClick");
        Assert.Equal("Hội thảo khởi nghiệp", Session.Text(Events + "/Name"));
        Assert.Equal(new[] { 1091, 600 }, new[] { Session.Picture(Events + "/Image").width, Session.Picture(Events + "/Image").height });
    }

    [Fact]
    public void AnEventPagedPastWhileItsPictureDownloadsKeepsItsOwnPicture()
    {
        Session.Begin();
        // The first pass visits two events so that their pictures are written to the data folder.
        // The second pass then starts again with one of those cached files removed, so that
        // picture has to be downloaded again.
        Session.Run("call Canvas/Main Transition EventScreen", "call " + Events + " MoveLeftClick");
        Session.Begin();
        File.Delete(Session.DataPath + "images_events_2.png");
        Session.Run("call Canvas/Main Transition EventScreen");
        var events = Commands.Find(Events).GetComponent<EventManager>();
        // Both pages are issued before Host.RunUntilIdle lets any reply finish, so a download can
        // complete after its event has been paged past. The checks below make sure each event
        // still ends up with its own width.
        events.MoveRightClick();
        events.MoveRightClick();
        Host.RunUntilIdle();

        Assert.Equal("Giải golf mùa hè", Session.Text(Events + "/Name"));
        Assert.Equal(1280, Session.Picture(Events + "/Image").width);
        Session.Run("call " + Events + " MoveLeftClick");
        Assert.Equal(1091, Session.Picture(Events + "/Image").width);
        Session.Run("call " + Events + " MoveRightClick");
        Assert.Equal(1280, Session.Picture(Events + "/Image").width);
    }

    [Fact]
    public void NewsListWithImagesOpensTheArticleAndReloadsWhenPulledDown()
    {
        Session.Begin();
        Session.Run("call Canvas/Main Transition NewsScreen");
        const string Content = "Canvas/Main/NewsScreen/List/Content";
        // The list keeps seven card objects under Content and two spare cards in RecycleBox.
        Assert.Equal(7, Session.Children(Content));
        Assert.Equal(2, Session.Children("Canvas/Main/NewsScreen/RecycleBox"));
        Assert.Equal("Câu lạc bộ mở rộng hội viên", Session.Text(Content + "/0/Subject"));
        Assert.Equal(320, Session.Picture(Content + "/0/Image").width);
        Assert.True(File.Exists(Session.DataPath + "1.png"));

        Session.Run("call " + Content + "/0 NewsClick");
        // Clicking a card records an OpenURL call for that article's link.
        Assert.Contains("OpenURL https://news.example/article/1", Host.Recorded);

        // A negative scroll is a pull-down. The list is rebuilt, so the first card is a new object
        // while the count stays at seven.
        var before = Commands.Find(Content + "/0");
        Session.Run("scroll Canvas/Main/NewsScreen/List -200");
        Assert.NotSame(before, Commands.Find(Content + "/0"));
        Assert.Equal(7, Session.Children(Content));
    }

    [Fact]
    public void ClubsThenAClubsMembersSearchAndAMembersDetail()
    {
        Session.Begin();
        Session.Run("call Canvas/Main Transition MemberScreen");
        // The first card stands for all clubs, and the clubs follow it.
        Assert.Equal(new[] { "Tất cả câu lạc bộ", "CLB Doanh nhân Hà Nội", "CLB Doanh nhân Sài Gòn", "CLB Doanh nhân Đà Nẵng" }, Session.Names(Clubs));

        Session.Run("call " + Clubs + "/1 CardClick");
        Assert.Equal("CLB Doanh nhân Hà Nội", Session.Text("Canvas/Main/MemberScreen/ClubName"));
        var club = new[] { "Nguyen Van Minh", "Pham Quoc Hung", "NGUYEN THI MAI", "Dang Thanh Son" };
        Assert.Equal(club, Session.Names(List + "/List/Content"));
        // Going back and choosing the all-clubs card shows seven cards with three in RecycleBox,
        // which is a window over a longer list.
        Session.Run("call Canvas/Main/MemberScreen/Members Back", "call " + Clubs + "/0 CardClick");
        Assert.Equal(7, Session.Children(List + "/List/Content"));
        Assert.Equal(3, Session.Children(List + "/RecycleBox"));
        Session.Run("call Canvas/Main/MemberScreen/Members Back", "call " + Clubs + "/1 CardClick");

        // The search ignores case, so "nguyen" matches the name written in capitals too.
        Session.Run("type " + List + "/Search nguyen");
        Assert.Equal(new[] { "Nguyen Van Minh", "NGUYEN THI MAI" }, Session.Names(List + "/List/Content"));
        // Typing an empty search brings back the whole club list.
        Session.Run("type " + List + "/Search");
        Assert.Equal(club, Session.Names(List + "/List/Content"));
        // A card's avatar is 256 wide and cached under a name ending in _avatar. The detail screen
        // loads a 600-wide picture under the name without that suffix, so each member has two
        // separate files.
        Assert.Equal(256, Session.Picture(List + "/List/Content/0/Image").width);
        Assert.True(File.Exists(Session.DataPath + "images_members_1.png_avatar"));
        Session.Run("call " + List + "/List/Content/0 CardClick");
        Assert.Equal("Nguyen Van Minh", Session.Text("Canvas/Main/MemberDetailScreen/Name"));
        Assert.Equal(600, Session.Picture("Canvas/Main/MemberDetailScreen/Picture").width);
        Assert.True(File.Exists(Session.DataPath + "images_members_1.png"));
    }

    [Fact]
    public void SearchesTogetherOrAfterAScrollShowOnlyTheirMembers()
    {
        Session.Begin();
        Session.Run("call Canvas/Main Transition MemberScreen", "call " + Clubs + "/0 CardClick");
        var cards = Commands.Find(List).GetComponent<MemberCardManager>();
        // Two searches are started before either reply is handled. Only members matching the later
        // text "minh" may be shown.
        cards.OnSearchFilled("nguyen");
        cards.OnSearchFilled("minh");
        Host.RunUntilIdle();
        Assert.Equal(new[] { "Nguyen Van Minh", "Do Minh Duc" }, Session.Names(List + "/List/Content"));

        Session.Run("type " + List + "/Search");
        // The whole list is scrolled through in steps of 120. The search for "a" afterwards must
        // show only the matching members, with no cards left over from the scroll.
        foreach (int y in new[] { 130, 250, 370, 490, 610, 730, 850, 970 }) Session.Run("scroll " + List + "/List " + y);
        Session.Run("type " + List + "/Search a", "scroll " + List + "/List 130");
        Assert.Equal(new[] { "Tran Thi Lan", "Pham Quoc Hung", "Hoang Anh Tuan", "Vo Nguyen Khoa", "NGUYEN THI MAI", "Bui Phuong Thao" },
            Session.Names(List + "/List/Content"));
    }

    [Fact]
    public void ALostNetworkShowsNoSuccessLeavesNoDialogOpenAndAPullLoadsAgain()
    {
        Session.Begin();
        Session.SignIn("member1");
        // Each screen is visited once while the service is up, before the network is taken down.
        Session.Run("call Canvas/Main Transition NewsScreen", "call Canvas/Main Transition MemberScreen", "call Canvas/Main Transition EventScreen");
        Session.Network(false);
        Session.Run("call " + Events + " JoinEventClick");
        Assert.NotEqual("Đăng ký tham gia sự kiện thành công.", Session.Alert);

        // With the service down, a pull-down on news must not leave its progress dialog open.
        Session.Run("ok", "call Canvas/Main Transition NewsScreen", "scroll " + News + "/List -200");
        Assert.False(Session.Waiting);
        Session.Run("call Canvas/Main Transition MemberScreen", "call " + Clubs + "/0 CardClick");
        // A club list that fails to load stays empty.
        Assert.Equal(0, Session.Children(List + "/List/Content"));

        // Network(true) starts the service again with fresh data. Pulling each list down then
        // reloads seven cards.
        Session.Network(true);
        Session.Run("scroll " + List + "/List -200", "call Canvas/Main Transition NewsScreen", "scroll " + News + "/List -200");
        Assert.Equal(7, Session.Children(List + "/List/Content"));
        Assert.Equal(7, Session.Children(News + "/List/Content"));

        Session.Begin();
        // Here the network is down before the member screen is ever opened in this session, and it
        // must still leave no dialog waiting.
        Session.Network(false);
        Session.Run("call Canvas/Main Transition MemberScreen");
        Assert.False(Session.Waiting);
    }
}
