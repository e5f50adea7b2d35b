/*
 * Runs a point-of-sale client's exchanges with a payment host over PosPSocket: key download,
 * sign-in, coupon checks, payments, cancel, return, reversal and settlement. Each request method
 * first passes initCall, then sets mIntCommandId and mIntTransId to one transaction id. It builds
 * a TLV list that ends with a MAC element and hands it to a new PosPSocket with this object as the
 * callback. onSocketResponse drops replies whose listener or id no longer match, turns accepted
 * replies into JSON-style strings, and reports through responseToListener, which clears the
 * pending state. Keys, user, channel maps and the transaction type list are static, so every
 * instance shares them. Setup must run first: callDownLoadKek, then the sign-in it chains
 * automatically, which fills the keys and permissions.
 */
using System;
using System.Collections.Generic;
using NorvoVia.Sdk.Model;
using NorvoVia.Sdk.Util;
using ZXing;
namespace NorvoVia.Sdk
{
    /// <summary>
    /// Implements SocketResponseListener so each PosPSocket it creates can call back
    /// onSocketResponse. One instance tracks a single outstanding request at a time through
    /// mIntTransId and bWaiting.
    /// </summary>
    public class PosPCaller : SocketResponseListener
    {
        /// <summary>
        /// Host passed to every PosPSocket along with mIntPosPPort. Both must be set before
        /// callDownLoadKek or any request method runs.
        /// </summary>
        public String mStrPosP = "";
        // 支付流程：
        //     签到，如TRANS_ID_SIGN_IN。执行payXXXScan或payXXXBill。
        //          如果发生错误或需要查询，执行payXXXSearch。根据查询结果继续查询或执行payXXXScan。
        //          如果已经支付，则提供撤销和退货的操作，执行cancelDeal和returnDeal。
        //          结算时，执行settle

        public const int TRANS_ID_SIGN_IN = 200005;      // 签到 98 100 101 102 103 104 105   返回：80 81 94 95 96 97
        /// <summary>
        /// callDownLoadKek sends this id. A successful reply makes onSocketResponse send the
        /// sign-in id above itself, so callers never start sign-in directly.
        /// </summary>
        public const int TRANS_ID_DOWNLOAD_KEK = 200004;      // 下载kek 8 2 7 91 返回：91

        /// <summary>
        /// The coupon methods use these ids as both command and transaction id. onSocketResponse
        /// uses the same values to choose which reply tags to return.
        /// </summary>
        public const int TRANS_ID_COUPON_CODE_SEARCH = 100002;      // 代金券兑换(验券) 14 29 返回：32
        public const int TRANS_ID_COUPON_MOBILE_SEARCH = 100003;      // 手机兑换(验证手机号) 13 29 返回：32
        public const int TRANS_ID_COUPON_MOBILE_CHECK = 100004;     // 手机兑换(确认) 13 14 16 29 返回：37 14
        public const int TRANS_ID_COUPON_CODE_CHECK = 100005;       // 代金券兑换(确认) 14 16 29 返回：37 14
        public const int TRANS_ID_COUPON_BANK_SEARCH = 100006;      // 银行卡兑换(查找优惠券) 10 29 返回：32
        public const int TRANS_ID_COUPON_BANK_CHECK = 100007;       // 银行卡兑换(确认) 10 14 16 29 返回：37 10
        public const int TRANS_ID_CANCEL_DEAL = 100010;     // 撤销 [13 | 14] 20 22 24 29 35 返回：37 10 14
        public const int TRANS_ID_RETURN_DEAL = 100011;     // 退货 14 22 23 29 返回：
        public const int TRANS_ID_REVERSE_DEAL = 400012;     // 冲正 14 20 24 29 返回：37 10 14 24
        public const int TRANS_ID_SETTLE = 200001;     // 结算 返回：

        /// <summary>
        /// No method is bound to a single channel id. Callers pass these as transId to payBill,
        /// payScan, paySearch or payReturn, and onSocketResponse groups them into three reply
        /// formats: bill, search, and scan or return.
        /// </summary>
        public const int TRANS_ID_PAY_WEIXIN_BILL = 100008;     // 微信支付-被扫 29 35|36 38 返回：22 24 36
        public const int TRANS_ID_PAY_WEIXIN_SEARCH = 100009;     // 微信支付-查询 25 29 35|36 38 39 返回：22 24 36
        public const int TRANS_ID_PAY_WEIXIN_SCAN = 100012;     // 微信支付-主扫 29 35 38 返回：35 38
        public const int TRANS_ID_PAY_WEIXIN_RETURN = 100013;     // 微信支付-退款 29 35 38 返回：35 38
        public const int TRANS_ID_PAY_BAIDU_SCAN = 100021;     // 百度支付-主扫 29 35 38 返回：22 35 38
        public const int TRANS_ID_PAY_BAIDU_SEARCH = 100022;     // 百度支付-查询 25 29 35|36 38 39 返回：22 24 36
        public const int TRANS_ID_PAY_BAIDU_BILL = 100023;     // 百度支付-被扫 29 35|36 38 返回：22 24 36
        public const int TRANS_ID_PAY_BAIDU_RETURN = 100024;     // 百度支付-退款 29 35 38 返回：22
        public const int TRANS_ID_PAY_JINGDONG_BILL = 100031;     // 京东支付-被扫 20 24 29 35|36 37 38 返回：35 38 39
        public const int TRANS_ID_PAY_JINGDONG_SEARCH = 100032;     // 京东支付-查询 [25] 29 35|36 38 返回：35 38 39
        public const int TRANS_ID_PAY_JINGDONG_RETURN = 100033;     // 京东支付-退款 14 29 35 38 返回：35 38
        public const int TRANS_ID_PAY_JINGDONG_SCAN = 100034;     // 京东支付-主扫 14 29 35 38 返回：35 38
        public const int TRANS_ID_PAY_ALI_SCAN = 100041;     // 支付宝支付-主扫 29 35 38 返回：35 38
        public const int TRANS_ID_PAY_ALI_SEARCH = 100042;     // 支付宝支付-查询 25 29 35|36 38 返回：25 36
        public const int TRANS_ID_PAY_ALI_RETURN = 100043;     // 支付宝支付-退款 29 35 38 返回：25 35 38
        public const int TRANS_ID_PAY_ALI_BILL = 100044;     // 支付宝支付-被扫 29 35|36 38 返回：25 36
        public const int TRANS_ID_COUPON_MEITUAN_SEARCH = 100051;     // 美团预处理 14 返回：32
        public const int TRANS_ID_COUPON_MEITUAN_CHECK = 100052;     // 美团验证 14 返回：14 37
        public const int TRANS_ID_COUPON_DIANPING_SEARCH = 100071;     // 点评验券 14 29 返回：14 37 29
        public const int TRANS_ID_COUPON_DIANPING_CHECK = 100072;    // 点评验券 14 29 返回：14 37 29
        public const int TRANS_ID_PAY_DIANPING_BILL = 100073;     // 闪惠被扫支付 29 33 返回：33
        public const int TRANS_ID_PAY_DIANPING_SCAN = 100074;     // 闪惠主扫支付 29 35 返回：35
        public const int TRANS_ID_PAY_DIANPING_SEARCH = 100075;     // 闪惠查询 25

