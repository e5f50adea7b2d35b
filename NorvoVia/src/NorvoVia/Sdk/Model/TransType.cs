/*
 * Builds the catalog of transaction kinds a POS client offers. Each kind is a TransType carrying
 * an integer id, a display name, an icon, request codes and input settings. getListTransType
 * creates a fresh list of new objects on every call, so a caller that changes the mutable fields
 * (such as mBoolPermitted) changes only its own copy. MENU_ARRAY arranges ids into menu rows, and
 * every id it lists has a matching entry in that list, so menu ids can be resolved by comparing
 * against mIntId. Prompt strings reach each entry through object initializers that override the
 * field defaults.
 */
using System;
using System.Collections.Generic;

namespace NorvoVia.Sdk.Model
{
    /// <summary>
    /// One transaction kind. The four readonly fields are fixed by the constructor. The other
    /// public fields are set by object initializers in getListTransType, which run after the
    /// constructor body and so replace the field initializers below.
    /// </summary>
    public class TransType
    {
        /// <summary>
        /// Id values stored in mIntId and referenced by MENU_ARRAY; 0–43 and 50–66 are assigned,
        /// and 44–49 are left out.
        /// </summary>
        public const int COUPON_CODE = 0;
        public const int COUPON_MOBILE = 1;
        public const int COUPON_BANK = 2;
        public const int PAY_ALL_CANCEL = 3;
        public const int RETURN = 4;
        public const int PAY_WEIXIN_BILL = 5;
        public const int PAY_WEIXIN_SCAN = 6;
        public const int PAY_WEIXIN_RETURN = 7;
        public const int PAY_BAIDU_SCAN = 8;
        public const int PAY_BAIDU_RETURN = 9;
        public const int PAY_JINGDONG_BILL = 10;
        public const int PAY_JINGDONG_SCAN = 11;
        public const int PAY_JINGDONG_RETURN = 12;
        public const int PAY_ALI_SCAN = 13;
        public const int PAY_ALI_RETURN = 14;
        public const int COUPON_MEITUAN = 15;
        public const int PAY_PANJINTONG = 16;
        public const int PAY_DIANPING_SCAN = 17;
        public const int PAY_DIANPING_BILL = 18;
        public const int PAY_DIANPING_RETURN = 19;
        public const int PAY_TELECOM_SCAN = 20;
        public const int PAY_TELECOM_RETURN = 21;

        public const int PAY_DIANPING_CONFIRM = 22;
        public const int COUPON_DIANPING = 23;
        public const int PAY_ALI_BILL = 24;
        public const int PAY_BAIDU_BILL = 25;
        public const int PAY_ALL_SCAN = 26;
        public const int PAY_ALL_BILL = 27;
        public const int PAY_ALL_RETURN = 28;
        public const int PAY_ALL_SEARCH = 29;
        public const int PAY_ALI_KOUBEI = 30;
        public const int PAY_CASH = 31;
        public const int PAY_CASH_RETURN = 32;
        public const int PAY_SETTLE = 33;
        public const int PAY_TELECOM_BILL = 34;
        public const int PAY_QQ_SCAN = 35;
        public const int PAY_QQ_RETURN = 36;
        public const int PAY_MOBILE_SCAN = 37;
        public const int PAY_MOBILE_RETURN = 38;
        public const int PAY_CARD_BIN = 39;
        public const int PAY_QQ_BILL = 40;

        public const int MEMBER_PAY = 41;
        public const int MEMBER_RECHARGE = 42;
        public const int MEMBER_SEARCH = 43;
        public const int PAY_BANK_CARD = 50;
        public const int PAY_BANK_CARD_CANCEL = 51;
        public const int PAY_BANK_CARD_RETURN = 52;
        public const int PAY_BANK_CARD_SEARCH = 53;
        public const int PAY_BANK_CARD_PRE = 54;
        public const int PAY_BANK_CARD_PRE_CANCEL = 55;
        public const int PAY_BANK_CARD_PRE_END = 56;
        public const int PAY_BANK_CARD_PRE_END_CANCEL = 57;
        public const int PAY_BANK_CARD_POINT = 58;
        public const int PAY_BANK_CARD_POINT_CANCEL = 59;
        public const int PAY_BANK_CARD_POINT_RETURN = 60;
        public const int PAY_BANK_CARD_POINT_SEARCH = 61;
        public const int COUPON_WEHOME = 62;
        public const int COUPON_WEHOME_RETURN = 63;
        public const int MEMBER_REGISTER = 64;
        public const int MAIN_VERSION_MIS = 65;
        public const int MAIN_VERSION_EAT = 66;

