/*
 * Holds each fixed screen label and alert text in Vietnamese and English, and returns the one for
 * the current language. A static constructor fills two dictionaries once: one for screen labels
 * and one for alert and dialog texts, each keyed by a string that starts with '#'. getUIMSG and
 * getAlertMSG each look a key up in their own table and read the entry's text property. That
 * property checks GlobalVariable.LanguageCode at the moment of the read, so a later change of that
 * code takes effect on the next lookup without rebuilding anything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Apart from the two tables it keeps no state; the tables are filled once before first use and
/// nothing here changes them afterwards.
/// </summary>
public static class MsgManager
{
    /// <summary>
    /// Labels for titles, buttons, filters and placeholders, read by getUIMSG. A key here is not
    /// visible to getAlertMSG, and the reverse, so the same key may carry different texts in the
    /// two tables.
    /// </summary>
    static Dictionary<string, msgContainer> UIMSG;
    /// <summary>
    /// Texts for progress dialogs, alerts and confirmations, read by getAlertMSG.
    /// </summary>
    static Dictionary<string, msgContainer> AlertMSG;

    /// <summary>
    /// Runs once, before the first use of MsgManager. The collection initializers add entries one
    /// by one, so a key written twice in one table throws while the type initializes, and every
    /// later call into MsgManager then fails with TypeInitializationException.
    /// </summary>
    static MsgManager()
    {
        // Each entry pairs a Vietnamese text with an English one, in that order. '#join_date'
        // keeps a {0} placeholder in both languages; the lookup returns it unfilled, so it has to
        // go through string.Format to show a date.
        UIMSG = new Dictionary<string, msgContainer>(){

            { "#deal", new msgContainer("ƯU ĐÃI","DEAL")},
            { "#news", new msgContainer("TIN TỨC","NEWS")},
            { "#event", new msgContainer("SỰ KIỆN","EVENT")},
            { "#member", new msgContainer("THÀNH VIÊN","MEMBER")},
            { "#statistic", new msgContainer("THỐNG KÊ","STATISTIC")},
            { "#shop_statistic", new msgContainer("SHOP THỐNG KÊ","SHOP STATISTIC")},
            { "#deal_detail", new msgContainer("CHI TIẾT ƯU ĐÃI","DEAL DETAIL")},
            { "#comment_appn", new msgContainer("ĐÁNH GIÁ GÓP Ý","COMMENT")},
            { "#member_info", new msgContainer("THÔNG TIN THÀNH VIÊN","MEMBER INFO")},
            { "#used_deal", new msgContainer("ƯU ĐÃI ĐÃ DÙNG","USED DEAL")},
            { "#paypending", new msgContainer("DS CHỜ THANH TOÁN","PAY PENDING")},
            { "#account_info", new msgContainer("THÔNG TIN CÁ NHÂN","ACCOUNT INFO")},
            { "#contact", new msgContainer("LIÊN HỆ","CONTACT")},
            { "#use_deal_on", new msgContainer("SỬ DỤNG ƯU ĐÃI","USE DEAL")},
            { "#use_deal_off", new msgContainer("ĐÃ SỬ DỤNG","USED")},

            { "#filter_all", new msgContainer("TẤT CẢ","ALL")},
            { "#filter_beauty", new msgContainer("LÀM ĐẸP","BEAUTY")},
            { "#filter_food", new msgContainer("ĂN UỐNG","FOOD")},
            { "#filter_resort", new msgContainer("NGHỈ DƯỠNG","RESORT")},
            { "#filter_entertain", new msgContainer("GIẢI TRÍ","ENTERTAIN")},
            { "#filter_shop", new msgContainer("MUA SẮM","SHOPPING")},
            { "#filter_other", new msgContainer("KHÁC","OTHER")},

            { "#join_event_on", new msgContainer("THAM DỰ SỰ KIỆN","JOIN EVENT")},
            { "#join_event_off", new msgContainer("ĐÃ ĐĂNG KÝ SỰ KIỆN","REGISTERED EVENT")},

            { "#all_club", new msgContainer("Tất cả câu lạc bộ","All club")},
            { "#member_search", new msgContainer("Tìm kiếm","Search")},

            { "#total", new msgContainer("Tổng Cộng","Total")},
            { "#pay_customer", new msgContainer("Khách hàng:","Customer:")},
            { "#pay_use", new msgContainer("Sử dụng:","Use:")},
            { "#pay_sales", new msgContainer("Doanh số:","Sales:")},
            { "#pay_discount", new msgContainer("Mức giảm giá:","Discount:")},
            { "#pay_fee", new msgContainer("Phí thanh toán:","Fee:")},
            { "#pay_save", new msgContainer("LƯU THANH TOÁN MỚI","SAVE AS NEW PAY")},
            
            { "#username_holder", new msgContainer("Tên đăng nhập","Username")},
            { "#password_holder", new msgContainer("Mật khẩu","Password")},
            { "#confirm_pass_holder", new msgContainer("Nhập lại mật khẩu","Confirm password")},
            { "#fullname_holder", new msgContainer("Họ tên","Full name")},
            { "#phone_holder", new msgContainer("Số điện thoại","Phone")},
            { "#login", new msgContainer("Đăng nhập","Login")},
            { "#login_one", new msgContainer("Đã có tài khoản? Đăng nhập","Have an account? Login")},
            { "#login_bold", new msgContainer("ĐĂNG NHẬP","LOGIN")},
            { "#logout", new msgContainer("Đăng xuất","LogOut")},
            { "#register", new msgContainer("Đăng ký","Register")},
            { "#register_one", new msgContainer("Chưa có tài khoản? Đăng ký","Dont have account? Register")},
            { "#register_bold", new msgContainer("ĐĂNG KÝ","REGISTER")},
            { "#reset_pass", new msgContainer("KHÔI PHỤC MẬT KHẨU","RESET PASSWORD")},
            { "#change_pass", new msgContainer("Đổi mật khẩu","Change password")},
            { "#join_date", new msgContainer("Đăng ký lúc: {0}","Since: {0}")},
            { "#forgot_password", new msgContainer("Quên mật khẩu?","Forgot password?")},
            { "#login_fb", new msgContainer("ĐĂNG NHẬP BẰNG FACEBOOK","LOGIN WITH FACEBOOK")},
            { "#register_fb", new msgContainer("ĐĂNG KÝ BẰNG FACEBOOK","REGISTER WITH FACEBOOK")},

            { "#account_info_nav", new msgContainer("Thông Tin Cá Nhân","Account Info") },
            { "#used_deal_nav", new msgContainer("Ưu Đãi Đã dùng","Used Deal") },
            { "#shop_statistic_nav", new msgContainer("Shop Thống Kê","Shop Statistic") },
            { "#pay_pending_nav", new msgContainer("Chờ Thanh Toán","Pay Pending") },
            { "#language", new msgContainer("Ngôn Ngữ","Language") },
            { "#contact_nav", new msgContainer("Liên Hệ","Contact") },

            { "#like", new msgContainer("Thích","Like") },
            { "#comment", new msgContainer("Đánh giá","Comment") },
            { "#share", new msgContainer("Chia sẻ","Share") },

            { "#write_comment", new msgContainer("Viết nhận xét","Write comment") },
            { "#send_comment", new msgContainer("Gửi nhận xét","Send comment") },

            { "#exit", new msgContainer("Thoát","Exit") },
        };

        // MemberCardManager, NewsCardManager and NavDrawer put a newline before these texts when
        // they open dialogs, so the texts themselves start without one.
        AlertMSG = new Dictionary<string, msgContainer>()
        {
            { "#loading", new msgContainer("Đang tải dữ liệu.","Loading data.")},
            { "#processing", new msgContainer("Đang xữ lý vui lòng chờ trong giây lát.","Processing, please wait.")},
            { "#authorizing", new msgContainer("Đang xác thực tài khoản vui lòng chờ trong giây lát.","Authorizing..")},
            { "#info_require", new msgContainer("Vui lòng nhập đầy đủ thông tin","Please input all information.")},
            { "#login_require", new msgContainer("Vui lòng đăng nhập để sử dụng chức năng này","Login to do this action.")},
            { "#deal_used", new msgContainer("Thẻ này đã được sử dụng.","Deal has been used.")},
            { "#use_deal_successful", new msgContainer("Sử dụng thẻ thành công.","Use deal successful.")},
            { "#comment_issue", new msgContainer("Không thể gửi góp ý.","Can not send your comment.")},
            { "#event_registered", new msgContainer("Sự kiện này đã được đăng ký.","Event has been registered.")},
            { "#event_register_succressful", new msgContainer("Đăng ký tham gia sự kiện thành công.","Register event successful.")},
            { "#forgot_incorrect", new msgContainer("Email hoặc số điện thoại không đúng.","Email or Phone number is incorrect.")},
            { "#forgot_successful", new msgContainer("Khôi phục mật khẩu thành công, vui lòng kiểm tra Email.","Password reset successful, please check your email.")},
            { "#login_incorrect", new msgContainer("Tên tài khoản hoặc mật khẩu không đúng.","Username or password is incorrect.")},
            { "#email_invalid", new msgContainer("Email không hợp lệ.","Email is invalid.")},
            { "#confirm_invalid", new msgContainer("Mật khẩu xác nhận không đúng.","Confirm password is not match.")},

            { "#logout_remind", new msgContainer("Bạn có muốn đăng xuất ?","Do you want to log out ?")},

            { "#change_old_matched", new msgContainer("Mật khẩu mới trùng với mật khẩu cũ.","Your new password matched with old paswword.")},
            { "#change_confirm_match", new msgContainer("Sai mật khẩu xác nhận.","Confirm password wrong.")},
            { "#change_successful", new msgContainer("Đổi mật khẩu thành công.","Password was changed.")},
            { "#change_invalid", new msgContainer("Vui lòng kiểm tra lại thông tin.","Please check your information.")},
        };
    }

    /// <summary>
    /// A key missing from UIMSG throws KeyNotFoundException and a null key throws
    /// ArgumentNullException; no fallback text is returned.
    /// </summary>
    public static string getUIMSG(string key)
    {
        return UIMSG[key].text;
    }

    /// <summary>
    /// Same lookup over AlertMSG; passing a UI key here, or an alert key to getUIMSG, throws rather
    /// than falling back.
    /// </summary>
    public static string getAlertMSG(string key)
    {
        return AlertMSG[key].text;
    }
}

/// <summary>
/// One translatable text; both language versions are fixed at construction and only the text
/// property reads them.
/// </summary>
class msgContainer
{
    /// <summary>
    /// Returned when the language code is exactly "vi".
    /// </summary>
    string viet;
    /// <summary>
    /// Returned for every other language code, including null or an unknown one.
    /// </summary>
    string eng;

    public msgContainer(string viet,string eng){
        this.viet = viet;
        this.eng = eng;
    }

    /// <summary>
    /// Chosen on each read and not cached, so a string fetched before a language switch keeps the
    /// old language while later reads get the new one.
    /// </summary>
    public string text
    {
        get
        {
            // String == compares ordinally, so "VI" or "vi-VN" fall through to English.
            if (GlobalVariable.LanguageCode == "vi")
                return viet;
            else
                return eng;
        }
    }

       
}