        public const int TRANS_ID_PAY_DIANPING_RETURN = 100076;     // 闪惠主扫退款 29 35
        public const int TRANS_ID_PAY_DIANPING_CONFIRM = 100077;    // 闪惠结算确认 35

        public const int TRANS_ID_PAY_TELECOM_SCAN = 100081;     // 天翼主扫
        public const int TRANS_ID_PAY_TELECOM_SEARCH = 100082;     // 天翼查询
        public const int TRANS_ID_PAY_TELECOM_RETURN = 100083;     // 天翼退货
        public const int TRANS_ID_PAY_TELECOM_BILL = 100084;     // 天翼被扫

        public const int TRANS_ID_PAY_ALL_SCAN = 100091;     // 都能付主扫
        public const int TRANS_ID_PAY_ALL_SEARCH = 100092;     // 都能付查询
        public const int TRANS_ID_PAY_ALL_BILL = 100093;     // 都能付被扫
        public const int TRANS_ID_PAY_ALL_RETURN = 100094;     // 都能付退款

        public const int TRANS_ID_PAY_QQ_SCAN = 100101;     // QQ主扫
        public const int TRANS_ID_PAY_QQ_SEARCH = 100102;     // QQ查询
        public const int TRANS_ID_PAY_QQ_BILL = 100103;     // QQ被扫
        public const int TRANS_ID_PAY_QQ_RETURN = 100104;     // QQ退款

        /// <summary>
        /// None of these ids, nor the cash, member and coupon ids below, has a case in
        /// onSocketResponse. A successful reply for them reaches the listener with the socket's
        /// response text unchanged.
        /// </summary>
        public const int TRANS_ID_PAY_MOBILE_SCAN = 100100;     // 通惠赊购主扫
        public const int TRANS_ID_PAY_MOBILE_SEARCH = 100106;     // 手机支付查询
        public const int TRANS_ID_PAY_MOBILE_BILL = 100184;     // 通惠赊购被扫
        public const int TRANS_ID_PAY_MOBILE_RETURN = 100105;     // 手机支付退款

        public const int TRANS_ID_PAY_CASH = 100110;    //现金支付（消费)
        public const int TRANS_ID_PAY_CASH_RETURN = 100111; //现金支付（退货）

        public const int TRANS_ID_MEMBER_REGISTER = 1051;
        public const int TRANS_ID_MEMBER_SEARCH = 100202;
        public const int TRANS_ID_MEMBER_RECHARGE = 100203;

        public const int TRANS_ID_COUPON_WEHOME = 100108;
        
        /// <summary>
        /// onSocketResponse compares against these. Only SUCCESS triggers reply parsing. Failures
        /// detected locally by this class are reported with 999, not with FAIL.
        /// </summary>
        public const int SUCCESS = 0;
        public const int FAIL = 1;
        public const int FAIL_198 = 198;    // 分配了自己没有的权限
        public const int FAIL_199 = 199;    // 修改自己的信息
        public const int FAIL_996 = 996;    // 非POS用户
        public const int FAIL_997 = 997;    // 尚未签约

