using System.Text;

using NorvoVia.Sdk.Util;
using Newtonsoft.Json.Linq;

namespace NorvoVia.Sdk.Model
{
    public class Tlv
    {

        public Tlv(int tag, int length, string strValue, byte[] bytes)
        {
            mIntTag = tag;
            mIntLength = length;
            mStrValue = strValue;
            mBytesValue = bytes;
        }

        public static string[][] TAG_ARRAY = new string[][]{
            new string[]{"1", "处理码", "processCode"},
            new string[]{"2", "交易日期", "transDate"},
            new string[]{"3", "交易时间", "transTime"},
            new string[]{"4", "流水号", "transNo"},
            new string[]{"5", "批次号", "batchNo"},
            new string[]{"6", "卡号", "cardNo"},
            new string[]{"7", "终端号", "terminalNum"},
            new string[]{"8", "门店编码", "shopNumber"},
            new string[]{"9", "交易金额", "transAmt"},
            new string[]{"10", "外部流水号", "srcReserved"},
            new string[]{"11", "原流水号", "usedPosTransNo"},
            new string[]{"12", "原批次号", "usedPosBatchNo"},
            new string[]{"13", "PIN", "encryptionCode"        },
            new string[]{"14", "交易介质标识", "device"},
            new string[]{"15", "用户手机号", "userMobileNum"},
            new string[]{"16", "微信授权码", "wxCode"},
            new string[]{"17", "商品描述", "body"},
            new string[]{"18", "终端交易单号", "outFlow"},
            new string[]{"19", "支付渠道标识", "paymentCode"},//扫码支付方式
            new string[]{"20", "系统参考号", "systemRefer"},
            new string[]{"21", "EC子账户", "ecAcc"},
            new string[]{"22", "支付工具编号", "paymentNumber"},
            new string[]{"24", "返回码", "rspCode"},
            new string[]{"25", "返回信息码", "returnCode"},
            new string[]{"26", "返回信息", "returnMsg"},
            new string[]{"27", "EC金额", "paymentTransAmt"},
            new string[]{"28", "USB标识", "usbId"},
        };

        private int mIntTag;
        private int mIntLength;
        private string mStrValue;
        private byte[] mBytesValue;

        public int getTag()
        {
            return mIntTag;
        }

        public int getLength()
        {
            return mIntLength;
        }

        public string getValue()
        {
            return mStrValue;
        }

        public byte[] getBytes()
        {
            return mBytesValue;
        }

        public string toHexString()
        {
            string strLength = mIntLength < 10 ? "0" + mIntLength.ToString() : mIntLength.ToString();
            return mIntTag.ToString() + strLength + ByteUtil.getHexStr(Encoding.GetEncoding("GBK").GetBytes(mStrValue));
        }
    }
}