        /// <summary>
        /// Prompt texts shown for the input box. Entries pick one through mStrInputTip, and
        /// INPUT_TIP_MONEY_RETURN is used only as mStrMoneyTip on return entries.
        /// </summary>
        public const String INPUT_TIP_MONEY = "请输入消费金额：";
        public const String INPUT_TIP_PASSWORD = "请输入支付密码：";
        public const String INPUT_TIP_VERIFY = "请输入验证码：";
        public const String INPUT_TIP_COUPON_CODE = "请扫描或输入承兑串码：";
        public const String INPUT_TIP_CARD = "请扫描或输入刷卡卡号：";
        public const String INPUT_TIP_MOBILE = "请输入手机号码：";
        public const String INPUT_TIP_RETURN_BILL = "请扫描或输入退货订单号：";
        public const String INPUT_TIP_TIETIE = "请输入贴贴卡/公交卡卡号：";
        public const String INPUT_TIP_MONEY_RETURN = "请输入退货金额：";
        public const String INPUT_TIP_SEARCH_BILL = "请扫描或输入查询订单号：";
        /// <summary>
        /// Identity fields; being readonly, they can be assigned only here or in the constructor.
        /// </summary>
        public readonly int mIntId;
        public readonly String mStrName;
        /// <summary>
        /// This empty initializer is always overwritten, because the only constructor assigns the
        /// icon argument.
        /// </summary>
        public readonly String mStrIcon = "";
        public readonly bool mBoolCancel;
        /// <summary>
        /// Defaults for entries that do not set these fields: tip and icon stay empty, and
        /// mStrMoneyTip keeps the purchase-amount prompt (the same text as INPUT_TIP_MONEY). Only
        /// the return entries override mStrMoneyTip.
        /// </summary>
        public String mStrInputTip = "";
        public String mStrInputIcon = "";
        public String mStrMoneyTip = "请输入消费金额：";

        /// <summary>
        /// mIntTransCode is the entry's own request code. Payment entries of one channel often
        /// share one mIntTransCodeSearch value, for example 100009 for the entries with codes
        /// 100008, 100012 and 100013. Entries built without an initializer leave both codes at 0.
        /// Entries that take no typed input leave mIntMaxInputLength at 0.
        /// </summary>
        public int mIntTransCode;
        public int mIntTransCodeSearch;
        public int mIntMaxInputLength;
        /// <summary>
        /// Starts false for every entry; nothing in this file sets it to true.
        /// </summary>
        public bool mBoolPermitted;

        /// <summary>
        /// Sets the identity fields and clears mBoolPermitted; the codes, prompts and length come
        /// from the caller's object initializer afterwards.
        /// </summary>
        public TransType(int id, String name, String icon, bool cancel)
        {
            mIntId = id;
            mStrName = name;
            mStrIcon = icon;
            mBoolCancel = cancel;
            mBoolPermitted = false;
        }