        /// <summary>
        /// getTrace formats the current time with this pattern and parses it as an integer, so a
        /// new trace is never below the time of day as HHmmss.
        /// </summary>
        private const string sdf = "HHmmss";
        // 相应控制
        public bool bWaiting = false;
        /// <summary>
        /// This is static, so all instances share it. It is the command value handed to the
        /// listener, and responseToListener resets it to -1.
        /// </summary>
        public static int mIntCommandId = 0;                // 当前请求响应的命令编号
        /// <summary>
        /// signInResponse creates or updates it. initCall refuses checked calls while it is null or
        /// logged out.
        /// </summary>
        public static User mUser = null;          // 操作员信息，以及对应的每笔交易使用的交易类型
        /// <summary>
        /// The last trace number returned by getTrace. Because it is static, traces keep rising
        /// across all instances.
        /// </summary>
        public static int mIntTrace = 0;                       // 最后一条请求的交易流水
        public int mIntPosPPort;                     // PosP端口
        /// <summary>
        /// Set from the key download reply in onSocketResponse. signInResponse derives the PIN and
        /// MAC keys from it, so it must be present before sign-in completes.
        /// </summary>
        public static String mStrKek = "";            // 机器密钥加密密钥，登录时下载。登陆流程生成。
        /// <summary>
        /// The coupon confirm methods use it to encode the verify value sent under tag 16.
        /// </summary>
        public static String mStrPinKey = "";         // 生成PinKey
        /// <summary>
        /// Key for the tag 99 MAC that every request method appends. The key download and chained
        /// sign-in requests carry no MAC.
        /// </summary>
        public static String mStrMacKey = "";         // 生成MacKey
        public static String mStrBatchNo = "";        // 操作员当前批次
        public static String mStrPosId = "";          // 终端ID
        public static String mStrPointId = "";        // 收款点ID

        /// <summary>
        /// signInResponse fills both maps from tags 80 and 81 through TlvUtil.getTypeMap. They stay
        /// null until the first successful sign-in.
        /// </summary>
        public static Dictionary<String, String> mMapChannel = null; // 支持方式Map 0： 微信 1 支付宝 2 京东 3 百度 4 银行卡 订单返回支付方式
        public static Dictionary<String, String> mMapCouponType = null; // 支持的优惠券类型Map

        /// <summary>
        /// Each row holds a transaction id as a string, a code to match, and a label.
        /// getCancelTrans searches the second column and returns the first. Two rows map different
        /// codes to the same DIANPING_CHECK id.
        /// </summary>
        public static String[][] TRANS_ARRAY_FOR_CANCEL = new String[][]{    // TransType id 转变为 Command id 的对应
			new String[]  { TRANS_ID_COUPON_MOBILE_CHECK+       "",	        "100004",	"手机承兑"},
			new string[]  { TRANS_ID_COUPON_CODE_CHECK+       "",		    "100005",	"券码承兑" },
			new string[]  { TRANS_ID_COUPON_BANK_CHECK+       "",		    "100007",	"银行卡承兑"},
			
			new string[]{ TRANS_ID_PAY_WEIXIN_BILL+"",	    "100008",	"微信_被扫支付"},
			new string[]{ TRANS_ID_PAY_WEIXIN_SCAN+"",	    "100012",	"微信_主扫支付"},
			
			new string[]{ TRANS_ID_PAY_BAIDU_BILL+"",		"100051",	"百度_被扫支付"},
			new string[]{ TRANS_ID_PAY_BAIDU_SCAN+"",		"100021",	"百度_主扫支付"},

			new string[]{ TRANS_ID_PAY_JINGDONG_BILL+"",	"100023",	"京东_被扫支付"},
			new string[]{ TRANS_ID_PAY_JINGDONG_SCAN+"",	"100033",	"京东_主扫支付"},
			
			new string[]{ TRANS_ID_PAY_ALI_SCAN+"",	        "100027",	"支付宝_主扫支付"},
			new string[]{ TRANS_ID_PAY_ALI_BILL+"",			"100052",	"支付宝_被扫支付"},
			
			new string[]{ TRANS_ID_COUPON_MEITUAN_CHECK+"",	        "100032",	"美团_券消费" },
			new string[]{ TRANS_ID_COUPON_DIANPING_CHECK+"",	    "100034",	"点评_普通验券" },
			new string[]{ TRANS_ID_COUPON_DIANPING_CHECK+"",		"100035",	"点评_极速验券" },
			new string[]{ TRANS_ID_PAY_DIANPING_BILL+"",	"100036",	"闪惠_被扫支付"},
			new string[]{ TRANS_ID_PAY_DIANPING_SCAN+"",	"100037",	"闪惠_主扫支付"},
			
			new string[]{ TRANS_ID_PAY_TELECOM_SCAN+"",	"100042",	"翼支付_主扫支付"},
			new string[]{ TRANS_ID_PAY_TELECOM_BILL+"",	"100053",	"翼支付_被扫支付"},
			
			
			new string[]{ TRANS_ID_PAY_QQ_BILL+"",		    "100056",	"QQ_被扫支付"},
			new string[]{ TRANS_ID_PAY_QQ_SCAN+"",		    "100057",	"QQ_主扫支付"},
			
			new string[]{ TRANS_ID_PAY_ALL_SCAN+"",		"100091",	"都能付_统一主扫支付"},
			new string[]{ TRANS_ID_PAY_ALL_BILL+"",		"100093",	"都能付_统一被扫支付"}
		};

        /// <summary>
        /// Scans the rows in order and returns column 0 of the first row whose column 1 equals old,
        /// using string value equality. For example, "100051" matches the BAIDU_BILL row and
        /// returns "100023", and "100034" and "100035" both return "100072".
        /// </summary>
        public static string getCancelTrans(string old)
        {
            for (int i = 0; i < TRANS_ARRAY_FOR_CANCEL.Length; i++)
            {
                if (TRANS_ARRAY_FOR_CANCEL[i][1] == old)
                    return TRANS_ARRAY_FOR_CANCEL[i][0];
            }
            // An empty string means no row matched, and null input gives the same result. Callers
            // must test for it before using the value as a transaction type.
            return "";
        }

