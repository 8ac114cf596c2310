/*
 * Builds every web service address from one base. The base is the MEMBERS_HOST environment
 * variable, or a default host when it is unset, followed by "mobile/app-service/". Image paths use
 * the host alone. Each address is a static string built once, when the type is first used, and
 * exposed through a read-only property.
 */
using UnityEngine;

public static class WebServiceURL {
	private static string _webSiteURL = (System.Environment.GetEnvironmentVariable("MEMBERS_HOST") ?? "https://members.example/") + "mobile/app-service/";
	/// <summary>
	/// StatisticCard appends a logo path straight after this value.
	/// </summary>
	private static string _ImageSourceURL = System.Environment.GetEnvironmentVariable("MEMBERS_HOST") ?? "https://members.example/";
	/// <summary>
	/// Static fields start in the order they are written, and these lines read websiteURL. If
	/// _webSiteURL were moved below them, it would still be null here and each address would be
	/// just the script name.
	/// </summary>
	private static string _registerURL 						= websiteURL + "dangkytaikhoan.php";
	private static string _checkLoginURL 					= websiteURL + "checklogin.php";
	/// <summary>
	/// Points to the same script as _checkLoginURL.
	/// </summary>
	private static string _checkLoginFbURL 					= websiteURL + "checklogin.php";
	private static string _getInfoMemberURL 				= websiteURL + "dulieuthanhvien.php";
	private static string _resetPassURL 					= websiteURL + "resetacc.php";
	private static string _changePassURL 					= websiteURL + "changepw.php";
	private static string _dealCardURL 						= websiteURL + "theuudai.php";
	private static string _discountInfoURL 					= websiteURL + "uudaithanhvien.php";
	private static string _registerDealURL 					= websiteURL + "dangkysudung.php";
	private static string _checkDealURL 					= websiteURL + "checkuudai.php";
	private static string _likeURL 							= websiteURL + "uathich.php";
	private static string _checkLikedURL 					= websiteURL + "checklike.php";
	private static string _registeredDealURL 				= websiteURL + "thedadk.php";
	/// <summary>
	/// PayPendingCardManager posts an idshop field here.
	/// </summary>
	private static string _payPendingURL 					= websiteURL + "thechothanhtoan.php";
	/// <summary>
	/// ShopStatisticCardManager posts an idchuoishop field here.
	/// </summary>
	private static string _paidListURL 						= websiteURL + "billchuoishop.php";
	/// <summary>
	/// PayPendingManager posts the bill fields and the computed fee here.
	/// </summary>
	private static string _savePendingURL 					= websiteURL + "billmoi.php";
	private static string _viewCommentURL 					= websiteURL + "xemgopy.php";
	private static string _sendCommentURL 					= websiteURL + "guigopy.php";
	private static string _eventURL 						= websiteURL + "sukien.php";
	private static string _registerEventURL 				= websiteURL + "dangkysukien.php";
	private static string _checkEventURL 					= websiteURL + "checksukien.php";
	private static string _newsURL 							= websiteURL + "tintuc.php";
	private static string _memberListURL 					= websiteURL + "danhsachthanhvien.php";
	private static string _clubListURL 						= websiteURL + "danhsachclb.php";
	/// <summary>
	/// StatisticCardManager posts the username field here.
	/// </summary>
	private static string _statisticListURL 				= websiteURL + "billdatra.php";
	/// <summary>
	/// The {0} placeholder is filled with string.Format to set the iduudai query value.
	/// </summary>
	private static string _shareURL 						= websiteURL + "quangba.php?iduudai={0}";

	/// <summary>
	/// No property has a setter, so every address stays fixed for the life of the process, and the
	/// environment variable is read only once.
	/// </summary>
	public static string  websiteURL 						{ get { return _webSiteURL;}}
	public static string  ImageSourceURL					{ get { return _ImageSourceURL;}}

	public static string  registerURL 						{ get { return _registerURL;}}
	public static string  checkLoginURL 					{ get { return _checkLoginURL;}}
	public static string  checkLoginFbURL 					{ get { return _checkLoginFbURL;}}
	public static string  getInfoMemberURL 					{ get { return _getInfoMemberURL;}}
	public static string  resetPassURL 						{ get { return _resetPassURL;}}
	public static string  changePassURL 					{ get { return _changePassURL;}}

	public static string  dealCardURL 						{ get { return _dealCardURL;}}
	public static string  discountInfoURL 					{ get { return _discountInfoURL;}}
	public static string  registerDealURL 					{ get { return _registerDealURL;}}
	public static string  checkDealURL 						{ get { return _checkDealURL;}}
	public static string  likeURL 							{ get { return _likeURL;}}
	public static string  checkLikedURL 					{ get { return _checkLikedURL;}}
	public static string  registeredDealURL 				{ get { return _registeredDealURL;}}

	public static string  payPendingURL 					{ get { return _payPendingURL;}}
	public static string  paidListURL 						{ get { return _paidListURL;}}
	public static string  savePendingURL 					{ get { return _savePendingURL;}}

	public static string  viewCommentURL 					{ get { return _viewCommentURL;}}
	public static string  sendCommentURL 					{ get { return _sendCommentURL;}}

	public static string  eventURL 							{ get { return _eventURL;}}
	public static string  registerEventURL 					{ get { return _registerEventURL;}}
	public static string  checkEventURL 					{ get { return _checkEventURL;}}

	public static string  newsURL 							{ get { return _newsURL;}}

	public static string  memberListURL 					{ get { return _memberListURL;}}
	public static string  clubListURL 						{ get { return _clubListURL;}}

	public static string  statisticListURL 					{ get { return _statisticListURL;}}

	public static string  shareURL 							{ get { return _shareURL;}}
}