        /// <summary>
        /// Entries are appended in a fixed order, and a new list with new objects is returned each
        /// time.
        /// </summary>
        public static List<TransType> getListTransType()
        {
            List<TransType> arrayList = new List<TransType>();

            // Coupon entries accept up to 120 characters of scanned or typed code. The code and
            // mobile redemptions share search code 100002, while the bank-card redemption uses
            // 100006.
            arrayList.Add(new TransType(COUPON_CODE, "串码承兑", "icon_home_coupon.png", true)
            {
                mIntTransCode = 100005,
                mIntTransCodeSearch = 100002,
                mStrInputTip = INPUT_TIP_COUPON_CODE,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(COUPON_MOBILE, "手机号承兑", "icon_coupon_phone.png", true)
            {
                mIntTransCode = 100004,
                mIntTransCodeSearch = 100002,
                mStrInputTip = INPUT_TIP_MOBILE,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(COUPON_BANK, "银行卡号承兑", "icon_home_bank.png", true)
            {
                mIntTransCode = 100007,
                mIntTransCodeSearch = 100006,
                mStrInputTip = INPUT_TIP_CARD,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            // Unified cancel sets no prompt, icon or length, and uses 100010 both as its own code
            // and as its search code.
            arrayList.Add(new TransType(PAY_ALL_CANCEL, "统一撤销", "icon_home_cancel.png", false)
            {
                mIntTransCode = 100010,
                mIntTransCodeSearch = 100010
            });

            // This BILL entry sets no mStrInputTip, so its prompt stays the empty default; the
            // SCAN entry after it uses the card-number prompt instead.
            arrayList.Add(new TransType(PAY_WEIXIN_BILL, "微信支付被扫", "icon_weixin.png", true)
            {
                mIntTransCode = 100008,
                mIntTransCodeSearch = 100009,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_WEIXIN_SCAN, "微信支付主扫", "icon_weixin.png", true)
            {
                mIntTransCode = 100012,
                mIntTransCodeSearch = 100009,
                mStrInputTip = INPUT_TIP_CARD,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            // Return entries prompt for the original order number and replace the money prompt
            // with the return-amount text; mBoolCancel is false here, unlike the matching scan and
            // bill entries.
            arrayList.Add(new TransType(PAY_WEIXIN_RETURN, "微信退货", "icon_weixin.png", false)
            {
                mIntTransCode = 100013,
                mIntTransCodeSearch = 100009,
                mStrInputTip = INPUT_TIP_RETURN_BILL,
                mStrMoneyTip = INPUT_TIP_MONEY_RETURN,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_BAIDU_SCAN, "百度钱包主扫", "icon_baidu.png", true)
            {
                mIntTransCode = 100021,
                mIntTransCodeSearch = 100022,
                mStrInputTip = INPUT_TIP_CARD,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_BAIDU_BILL, "百度钱包被扫", "icon_baidu.png", true)
            {
                mIntTransCode = 100023,
                mIntTransCodeSearch = 100022,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_JINGDONG_SCAN, "京东钱包主扫", "icon_jd.png", true)
            {
                mIntTransCode = 100034,
                mIntTransCodeSearch = 100032,
                mStrInputTip = INPUT_TIP_CARD,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_JINGDONG_BILL, "京东钱包被扫", "icon_jd.png", true)
            {
                mIntTransCode = 100031,
                mIntTransCodeSearch = 100032,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_JINGDONG_RETURN, "京东钱包退货", "icon_jd.png", false)
            {
                mIntTransCode = 100033,
                mIntTransCodeSearch = 100032,
                mStrInputTip = INPUT_TIP_RETURN_BILL,
                mStrMoneyTip = INPUT_TIP_MONEY_RETURN,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_ALI_SCAN, "支付宝主扫", "icon_ali.png", true)
            {
                mIntTransCode = 100041,
                mIntTransCodeSearch = 100042,
                mStrInputTip = INPUT_TIP_CARD,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_ALI_RETURN, "支付宝退货", "icon_ali.png", false)
            {
                mIntTransCode = 100043,
                mIntTransCodeSearch = 100042,
                mStrInputTip = INPUT_TIP_RETURN_BILL,
                mStrMoneyTip = INPUT_TIP_MONEY_RETURN,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            // Coupon verification prompts for a code; its search code 100051 is one below its own
            // code 100052.
            arrayList.Add(new TransType(COUPON_MEITUAN, "美团网验券", "icon_meituan.png", true)
            {
                mIntTransCode = 100052,
                mIntTransCodeSearch = 100051,
                mStrInputTip = INPUT_TIP_COUPON_CODE,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_DIANPING_SCAN, "点评闪惠主扫", "icon_dianping.png", true)
            {
                mIntTransCode = 100074,
                mIntTransCodeSearch = 100075,
                mStrInputTip = INPUT_TIP_CARD,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_DIANPING_BILL, "点评闪惠被扫", "icon_dianping.png", true)
            {
                mIntTransCode = 100073,
                mIntTransCodeSearch = 100075,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_DIANPING_RETURN, "点评闪惠退货", "icon_dianping.png", false)
            {
                mIntTransCode = 100076,
                mIntTransCodeSearch = 100075,
                mStrInputTip = INPUT_TIP_RETURN_BILL,
                mStrMoneyTip = INPUT_TIP_MONEY_RETURN,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_TELECOM_SCAN, "翼支付主扫", "icon_telecom.png", true)
            {
                mIntTransCode = 100081,
                mIntTransCodeSearch = 100082,
                mStrInputTip = INPUT_TIP_CARD,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            // Unlike the other BILL entries, this one sets the card-number prompt.
            arrayList.Add(new TransType(PAY_TELECOM_BILL, "翼支付被扫", "icon_telecom.png", true)
            {
                mIntTransCode = 100084,
                mIntTransCodeSearch = 100082,
                mStrInputTip = INPUT_TIP_CARD,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_TELECOM_RETURN, "翼支付退货", "icon_telecom.png", false)
            {
                mIntTransCode = 100083,
                mIntTransCodeSearch = 100082,
                mStrInputTip = INPUT_TIP_RETURN_BILL,
                mStrMoneyTip = INPUT_TIP_MONEY_RETURN,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(COUPON_DIANPING, "大众点评验券", "icon_dianping.png", true)
            {
                mIntTransCode = 100072,
                mIntTransCodeSearch = 100071,
                mStrInputTip = INPUT_TIP_COUPON_CODE,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            // The confirmation entry uses 100077 for both codes, apart from the 100075 search code
            // shared by its SCAN, BILL and RETURN entries.
            arrayList.Add(new TransType(PAY_DIANPING_CONFIRM, "闪惠支付确认", "icon_dianping.png", true)
            {
                mIntTransCode = 100077,
                mIntTransCodeSearch = 100077,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_ALI_BILL, "支付宝被扫", "icon_ali.png", true)
            {
                mIntTransCode = 100044,
                mIntTransCodeSearch = 100042,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_BAIDU_BILL, "百度钱包被扫", "icon_baidu.png", true)
            {
                mIntTransCode = 100023,
                mIntTransCodeSearch = 100022,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            // The unified scan uses icon_card_no.png as its input icon, where the other entries
            // with input settings use icon_deal.png.
            arrayList.Add(new TransType(PAY_ALL_SCAN, "统一主扫", "icon_home_scan.png", true)
            {
                mIntTransCode = 100091,
                mIntTransCodeSearch = 100092,
                mStrInputTip = INPUT_TIP_CARD,
                mStrInputIcon = "icon_card_no.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_ALL_BILL, "统一被扫", "icon_home_bill.png", true)
            {
                mIntTransCode = 100093,
                mIntTransCodeSearch = 100092,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            // Unified return shares search code 100092 with the unified scan and bill entries.
            arrayList.Add(new TransType(PAY_ALL_RETURN, "统一退货", "icon_home_return.png", true)
            {
                mIntTransCode = 100094,
                mIntTransCodeSearch = 100092,
                mStrInputTip = INPUT_TIP_RETURN_BILL,
                mStrMoneyTip = INPUT_TIP_MONEY_RETURN,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            arrayList.Add(new TransType(PAY_QQ_SCAN, "QQ钱包主扫", "icon_qq.png", true)
            {
                mIntTransCode = 100101,
                mIntTransCodeSearch = 100102,
                mStrInputTip = INPUT_TIP_CARD,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            // Unified search sends 100092, the same value the unified scan, bill and return
            // entries hold as their search code. It prompts for the order number to look up.
            arrayList.Add(new TransType(PAY_ALL_SEARCH, "统一查询", "icon_home_search.png", false)
            {
                mIntTransCode = 100092,
                mIntTransCodeSearch = 100092,
                mStrInputTip = INPUT_TIP_SEARCH_BILL,
                mStrInputIcon = "icon_deal.png",
                mIntMaxInputLength = 120
            });

            // Settlement and member entries carry only codes, with no prompt, icon or input
            // length. MEMBER_REGISTER and MEMBER_SEARCH both get operation code 100202, so
            // mIntTransCode alone cannot tell them apart; mIntId can.
            arrayList.Add(new TransType(PAY_SETTLE, "交班轧账", "icon_home_settle.png", false)
            {
                mIntTransCode = 200001,
                mIntTransCodeSearch = 200001
            });
            arrayList.Add(new TransType(MEMBER_REGISTER, "会员注册", "icon_card_point.png", false)
            {
                mIntTransCode = 100202,
                mIntTransCodeSearch = 100202
            });
            arrayList.Add(new TransType(MEMBER_RECHARGE, "会员充值", "icon_card_point_cancel.png", false)
            {
                mIntTransCode = 100203,
                mIntTransCodeSearch = 100202
            });
            arrayList.Add(new TransType(MEMBER_SEARCH, "会员查询", "icon_card_point_search.png", false)
            {
                mIntTransCode = 100202,
                mIntTransCodeSearch = 100202
            });

            // Built without an initializer, these entries keep empty icons, zero codes and a zero
            // maximum input length.
            arrayList.Add(new TransType(MAIN_VERSION_MIS, "进销存主界面", "", true));
            arrayList.Add(new TransType(MAIN_VERSION_EAT, "点餐系统主界面", "", true));

            return arrayList;
        }

        /// <summary>
        /// Menu layout as rows of ids. Row 0 holds the unified operations and row 1 the member
        /// operations. Rows 2 and 3 are empty, row 4 lists SCAN ids and row 5 lists BILL ids. The
        /// field is static but not readonly, so any code can replace the array or its rows.
        /// </summary>
        public static int[][] MENU_ARRAY = new int[][] {
        new int[] {
			PAY_ALL_SCAN,
			PAY_ALL_RETURN,
			PAY_ALL_CANCEL,
			PAY_ALL_SEARCH,
			PAY_SETTLE},
        new int[] {
            MEMBER_REGISTER,
            MEMBER_RECHARGE,
            MEMBER_SEARCH },
        new int[] { },
        new int[] { },
        new int[] {
            PAY_ALI_SCAN,
            PAY_WEIXIN_SCAN,
            PAY_QQ_SCAN,
            PAY_BAIDU_SCAN,
            PAY_TELECOM_SCAN,
            PAY_JINGDONG_SCAN},
        new int[] {
            PAY_ALI_BILL,
            PAY_WEIXIN_BILL,
            PAY_BAIDU_BILL,
            PAY_JINGDONG_BILL}
    };
    }
}