        /// <summary>
        /// The id the pending reply must carry. It is per instance, unlike mIntCommandId. It is -1
        /// after responseToListener, so any late reply is ignored.
        /// </summary>
        private int mIntTransId = 0;                        // 当前交易ID。命令ID、交易ID、交易类型ID
        /// <summary>
        /// Holds whatever setTransType found; it is null when the id is not in mListTransType.
        /// </summary>
        public TransType mTransType = null;             // 交易类型
        /// <summary>
        /// Receives every result. initCall replaces it, and onSocketResponse accepts a reply only
        /// when the socket's listener is this same reference.
        /// </summary>
        public NorvoViaListener listener;                       // 对服务器的交互
        /// <summary>
        /// Must be populated before sign-in or any getTransTypeById call, because both iterate it
        /// without a null check.
        /// </summary>
        public static List<TransType> mListTransType;   //交易类型列表
        /// <summary>
        /// Looks the type up by its mIntId; an unknown id leaves mTransType null.
        /// </summary>
        public void setTransType(int type)
        {
            mTransType = getTransTypeById(type);
        }
        // 初始化支付
        // 获取交易ID，检查权限
        public bool initCall(NorvoViaListener listener, bool check, int right)
        {
            String response = "";
            bool ok = false;

            // This test runs first, so a null listener fails even when check is false.
            if (listener == null)
                response = "未指定回调对象！";
            else if (check)
            {
                // A right of 0 skips the permission test. reverseDeal and settle pass 0, so they
                // need only a login.
                if (mUser == null || mUser.getStatus() == User.STATUS_LOGOUT)
                    response = "请先登录！";
                else if(right >0&&!mUser.hasRight(right) )
                    response = "您没有对应操作权限！";
                else
                {
                    ok = true;
                    bWaiting = true;
                }
            }
            else
            {
                ok = true;
                bWaiting = true;
            }
            // On success the listener is replaced and bWaiting is set before the request is built.
            if (ok)
            {
                response = "";
                this.listener = listener;
                bWaiting = true;
            }
            else
            {
                // With a null argument the previous listener is kept. The "no callback" message
                // therefore goes to whoever was registered earlier, and nowhere if none was.
                this.listener = listener ?? this.listener;
                // Reports with the old mIntTransId. responseToListener then resets both ids to -1
                // and clears bWaiting.
                responseToListener(mIntTransId, 999, response);
            }
            return ok;
        }

        // 生成交易流水号
        // 生成交易流水号。每次最后两位加1
        public static String getTrace()
        {
            // HHmmss parses without its leading zero; for example, 09:30:15 gives 93015.
            int now = int.Parse(DateTime.Now.ToString(sdf));
            // Two calls in the same second, such as 93015 twice, give 93015 and then 93016. A
            // later second jumps the counter forward to the new time.
            if (now <= mIntTrace)
                mIntTrace++;
            else
                mIntTrace = now;
            // The D6 format pads back to six digits, so 93015 becomes "093015". Values of seven
            // digits or more are not cut.
            String s = String.Format("{0,6:D6}", mIntTrace);
            return s;
        }

        // 签到响应，设置用户和终端的密钥和信息
        public static int signInResponse(List<Tlv> tlvs)
        {
            // A user is created on first sign-in. Later sign-ins reuse the object and overwrite
            // its menu, status and shop name.
            if (mUser == null)
                mUser = new User();
            // Reads tags 80, 81, 92 and 93 from the reply. mStrKek must already be set by the key
            // download step for the two key derivations to use it.
            mMapChannel = TlvUtil.getTypeMap(TlvUtil.getTlv(tlvs, 80).getValue());
            mMapCouponType = TlvUtil.getTypeMap(TlvUtil.getTlv(tlvs, 81).getValue());
            mStrPinKey = MacUtil.calKeyByKek(mStrKek, TlvUtil.getTlv(tlvs, 92).getValueByte());
            mStrMacKey = MacUtil.calKeyByKek(mStrKek, TlvUtil.getTlv(tlvs, 93).getValueByte());
            {
                // Every permission is cleared first, so types absent from the new menu lose any
                // permission left from an earlier sign-in.
                for (int i = 0; i < mListTransType.Count; i++)
                {
                    mListTransType[i].mBoolPermitted = false;
                }

                // The tag 96 bytes are expanded to a binary string and stored on the user.
                // onSocketResponse later returns the same string as the userMenu value.
                Tlv menu = TlvUtil.getTlv(tlvs, 96);
                string menuValue = ByteUtil.getBinaryStringFromByteArr(menu.getValueByte());
                mUser.setMenu(menuValue);
                // Position i of the menu decides the type whose mIntId equals i. Positions without
                // a matching type are skipped, and types with ids beyond the menu length stay
                // unpermitted.
                byte[] bytes = ByteUtil.getBytes(menuValue.Length, menuValue);
                for (int i = 0; i < bytes.Length; i++)
                {
                    TransType transtype = getTransTypeById(i);
                    if (transtype != null)
                    {
                        // A byte equal to 49 permits the type. PAY_ALL_SEARCH is permitted
                        // whatever its menu byte holds.
                        if (bytes[i] == 49)
                        {
                            transtype.mBoolPermitted = true;
                        }
                        else if (transtype.mIntId == TransType.PAY_ALL_SEARCH)
                        {
                            transtype.mBoolPermitted = true;
                        }
                    }
                }
            }
            // The user is marked logged in before the result code is known. A 999 return still
            // leaves the status logged in.
            mUser.setStatus(User.STATUS_LOGINED);
            // The POS shop name is always updated. The plain shop name is set from the same tag
            // only when it is still empty, so a name set elsewhere is kept.
            mUser.setShopNamePos(TlvUtil.getTlv(tlvs, 94).getValue());
            if (StringUtil.empty(mUser.getShopName()))
                mUser.setShopName(TlvUtil.getTlv(tlvs, 94).getValue());
            // Returns SUCCESS when both derived keys are non-null and 999 otherwise.
            // onSocketResponse passes this value on as the result code.
            return mStrPinKey != null && mStrMacKey != null ? SUCCESS : 999;
        }

