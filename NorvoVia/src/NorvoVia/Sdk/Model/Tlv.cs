/*
 * Represents one tag-length-value field and renders it as a hex message segment. The constructor
 * encodes a string value as GBK and truncates it to the given length, keeping value, valueByte and
 * byteLength consistent. toHexString then writes a fixed header of tag and length, followed by the
 * value bytes. TAG_ARRAY lists known tags with a name and a length each, and tlv_tag names a few
 * of them.
 */
using System;
using System.Text;
using NorvoVia.Sdk.Util;

namespace NorvoVia.Sdk.Model
{
    public partial class Tlv
    {
        /// <summary>
        /// Each row holds, as strings, a tag number, a one-letter code A or B, a field name, a
        /// length and a label. The constructor does not consult this table; callers pass the tag
        /// and length themselves.
        /// </summary>
        public static string[][] TAG_ARRAY = {
            new String[] { "1", "B", "transType", "6", "交易类型" },
            new String[] { "2", "A", "transDate", "8", "交易日期" },
            new String[] { "3", "A", "transTime", "6", "交易时间" },
            new String[] { "4", "A", "traceNumber", "6", "流水号" },
            new String[] { "5", "A", "batchNumber", "6", "批次号" },
            new String[] { "6", "A", "ticketNumber", "6", "票据号" },
            new String[] { "7", "A", "terminalNumber", "8", "终端号" },
            new String[] { "8", "A", "shopNumber", "15", "商户号" },
            new String[] { "9", "A", "referNumber", "12", "参考号" },
            new String[] { "10", "A", "cardNumber", "19", "卡号" },
            new String[] { "11", "A", "cardTwo", "37", "二磁道" },
            new String[] { "12", "A", "cardThree", "104", "三磁道" },
            new String[] { "13", "A", "mobileNumber", "11", "手机号" },
            new String[] { "14", "A", "couponNumber", "50", "券编号" },
            new String[] { "15", "A", "inputType", "3", "服务点输入方式" },
            new String[] { "16", "B", "cardPin", "8", "PIN" },
            new String[] { "17", "A", "smsVerify", "20", "短信验证码" },
            new String[] { "18", "B", "cardIC55", "255", "IC55" },
            new String[] { "19", "B", "cardIC56", "255", "IC56" },
            new String[] { "20", "A", "oldTraceNumber", "6", "原交易流水号" },
            new String[] { "21", "A", "oldBatchNumber", "6", "原交易批次号" },
            new String[] { "22", "A", "oldReferNumber", "12", "原交易系统参考号" },
            new String[] { "23", "A", "oldTransDate", "8", "原交易日期" },
            new String[] { "24", "A", "oldTransType", "6", "原交易类型" },
            new String[] { "25", "A", "resultCode", "2", "响应码" },
            new String[] { "26", "A", "resultDesc", "100", "响应信息" },
            new String[] { "28", "A", "keyTag28", "255", "TAG28" },
            new String[] { "29", "A", "transAmount", "12", "交易金额" },
            new String[] { "30", "A", "thirdAccountList", "255", "第三方账户列表" },
            new String[] { "31", "A", "thirdAccount", "50", "第三方账户" },
            new String[] { "32", "A", "couponList", "255", "卡券列表" },
            new String[] { "33", "A", "discountAmount", "12", "抵用金额" },
            new String[] { "34", "A", "settleData", "31", "结算信息" },
            new String[] { "35", "A", "shopBillNumber", "50", "商户订单号" },
            new String[] { "36", "A", "qrData", "200", "二维码信息" },
            new String[] { "37", "A", "finalAmount", "12", "应付金额" },
            new String[] { "38", "A", "transReal", "12", "交易渠道" },
            new String[] { "39", "A", "realAmount", "12", "实付金额" },
            new String[] { "80", "A", "couponDealerList", "255", "发券方标识列表" },
            new String[] { "81", "A", "couponTypeList", "255", "券类型标识列表" },
            new String[] { "88", "A", "adInfo", "255", "广告信息" },
            new String[] { "89", "A", "adQrCode", "255", "广告二维码" },
            new String[] { "90", "A", "paramVersion", "20", "参数版本号" },
            new String[] { "91", "B", "kek", "20", "主密钥" },
            new String[] { "92", "A", "pinKey", "40", "PIN KEY" },
            new String[] { "93", "A", "macKey", "40", "MAC KEY" },
            new String[] { "94", "B", "shopName", "40", "商户名称" },
            new String[] { "95", "B", "remark", "255", "备注信息" },
            new String[] { "96", "B", "menuSwitch", "40", "交易开关控制" },
            new String[] { "97", "B", "terminalData", "255", "终端信息" },
            new String[] { "99", "B", "macData", "8", "MAC" },
            new String[] { "999", "A", "end", "16", "END" }
        };
        // 客户端按名称读取的tag
        public enum tlv_tag
        {
            /// <summary>
            /// These values match the tag numbers of resultCode, shopBillNumber and realAmount in
            /// TAG_ARRAY.
            /// </summary>
            TLV_TAG_RESULT_CODE = 25,
            TLV_TAG_TRANSID = 35,
            TLV_TAG_AMT = 39
        }

