/*
 * Holds one POS transaction record: identifiers, card and coupon data, cent amounts, dates and
 * display text. Most of it is exposed both as public fields and as matching get/set pairs.
 * getBaseTransaction fills a record from a TLV list, reading fixed tags for date, time, trace,
 * batch and reference number, and optional tags for amounts and remarks. Some setters derive
 * rather than store: setChannelName and setTransName strip sub-channel names, setTransReal wraps
 * its text, and resetRealAmount computes the discount from transAmount. For that reason
 * transAmount has to be set before resetRealAmount.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NorvoVia.Sdk.Model
{
    public  class Transaction
    {
        /// <summary>
        /// Card type codes used by cardType, matching the numbering in that field's comment.
        /// </summary>
        public const int CARD_TYPE_BANK_DEBIT = 0;
        public const int CARD_TYPE_BANK_CREDIT = 1;
        public const int CARD_TYPE_BUS = 2;
        public const int CARD_TYPE_TIETIE = 3;
        public const int CARD_TYPE_MOBILE = 4;
        public const int CARD_TYPE_CODE = 5;
        public  const int TRANS_STATUS_NORMAL = 0;
        public const int TRANS_STATUS_CANCEL = 1;
        public const int TRANS_STATUS_REVERSAL = 2;
        public const int TRANS_STATUS_RETURN = 3;
        public const int TRANS_STATUS_PRESET = 4;
        /// <summary>
        /// sdf is the long display layout, and sdfShort drops the year and seconds. sdfOld lists
        /// the two accepted layouts for a combined date+time input string.
        /// </summary>
        private String sdf = "yyyy/MM/dd HH:mm:ss";
        private String sdfShort = "MM/dd HH:mm";
        /// <summary>
        /// Parsing culture for ParseExact; the true argument lets the user's overrides of zh-CN
        /// apply.
        /// </summary>
        private IFormatProvider culture = new CultureInfo("zh-CN", true);
        private String[] sdfOld = { "yyyy-MM-ddHH:mm:ss", "yyyyMMddHHmmss" };
        public String rowId;// 数据库表主键
        public String terminalId;// 终端号
        public String traceNo;// 凭证号
        public String batchNo;// 批次号
        public String transCode;// 交易码
        public TransType transType;// 交易类型
        public int transFlag; // 0未签退批结 */
        public String adInfo;//广告文字
        public String adQrCode;//广告二维码
        public int settlementStatus; // 0未结算 1已结算 2已冲正
        public int cardType;// 0银行卡储蓄卡 1银行卡信用卡 2公交卡 3贴贴卡 4手机 5环扫
        public int cardFlag;// 0静态 1动态 2混合
        public String referNo;// 参考号（查询号）
        public String cardNo;// 磁卡号
        public String couponNo;// 券码
        public String couponName;// 券名称
        public String payBill { get; set; }// 支付账单
        public String payBillUrl { get; set; }// 支付账单
        /// <summary>
        /// Cent amount that resetRealAmount subtracts from when deriving discountAmount.
        /// </summary>
        public long transAmount { get; set; } //原始金额 单位分
        public long couponAmount;// 核销金额
        public long sealedAmount;	//封包总金额
        public long refundAmount;// 退货金额
        /// <summary>
        /// Private, so it is reachable only through getFinalAmount and setFinalAmount.
        /// </summary>
        private long finalAmount;// 承兑金额
        public String transDate { get; set; }// 终端交易日期 原数据 MMdd
        public String transTime;// 终端交易时间 原数据 HHmmss
        public String transRemark;// 备注
        public String transStateDesc { get; set; }// 备注2
        public String signatureBmp;
        public String reversalDate;// 冲正日期 MMdd
        public String origTransType;// 银联返回的撤销原交易的交易指令
        public String origTraceNumber;// 银联返回的撤销原交易的凭证号(银行卡支付撤销)
        public String origDate;// 银联返回的撤销原交易的交易日期(格式MMdd)(银行卡支付撤销)
        public String origRefNo;// 银联返回的撤销原交易的参考号
        public String transName { get; set; }
        public String channelName { get; set; }
        public String merchName;
        public String shopName;
        public String outRefundNo; // 商户单号
        public String cashbackTime; // 定时归还时间
        public String actName;//活动名称
        public String actType;//活动种类
        public String origTermCode;//原交易终端号
        public String origBatchNo;//订单批次号
        private String channelRemark;
        /// <summary>
        /// Holds the value already wrapped by setTransReal, or an empty string if that setter was
        /// never called.
        /// </summary>
        public String transReal = "";
        public String transFlagName = "";
        /// <summary>
        /// Both stay -1 until assigned, for example when tag 39 is absent in getBaseTransaction, so
        /// -1 and 0 remain distinct.
        /// </summary>
        public long realAmount = -1;// 核销实退金额
        public long discountAmount = -1;

        /// <summary>
        /// Leaves terminalId and transType null.
        /// </summary>
        public Transaction()
    {
    }

        /// <summary>
        /// Sets realAmount and derives discountAmount as transAmount minus amount. Example:
        /// transAmount 1000 and amount 850 give realAmount 850 and discountAmount 150. If
        /// transAmount were still 0, discountAmount would become -850.
        /// </summary>
        public void resetRealAmount(long amount)
        {
            setRealAmount(amount);
            setDiscountAmount(transAmount - amount);
        }
        
        public String getChannelRemark()
        {
            return channelRemark;
        }

        public void setChannelRemark(String remark)
        {
            channelRemark = remark;
        }

        /// <summary>
        /// Reads the terminal id from PosPCaller.mUser once, at construction. Because the string
        /// reference is stored, later changes there do not reach this record.
        /// </summary>
        public Transaction(TransType trans)
        {
            terminalId = PosPCaller.mUser.getPosId();
            this.transType = trans;
        }

        public String getRowId()
        {
            return rowId;
        }

        public void setTransFlagName(String transFlagName)
        {
            this.transFlagName = transFlagName;
        }

        public String getTransFlagName()
        {
            return transFlagName;
        }

        public void setRowId(String id)
        {
            rowId = id;
        }

        public String getTerminalId()
        {
            return terminalId;
        }

        public void setTerminalId(String terminalId)
        {
            this.terminalId = terminalId;
        }

        public String getTraceNo()
        {
            return traceNo;
        }

        public void setTraceNo(String traceNo)
        {
            this.traceNo = traceNo;
        }

        public String getBatchNo()
        {
            return batchNo;
        }

        public void setBatchNo(String batchNo)
        {
            this.batchNo = batchNo;
        }

        public TransType getTransType()
        {
            return transType;
        }

        public void setTransType(TransType transType)
        {
            this.transType = transType;
        }

        public int getTransFlag()
        {
            return transFlag;
        }

        public void setTransFlag(int transFlag)
        {
            this.transFlag = transFlag;
        }

        public int getSettlementStatus()
        {
            return settlementStatus;
        }

        public void setSettlementStatus(int settlementStatus)
        {
            this.settlementStatus = settlementStatus;
        }

        public int getCardType()
        {
            return cardType;
        }

        public void setCardType(int cardType)
    {
            this.cardType = cardType;
        }

        public int getCardFlag()
    {
            return cardFlag;
        }

        public void setCardFlag(int cardFlag)
    {
            this.cardFlag = cardFlag;
        }

        public String getReferNo()
        {
            return referNo;
        }

        public void setReferNo(String referNo)
    {
            this.referNo = referNo;
        }

        public String getCardNo()
        {
            return cardNo;
        }

        public void setCardNo(String cardNo)
    {
            this.cardNo = cardNo;
        }

        public String getCouponNo()
        {
            return couponNo;
        }

        public void setCouponNo(String couponNo)
        {
            this.couponNo = couponNo;
        }

        public String getCouponName()
        {
            return couponName;
        }

        public void setCouponName(String couponName)
        {
            this.couponName = couponName;
        }

        public long getTransAmount()
        {
            return transAmount;
        }

        /// <summary>
        /// Converts a decimal amount text into cents. Double.Parse follows the current culture's
        /// decimal separator, throws FormatException on bad text and throws ArgumentNullException
        /// on null. Rounding instead of truncating matters: 0.29 * 100 is 28.999999999999996 as a
        /// double, which rounds to 29 but would cast to 28. Math.Round with no mode rounds exact
        /// midpoints to even.
        /// </summary>
        public long getAmountFromCurrency(String a)
        {
            double d = Double.Parse(a);
            long r = (long)Math.Round(d * 100);
            return r;
        }

        public void setTransAmount(long transAmount)
    {
            this.transAmount = transAmount;
        }

        public long getRefundAmount()
        {
            return refundAmount;
        }

        public void setRefundAmount(long refundAmount)
    {
            this.refundAmount = refundAmount;
        }

        public long getCouponAmount()
        {
            return couponAmount;
        }

        public void setCouponAmount(long couponAmount)
        {
            this.couponAmount = couponAmount;
        }

        public String getTransTime()
        {
            return transTime;
        }

        public void setTransTime(String transTime)
        {
            this.transTime = transTime;
        }

        public String getTransDate()
        {
            return transDate;
        }

        public void setTransDate(String transDate)
        {
            this.transDate = transDate;
        }

        public String getSignatureBmp()
    {
            return signatureBmp;
        }

        public void setSignatureBmp(String signatureBmp)
    {
            this.signatureBmp = signatureBmp;
        }

        public String getReversalDate()
    {
            return reversalDate;
        }

        public void setReversalDate(String reversalDate)
        {
            this.reversalDate = reversalDate;
        }

        public String getOrigTransType()
    {
            return origTransType;
        }

        public void setOrigTransType(String origTransType)
    {
            this.origTransType = origTransType;
        }

        public String getOrigTraceNumber()
    {
            return origTraceNumber;
        }

        public void setOrigTraceNumber(String origTraceNumber)
    {
            this.origTraceNumber = origTraceNumber;
        }

        public String getOrigDate()
        {
            return origDate;
        }

        public void setOrigDate(String origDate)
        {
            this.origDate = origDate;
        }


        public String getOrigRefNo()
    {
            return origRefNo;
        }

        public void setOrigRefNo(String origRefNo)
        {
            this.origRefNo = origRefNo;
        }

        public String getTransRemark()
        {
            return transRemark;
        }

        public void setTransRemark(String transRemark)
    {
            this.transRemark = transRemark;
        }

        public String getPayBill()
        {
            return payBill;
        }

        public void setPayBill(String payBill)
        {
            this.payBill = payBill;
        }

        public String getPayBillUrl()
        {
            return payBillUrl;
        }

        public void setPayBillUrl(String payBillUrl)
        {
            this.payBillUrl = payBillUrl;
        }
        /// <summary>
        /// Joins date and time and parses the result against either sdfOld layout, then prints it
        /// as MM/dd HH:mm. The joined string needs a four-digit year. A yyyyMMdd date plus an
        /// HHmmss time matches the second layout, but an MMdd date plus HHmmss gives ten digits and
        /// throws FormatException. AllowInnerWhite lets extra spaces inside the string pass.
        /// </summary>
        public String getDateTimeShort(String date, String time)
        {
            String t = date + time;
            return DateTime.ParseExact(t, sdfOld,culture, DateTimeStyles.AllowInnerWhite).ToString(sdfShort);
        }

        /// <summary>
        /// Parses like getDateTimeShort and prints yyyy/MM/dd HH:mm:ss. ToString uses the current
        /// culture rather than culture, so the '/' becomes that culture's date separator.
        /// </summary>
        public String getDateTimeLong(String date,String time){
            String t = date + time;
            return DateTime.ParseExact(t, sdfOld, culture, DateTimeStyles.AllowInnerWhite).ToString(sdf);
        }

        /// <summary>
        /// Splits cents into whole units and a remainder, and D2 pads the remainder to two digits.
        /// For non-negative amounts, 12345 gives "123.45" and 5 gives "0.05".
        /// </summary>
        public String getTransAmountString(long amount)
        {
            long yuan = amount / 100;
            long cent = amount - yuan * 100;
            return String.Format("{0}.{1,2:D2}", yuan, cent);
        }

        public long getsealedAmount()
        {
            return sealedAmount;
        }

        public void setsealedAmount(long sealedAmount)
    {
            this.sealedAmount = sealedAmount;
        }

        public long getRealAmount()
        {
            return realAmount;
        }

        public void setRealAmount(long realAmount)
    {
            this.realAmount = realAmount;
        }

        public long getDiscountAmount()
        {
            return discountAmount;
        }

        public void setDiscountAmount(long amount)
        {
            discountAmount = amount;
        }


        public String getOutRefundNo()
        {
            return outRefundNo;
        }

        public void setOutRefundNo(String outRefundNo)
    {
            this.outRefundNo = outRefundNo;
        }

        public String getShopName()
        {
            return shopName;
        }

        public void setShopName(String shopName)
    {
            this.shopName = shopName;
        }

        public String getMerchName()
        {
            return merchName;
        }

        public void setMerchName(String merchName)
        {
            this.merchName = merchName;
        }

        public String getAdInfo()
        {
            return adInfo;
        }

        public void setAdInfo(String adInfo)
        {
            this.adInfo = adInfo;
        }

        public String getAdQrCode()
        {
            return adQrCode;
        }

        public void setAdQrCode(String adQrCode)
        {
            this.adQrCode = adQrCode;
        }

        public String getTransStateDesc()
        {
            return transStateDesc;
        }

        public void setTransStateDesc(String transStateDesc)
        {
            this.transStateDesc = transStateDesc;
        }
        public String getTransName()
        {
            return transName;
        }

        public void setTransName(String transName)
        {
            this.transName = transName;
        }

        public String getChannelName()
        {
            return channelName;
        }

        /// <summary>
        /// Stores the name with the sub-channel names removed; a null argument throws
        /// NullReferenceException inside replaceSubChannel.
        /// </summary>
        public void setChannelName(String channelName)
        {
            this.channelName = replaceSubChannel(channelName);
        }
   
        public String getCashbackTime()
        {
            return cashbackTime;
        }

        public void setCashbackTime(String cashbackTime)
        {
            this.cashbackTime = cashbackTime;
        }

        public String getActName()
        {
            return actName;
        }

        public void setActName(String actName)
        {
            this.actName = actName;
        }

        public String getActType()
        {
            return actType;
        }

        public void setActType(String actType)
        {
            this.actType = actType;
        }

        public String getOrigTermCode()
        {
            return origTermCode;
        }

        public void setOrigTermCode(String origTermCode)
        {
            this.origTermCode = origTermCode;
        }
        public String getOrigBatchNo()
        {
            return origBatchNo;
        }

        public void setOrigBatchNo(String origBatchNo)
        {
            this.origBatchNo = origBatchNo;
        }

        public String getTransCode()
        {
            return transCode;
        }

        public void setTransCode(String transCode)
        {
            this.transCode = transCode;
        }

        public String getTransReal()
        {
            return transReal;
        }

        /// <summary>
        /// Stores the text inside full-width parentheses, so X becomes （X）. A null argument gives
        /// （） because string concatenation treats null as empty.
        /// </summary>
        public void setTransReal(String transReal)
        {
            this.transReal = "（" + transReal + "）";
        }

        public long getFinalAmount()
        {
            return finalAmount;
        }

        public void setFinalAmount(long finalAmount)
        {
            this.finalAmount = finalAmount;
        }

        /// <summary>
        /// Formats cents as zh-CN currency, so 12345 gives ¥123.45, whereas getTransAmountString
        /// adds no symbol. Dividing by 100D keeps the fraction instead of truncating.
        /// </summary>
        public String getTransMoneyString(long amount)
        {
            return (amount / 100D).ToString("C",CultureInfo.GetCultureInfo("zh-CN"));
        }

        /// <summary>
        /// Removes four fixed names wherever they occur. Order matters: the second name begins with
        /// the third, so removing the longer one first leaves no tail behind. A null channel throws
        /// NullReferenceException.
        /// </summary>
        public  String replaceSubChannel(String channel)
        {
            return channel.Replace("联鑫付","").Replace("众联享付","").Replace("众联","").Replace("威富通","");
        }

        /// <summary>
        /// Prefixes transName with the stripped channel and a hyphen, so a channel "X" gives "X-"
        /// plus the name. If stripping leaves an empty string, for example a channel made only of
        /// removed names, transName is stored alone.
        /// </summary>
        public void setTransName(String channel,String transName)
        {
            String subChannel = replaceSubChannel(channel);
            if (String.IsNullOrEmpty(subChannel))
            {
                this.transName = transName;
            }
            else
            {
                this.transName = subChannel + "-" + transName;
            }
        }

        /// <summary>
        /// Maps TLV tags to fields: 2 date, 3 time, 4 trace, 5 batch, 9 reference. These five have
        /// their value read with no null check, unlike tags 29, 38, 39 and 95. Each of those
        /// optional tags is looked up twice, once for the check and once for the value.
        /// </summary>
        public static Transaction getBaseTransaction(TransType transType,List<Tlv> tlvs)
    {
            Transaction transaction = new Transaction(transType);
            transaction.setTransDate(TlvUtil.getTlv(tlvs, 2).getValue());
            transaction.setTransTime(TlvUtil.getTlv(tlvs, 3).getValue());
            transaction.setTraceNo(TlvUtil.getTlv(tlvs, 4).getValue());
            transaction.setBatchNo(TlvUtil.getTlv(tlvs, 5).getValue());
            transaction.setReferNo(TlvUtil.getTlv(tlvs, 9).getValue());
            // Tag 29 must be read before tag 39, because resetRealAmount subtracts from
            // transAmount. Convert.ToInt64 throws FormatException on non-numeric text.
            if (TlvUtil.getTlv(tlvs, 29) != null)
                transaction.setTransAmount(Convert.ToInt64(TlvUtil.getTlv(tlvs, 29).getValue()));
            if (TlvUtil.getTlv(tlvs, 38) != null)
                transaction.setTransReal(TlvUtil.getTlv(tlvs, 38).getValue());
            // When tag 39 is absent, realAmount and discountAmount keep their -1 defaults.
            if (TlvUtil.getTlv(tlvs, 39) != null)
                transaction.resetRealAmount(Convert.ToInt64(TlvUtil.getTlv(tlvs, 39).getValue()));
            if (TlvUtil.getTlv(tlvs, 95) != null)
                transaction.setTransRemark(TlvUtil.getTlv(tlvs, 95).getValue());
            return transaction;
        }
        
    }
}