        // 按编号查找交易类型
        public static TransType getTransTypeById(int type)
        {
            // Linear search that returns the first type with that id, or null when none matches.
            for (int i = 0; i < mListTransType.Count; i++)
            {
                if (mListTransType[i].mIntId == type)
                    return mListTransType[i];
            }
            return null;
        }

        //调用端口部分
        #region 优惠券查找、确认组
        // 15.1.1 优惠券查找(代金券)
        public void couponCodeSearch(NorvoViaListener listener, string coupon, string amount)
        {
            // Needs the COUPON_CODE right. On rejection the listener has already received 999, so
            // the method only returns.
            if (!initCall(listener, true, TransType.COUPON_CODE)) return;
            // Starting a request overwrites mIntTransId, so a reply still due for an earlier
            // request fails the id test in onSocketResponse and is dropped.
            mIntCommandId = TRANS_ID_COUPON_CODE_SEARCH;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            // The coupon goes under tag 14 with length 50 and the amount under tag 29 with length
            // 12. Both strings are sent as given, with no formatting here.
            tlvs.Add(new Tlv(14, 50, coupon, null));
            tlvs.Add(new Tlv(29, 12, amount, null));
            // The MAC is computed over the elements already in the list, so it must be added last.
            // Any element added after it would not be covered.
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 15.1.2 优惠券查找(手机)
        public void couponMobileSearch(NorvoViaListener listener, string mobile, string amount)
        {
            // Same flow as the code search, but it needs the COUPON_MOBILE right and sends the
            // mobile number under tag 13 in place of a coupon.
            if (!initCall(listener, true, TransType.COUPON_MOBILE)) return;
            mIntCommandId = TRANS_ID_COUPON_MOBILE_SEARCH;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(13, 50, mobile, null));
            tlvs.Add(new Tlv(29, 12, amount, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 15.1.3 优惠券查找(银行卡)
        public void couponBankSearch(NorvoViaListener listener, string card, string amount)
        {
            // Needs the COUPON_BANK right and sends the card under tag 10 with length 50.
            if (!initCall(listener, true, TransType.COUPON_BANK)) return;
            mIntCommandId = TRANS_ID_COUPON_BANK_SEARCH;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(10, 50, card, null));
            tlvs.Add(new Tlv(29, 12, amount, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 15.2.1 优惠券查找确认(代金券)
        public void couponCodeCheck(NorvoViaListener listener, string coupon, string amount,
             bool check, string verify)
        {
            // The confirm step repeats the search fields. When check is true it also adds the
            // verify value under tag 16, encoded with mStrPinKey, which exists only after sign-in.
            if (!initCall(listener, true, TransType.COUPON_CODE)) return;
            mIntCommandId = TRANS_ID_COUPON_CODE_CHECK;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(14, 50, coupon, null));
            tlvs.Add(new Tlv(29, 12, amount, null));
            // With check false no tag 16 is sent, and verify is not used.
            if (check)
                tlvs.Add(new Tlv(16, 8, "", MacUtil.encodePassword(verify, mStrPinKey)));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 15.2.2 优惠券查找确认(手机)
        public void couponMobileCheck(NorvoViaListener listener, string mobile, string coupon, string amount,
             bool check, string verify)
        {
            // Sends the mobile under tag 13 as well as the coupon under tag 14. On success the
            // reply parse also returns tag 13.
            if (!initCall(listener, true, TransType.COUPON_MOBILE)) return;
            mIntCommandId = TRANS_ID_COUPON_MOBILE_CHECK;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(13, 50, mobile, null));
            tlvs.Add(new Tlv(14, 50, coupon, null));
            tlvs.Add(new Tlv(29, 12, amount, null));
            if (check)
                tlvs.Add(new Tlv(16, 8, "", MacUtil.encodePassword(verify, mStrPinKey)));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 15.2.3 优惠券查找确认(银行卡)
        public void couponBankCheck(NorvoViaListener listener, string card, string coupon, string amount,
             bool check, string verify)
        {
            // Sends the card under tag 10 and the coupon under tag 14. On success the reply parse
            // also returns tag 10.
            if (!initCall(listener, true, TransType.COUPON_BANK)) return;
            mIntCommandId = TRANS_ID_COUPON_BANK_CHECK;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(10, 50, card, null));
            tlvs.Add(new Tlv(14, 50, coupon, null));
            tlvs.Add(new Tlv(29, 12, amount, null));
            if (check)
                tlvs.Add(new Tlv(16, 8, "", MacUtil.encodePassword(verify, mStrPinKey)));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }
        #endregion

        // 16.1 撤销
        public void cancelDeal(NorvoViaListener listener,
                   string amount, string trace, string refer, string transType, string bill, string card, string coupon)
        {

            // Needs the PAY_ALL_CANCEL right. The reply parse returns the original trace,
            // reference and type tags along with the common ones.
            if (!initCall(listener, true, TransType.PAY_ALL_CANCEL)) return;
            mIntCommandId = TRANS_ID_CANCEL_DEAL;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            // The card and coupon are added only when non-empty. When sent, the card goes under
            // tag 13 with a fixed length of 13, and the coupon under tag 14 with length 50.
            if (!string.IsNullOrEmpty(card))
                tlvs.Add(new Tlv(13, 13, card, null));
            if (!string.IsNullOrEmpty(coupon))
                tlvs.Add(new Tlv(14, 50, coupon, null));
            // The trace, reference, transaction type and amount are always added. The transType
            // string can come from getCancelTrans, which maps a code to a transaction id.
            tlvs.Add(new Tlv(20, 6, trace, null));
            tlvs.Add(new Tlv(22, 12, refer, null));
            tlvs.Add(new Tlv(24, 6, transType, null));
            tlvs.Add(new Tlv(29, 12, amount, null));
            // The bill goes under tag 35 with its own length as the field length, and only when it
            // is non-empty.
            if (!string.IsNullOrEmpty(bill))
                tlvs.Add(new Tlv(35, bill.Length, bill, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 16.2 退货
        public void returnDeal(NorvoViaListener listener,
            string amount, string refer, string transDate)
        {

            // Needs the RETURN right. The original deal is identified by the reference under tag
            // 22 and the date under tag 23.
            if (!initCall(listener, true, TransType.RETURN)) return;
            mIntCommandId = TRANS_ID_RETURN_DEAL;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(22, 12, refer, null));
            tlvs.Add(new Tlv(23, 8, transDate, null));
            tlvs.Add(new Tlv(29, 12, amount, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 16.3 冲正
        public void reverseDeal(NorvoViaListener listener, string coupon,
            string amount, string trace, string transtype)
        {
            // Passes right 0, so only a listener and a login are required.
            if (!initCall(listener, true, 0)) return;
            mIntCommandId = TRANS_ID_REVERSE_DEAL;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            // The coupon is sent here with length 6 under tag 14, unlike the coupon methods, which
            // use 50.
            tlvs.Add(new Tlv(14, 6, coupon, null));
            tlvs.Add(new Tlv(20, 6, trace, null));
            tlvs.Add(new Tlv(24, 6, transtype, null));
            tlvs.Add(new Tlv(29, 12, amount, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }


        // 17.1 结算
        public void settle(NorvoViaListener listener)
        {
            // Settlement also uses right 0. The request carries only the base list and the MAC,
            // and the reply parse returns tag 34 with the common header tags.
            if (!initCall(listener, true, 0)) return;
            mIntCommandId = TRANS_ID_SETTLE;
            mIntTransId = mIntCommandId;
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 28.1.2 通用被扫支付
        public void payBill(NorvoViaListener listener, int trans, int transId, string amount)
        {
            // trans is the right that initCall checks, and transId is the protocol id sent. The
            // two are independent, so callers must pair them correctly.
            if (!initCall(listener, true, trans)) return;
            mIntCommandId = transId;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            // Only the amount is sent. The reply parse is the bill group in onSocketResponse,
            // provided transId is one of the ids listed there.
            tlvs.Add(new Tlv(29, 12, amount, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 28.2.1 通用被扫退款
        public void payReturn(NorvoViaListener listener, int trans, int transId,
           string bill, string amount)
        {
            // Same checks as payBill. bill must not be null, because its Length sets the tag 35
            // field length.
            if (!initCall(listener, true, trans)) return;
            mIntCommandId = transId;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(29, 12, amount, null));
            tlvs.Add(new Tlv(35, bill.Length, bill, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 28.3.1 通用查询
        public void paySearch(NorvoViaListener listener, int trans, int transId,
                         string bill, string amount)
        {
            // check is false, so neither login nor the trans right is tested. Only a non-null
            // listener is required, and trans has no effect.
            if (!initCall(listener, false, trans)) return;
            mIntCommandId = transId;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(29, 12, amount, null));
            // bill must not be null, because its Length sets the tag 35 field length.
            tlvs.Add(new Tlv(35, bill.Length, bill, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 28.4.1 通用主扫支付
        public void payScan(NorvoViaListener listener, int trans, int transId, string card, string amount)
        {
            // The scanned code goes under tag 36 with its own length, so card must not be null.
            if (!initCall(listener, true, trans)) return;
            mIntCommandId = transId;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(29, 12, amount, null));
            // Tag 36 is sent here, but the scan and return reply group in onSocketResponse returns
            // tags 35 and 38, not 36.
            tlvs.Add(new Tlv(36, card.Length, card, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 美团验券预处理
        public void couponMeituanSearch(NorvoViaListener listener, string coupon)
        {
            // Needs the COUPON_MEITUAN right. The coupon goes under tag 14 with length 12, and no
            // amount is sent.
            if (!initCall(listener, true, TransType.COUPON_MEITUAN)) return;
            mIntCommandId = TRANS_ID_COUPON_MEITUAN_SEARCH;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            // The reply's tag 32 is split by onSocketResponse into a name of 20 characters and a
            // value.
            tlvs.Add(new Tlv(14, 12, coupon, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 美团验券确认
        public void couponMeituanCheck(NorvoViaListener listener, string coupon)
        {
            // Same request body as the search. Only the transaction id differs, which selects the
            // confirm reply format.
            if (!initCall(listener, true, TransType.COUPON_MEITUAN)) return;
            mIntCommandId = TRANS_ID_COUPON_MEITUAN_CHECK;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(14, 12, coupon, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            // 解析成功
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }


        /// <summary>
        /// Single exit for all results, whether from local checks or from replies.
        /// </summary>
        public void responseToListener(int command, int success, String response)
        {
            // Clearing both ids to -1 makes any reply still in flight fail the id test in
            // onSocketResponse.
            bWaiting = false;
            mIntCommandId = -1;
            mIntTransId = -1;
            // With no listener the result is dropped silently, but the state is still reset.
            if (listener != null)
                listener.onNorvoViaResponse(command, success, response);
        }

        // 本机进行预处理。获取当前应用的可操作权限并显示
        // 预处理步骤：1、下载kek并获取3Min码；2、下载pinkey和mackey，取得菜单可使用功能码

        public void callDownLoadKek()
        {
            // Starts the setup chain. It uses the listener left by the last initCall, performs no
            // login check, and sets neither bWaiting nor mIntCommandId.
            mIntTransId = TRANS_ID_DOWNLOAD_KEK;
            // No tag 99 is added here, since the MAC key only exists after sign-in.
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 成功获取响应
        public void onSocketResponse(NorvoViaListener norvoViaListener, int transId, int success,
                   String response, List<Tlv> tlvs)
        {
            // bWaiting is cleared for every reply, even one dropped below as stale.
            bWaiting = false;
            // A reply is used only when it comes through the current listener reference and
            // carries the current mIntTransId. A reply to an earlier or replaced request falls
            // through to the early return.
            if (norvoViaListener == listener
                        && mIntTransId == transId)
            {
                // A code other than SUCCESS skips parsing. The socket's code and response text go
                // to the listener unchanged.
                switch (success)
                {
                    case SUCCESS:
                        // 解析数据
                        switch (transId)
                        {
                            case TRANS_ID_DOWNLOAD_KEK:
                                // The KEK is derived from tag 91 together with tag 8 plus a
                                // trailing "F" and tags 7 and 2 joined. For example, tag 7 "A" and
                                // tag 2 "B" give "AB".
                                String rand = TlvUtil.getTlv(tlvs, 8).getValue() + "F";
                                String minuser = TlvUtil.getTlv(tlvs, 7).getValue() + TlvUtil.getTlv(tlvs, 2).getValue();
                                mStrKek = MacUtil.getKekCrypted(TlvUtil.getTlv(tlvs, 91).getValueByte(), rand, minuser);
                                // A non-null KEK sends sign-in at once with mIntTransId switched
                                // to the sign-in id. Only the sign-in reply later reaches the
                                // listener.
                                if (mStrKek != null)
                                {
                                    //获取pinkey,mackey
                                    List<Tlv> requestTlvs = TlvUtil.createRequestBaseTlvList(TRANS_ID_SIGN_IN);
                                    mIntTransId = TRANS_ID_SIGN_IN;
                                    new PosPSocket(
                                        listener,
                                        this,
                                        mStrPosP,
                                        mIntPosPPort,
                                        mIntTransId,
                                        requestTlvs
                                    ).execute();
                                    // Returning here keeps the listener from receiving a result
                                    // for the key download step itself.
                                    return;
                                }
                                else
                                {
                                    // A null KEK ends the chain with 999 and this message, and no
                                    // sign-in is sent.
                                    response = "KEK下载错误，请重新签到！";
                                    success = 999;
                                }
                                break;
                            case TRANS_ID_SIGN_IN:
                                // The result code comes from signInResponse, so 999 is reported
                                // when key derivation yields null. The command reported is
                                // whatever mIntCommandId already holds, since the setup chain
                                // never sets it.
                                success = signInResponse(tlvs);
                                response = "{\"userMenu\":\"" + mUser.getMenu() + "\"}";
                                break;
                            case TRANS_ID_COUPON_CODE_SEARCH:
                            case TRANS_ID_COUPON_MOBILE_SEARCH:
                            case TRANS_ID_COUPON_BANK_SEARCH:
                                // All three coupon searches return the available coupons decoded
                                // from tag 32, not a tag list.
                                AvailableCoupons availableCoupons = new AvailableCoupons(TlvUtil.getTlv(tlvs, 32).getValueByte());
                                response = availableCoupons.toJsonString();
                                break;
                            case TRANS_ID_COUPON_CODE_CHECK:
                                // Each confirm returns the common header tags plus its own key
                                // tag. Code confirm adds nothing more, mobile confirm adds 13, and
                                // bank confirm adds 10.
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2,3,4,5,7,8,9, 14, 29, 33,37,95, 88,89 });
                                break;
                            case TRANS_ID_COUPON_MOBILE_CHECK:
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2,3,4,5,7,8,9, 13,14, 29, 33,37,95, 88,89 });
                                break;
                            case TRANS_ID_COUPON_BANK_CHECK:
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2,3,4,5,7,8,9, 10,14, 29, 33,37,95, 88,89 });
                                break;
                            case TRANS_ID_CANCEL_DEAL:
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2,3,4,5,7,8,9, 14, 20, 22, 24, 29,33, 95,88,89 });
                                break;
                            case TRANS_ID_RETURN_DEAL:
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2,3,4,5,7,8,9, 14, 22, 23, 29, 95, 88,89 });
                                break;
                            case TRANS_ID_REVERSE_DEAL:
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2,3,4,5,7,8, 20, 24, 95 });
                                break;
                            case TRANS_ID_SETTLE:
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2,3,4,5,7, 34});
                                break;
                            // Bill replies return tags 35, 36 and 38. Search replies below add 25
                            // and 39, and scan or return replies drop 36.
                            case TRANS_ID_PAY_WEIXIN_BILL:
                            case TRANS_ID_PAY_BAIDU_BILL:
                            case TRANS_ID_PAY_JINGDONG_BILL:
                            case TRANS_ID_PAY_ALI_BILL:
                            case TRANS_ID_PAY_DIANPING_BILL:
                            case TRANS_ID_PAY_TELECOM_BILL:
                            case TRANS_ID_PAY_ALL_BILL:
                            case TRANS_ID_PAY_QQ_BILL:
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2, 3, 4, 5, 7, 8, 9, 29, 35, 36, 38, 88, 89 });
                                break;
                            case TRANS_ID_PAY_WEIXIN_SEARCH:
                            case TRANS_ID_PAY_JINGDONG_SEARCH:
                            case TRANS_ID_PAY_DIANPING_SEARCH:
                            case TRANS_ID_PAY_TELECOM_SEARCH:
                            case TRANS_ID_PAY_ALL_SEARCH:
                            case TRANS_ID_PAY_ALI_SEARCH:
                            case TRANS_ID_PAY_BAIDU_SEARCH:
                            case TRANS_ID_PAY_QQ_SEARCH:
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2, 3, 4, 5, 7, 8, 9, 25, 29, 35, 38, 39, 88, 89 });
                                break;
                            case TRANS_ID_PAY_WEIXIN_SCAN:
                            case TRANS_ID_PAY_WEIXIN_RETURN:
                            case TRANS_ID_PAY_BAIDU_SCAN:
                            case TRANS_ID_PAY_BAIDU_RETURN:
                            case TRANS_ID_PAY_JINGDONG_SCAN:
                            case TRANS_ID_PAY_JINGDONG_RETURN:
                            case TRANS_ID_PAY_ALI_SCAN:
                            case TRANS_ID_PAY_ALI_RETURN:
                            case TRANS_ID_PAY_DIANPING_SCAN:
                            case TRANS_ID_PAY_DIANPING_RETURN:
                            case TRANS_ID_PAY_DIANPING_CONFIRM:
                            case TRANS_ID_PAY_TELECOM_SCAN:
                            case TRANS_ID_PAY_TELECOM_RETURN:
                            case TRANS_ID_PAY_ALL_SCAN:
                            case TRANS_ID_PAY_ALL_RETURN:
                            case TRANS_ID_PAY_QQ_SCAN:
                            case TRANS_ID_PAY_QQ_RETURN:
                                response = TlvUtil.getJsonString(tlvs, new int[] {1, 2, 3, 4, 5, 7, 8, 9, 29, 35, 38,88, 89});
                                break;
                            case TRANS_ID_COUPON_MEITUAN_SEARCH:
                                // The tag 32 value must be at least 20 characters, or Substring
                                // throws. For a 26-character value, couponName gets characters 0
                                // to 19 and value gets 20 to 25. Neither part is escaped for JSON.
                                String value = TlvUtil.getTlv(tlvs, 32).getValue();
                                response = "{\"couponName\":\""
                                    + value.Substring(0, 20) + "\",\"value\":\"" + value.Substring(20) + "\"}";
                                break;
                            case TRANS_ID_COUPON_MEITUAN_CHECK:
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2, 3, 4, 5, 7, 8, 9,14,95, 88,89 });
                                break;
                            case TRANS_ID_COUPON_DIANPING_SEARCH:
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2, 3, 4, 5, 7, 8, 9,14, 29, 95, 88, 89 });
                                break;
                            case TRANS_ID_COUPON_DIANPING_CHECK:
                                response = TlvUtil.getJsonString(tlvs, new int[] { 1, 2,3,4,5,7,8,9, 14,29, 95,88,89 });
                                break;
                            // Ids with no case keep the response text that came from the socket.
                            default:
                                break;
                        }
                        break;
                }
            }
            else return;    // 早先请求的迟到响应
            // mIntCommandId is reported here, not transId. Both are the same for requests started
            // by the public methods.
            responseToListener(mIntCommandId, success, response);
        }

        // 闪惠结算确认
        public void payDianpingConfirm(NorvoViaListener listener, string bill)
        {
            // Needs the PAY_DIANPING_CONFIRM right. Only the bill goes under tag 35, with its own
            // length, so bill must not be null.
            if (!initCall(listener, true, TransType.PAY_DIANPING_CONFIRM)) return;
            mIntCommandId = TRANS_ID_PAY_DIANPING_CONFIRM;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(35, bill.Length, bill, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 点评验券查询
        public void couponDianpingSearch(NorvoViaListener listener, string coupon)
        {
            // Needs the COUPON_DIANPING right and sends the coupon under tag 14 with length 12.
            // The reply parse returns tags 14 and 29 with the common ones.
            if (!initCall(listener, true, TransType.COUPON_DIANPING)) return;
            mIntCommandId = TRANS_ID_COUPON_DIANPING_SEARCH;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(14, 12, coupon, null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }

        // 点评验券确认
        public void couponDianpingCheck(NorvoViaListener listener, string coupon, int count)
        {
            // Uses the same right as the search. The confirm id selects the confirm reply format.
            if (!initCall(listener, true, TransType.COUPON_DIANPING)) return;
            mIntCommandId = TRANS_ID_COUPON_DIANPING_CHECK;
            mIntTransId = mIntCommandId;
            // 解析数据
            List<Tlv> tlvs = TlvUtil.createRequestBaseTlvList(mIntTransId);
            tlvs.Add(new Tlv(14, 12, coupon, null));
            // The count goes under tag 29, which other requests use for the amount, as its decimal
            // string with field length 8. For example, 3 is sent as "3".
            tlvs.Add(new Tlv(29, 8, count.ToString(), null));
            tlvs.Add(new Tlv(99, 8, "", TlvUtil.getMac(tlvs, mStrMacKey)));
            new PosPSocket(
                listener,
                this,
                mStrPosP,
                mIntPosPPort,
                mIntTransId,
                tlvs
            ).execute();
        }
    }
}