        private int tag;
        private String value;
        /// <summary>
        /// Byte count that toHexString writes into the header. The constructor may lower it below
        /// the length passed in.
        /// </summary>
        private int byteLength { get; set; }
        private byte[] valueByte;
        /**
        * 构造方法
        * 
        * @param tag
        *            要组装的tag
        * @param length
        *            tag对应的长度
        * @param value
        *            tag对应的值
        */
        public Tlv(int tag, int length, String value, byte[] valueByte = null)
        {
            // When valueByte is supplied, length is stored as given and is not checked against the
            // array.
            this.byteLength = length;
            this.tag = tag;
            this.value = value;
            this.valueByte = valueByte;
            // Encoding happens only when no bytes are passed and value is not null. If both are
            // null, valueByte stays null.
            if (valueByte == null && value != null)
            {
                valueByte = Encoding.GetEncoding("GBK").GetBytes(value);
                int srcLength = valueByte.Length;
                if (length >= srcLength)
                {
                    // A shorter value shrinks the length to the encoded size, so length 8 with
                    // "12345" gives byteLength 5.
                    this.byteLength = srcLength;
                    this.valueByte = valueByte;
                }
                else
                {
                    // A longer value is cut to length bytes and value is re-decoded from them, so
                    // length 4 with "ABCDEF" leaves "ABCD". A cut through a two-byte GBK character
                    // changes the last decoded character.
                    this.valueByte = new byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        this.valueByte[i] = valueByte[i];
                    }
                    this.value = Encoding.GetEncoding("GBK").GetString(this.valueByte, 0, length);
                }
            }
        }
        public int getTag()
        {
            return tag;
        }

        public void setTag(int tag)
        {
            this.tag = tag;
        }

        public String getValue()
        {
            return value;
        }

        /// <summary>
        /// Only the string changes; valueByte and byteLength keep the old content, so toHexString
        /// still emits the previous bytes.
        /// </summary>
        public void setValue(String value)
        {
            this.value = value;
        }

        public override String ToString()
        {
            return "tag=[" + tag + "],length=[" + byteLength + "],value=[" + value + "]";
        }

        /**
        * 转化成十六进制报文形式
        * 
        * @return 十六进制报文形式
        */
        public String toHexString()
        {
            String stringTlv = null;
            // The header is the tag as three zero-padded digits, then a NUL character, then the
            // length as four digits. For example, tag 29 with length 12 gives "029", NUL, "0012",
            // eight characters in all. A tag above 999 or a length above 9999 widens the header,
            // because the padding never truncates.
            stringTlv = String.Format("{0,3:D3}\0{1,4:D4}", tag, byteLength);
            // The header goes through ByteUtil.getBytes with size 8, and its hex is followed by
            // the hex of valueByte.
            stringTlv = ByteUtil.getHexStr(ByteUtil.getBytes(8, stringTlv)) + ByteUtil.getHexStr(valueByte);
            return stringTlv;
        }
    
        /** 获取字节数组 */
        public byte[] getValueByte()
        {
            return valueByte;
        }
        /// <summary>
        /// byteLength and value are not updated, so the header length and ToString may no longer
        /// match these bytes.
        /// </summary>
        public void setValueByte(byte[] valueByte)
        {
            this.valueByte = valueByte;
        }
    }
}
