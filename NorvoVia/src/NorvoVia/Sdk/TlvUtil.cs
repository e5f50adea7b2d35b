/*
 * Builds and reads the PosP TLV wire format and converts TLVs to and from JSON. packRequest adds a
 * length prefix and a count/length header in front of the hex-encoded TLVs, and PosPSocket sends
 * the result. buildResponseTlvList parses the reply from byte 15 on and checks it against the
 * request. On success it stores the batch number in PosPCaller.mStrBatchNo. getMac computes the
 * response MAC with the key in PosPCaller.mStrMacKey. The JSON helpers map tags to field names
 * through the rows of Tlv.TAG_ARRAY.
 */
using System;
using System.Collections.Generic;
using System.Text;

using NorvoVia.Sdk.Model;
using NorvoVia.Sdk.Util;
using Newtonsoft.Json.Linq;


namespace NorvoVia.Sdk
{
    public class TlvUtil
    {
        //calculate mac Tlv
        private static int[] mMacTlvTags = new int[]{
        1, 2,
        3, 4,
        5, 7,
        8, 9,
        10, 13,
        14, 25,
        29
        };


        private static string getTransRequestId(int id)
        {
            return id.ToString();
        }

        /// <summary>
        /// A reply carries the request id plus 10000. For example, request 1000 expects "11000" as
        /// its process code.
        /// </summary>
        private static string getTransResponseId(int id)
        {
            return (id + 10000).ToString();
        }

        /// <summary>
        /// The first two bytes hold len, high byte then low byte. len covers everything after those
        /// two bytes: the five remaining command bytes, the 8-character head and the body. For
        /// example, 2 TLVs with a 40-byte body give len 53, bytes 0x00 0x35, and the head string
        /// "00200040".
        /// </summary>
        public static string packRequest(List<Tlv> tlvs)
        {
            string res = "";
            byte[] body = null;
            foreach (Tlv tlv in tlvs)
            {
                res += tlv.toHexString();
            }
            //2012-07-31 修复UTF8转HexString时中文字符长度不一致的BUG
            body = ByteUtil.getHexByte(res);
            int len = 0;
            //2012-07-31 计算命令长度时，要减去两个字节的命令长度
            len = body.Length + 5 + 3 + 5;
            byte[] command = { (byte)(len / 256), (byte)(len % 256), 0x60, 0, 3, 0, 0 };
            byte[] head = ByteUtil.getBytes(8, String.Format("{0,3:D3}{1,5:D5}", tlvs.Count, body.Length));
            res = ByteUtil.getHexStr(command) + ByteUtil.getHexStr(head) + res;
            return res;
        }


        /// <summary>
        /// Returns the first TLV with the tag, or null if there is none.
        /// </summary>
        public static Tlv getTlv(List<Tlv> tlvs, int tag)
        {
            Tlv tlv = null;
            foreach (Tlv t in tlvs)
            {
                if (t.getTag() == tag)
                {
                    tlv = t;
                    break;
                }
            }
            return tlv;
        }

        /// <summary>
        /// Joins the values of the mMacTlvTags that are present, skipping absent tags, then passes
        /// the ASCII data converted to hex to MacUtil.Mac_919 with the key. The hex result is
        /// returned as bytes.
        /// </summary>
        public static byte[] getMac(List<Tlv> tlvs, string key)
        {
            string data = "";
            if (tlvs != null)
            {
                Tlv tlv = null;
                //把消费请求或者冲正请求和响应包串在一起
                for (int i = 0; i < mMacTlvTags.Length; i++)
                {
                    tlv = getTlv(tlvs, mMacTlvTags[i]);
                    if (tlv != null)
                    {
                        data += tlv.getValue();
                    }
                }
            }
            data = MacUtil.Mac_919(key, null, MacUtil.ASC_2_HEX(data));
            byte[] mac = ByteUtil.getHexByte(data);
            return mac;
        }

        public static List<Tlv> buildResponseTlvList(int transId, List<Tlv> requestTlvs, byte[] data)
        {
            List<Tlv> mResponseTlvs = new List<Tlv>();
            string transRspId = getTransResponseId(transId);
            bool bValidMac = false;
            string strMac = "";
            try
            {
                // The first 15 bytes are a header and are skipped. Each entry is then 3 tag
                // characters, one skipped byte, 4 length characters and that many GBK value bytes.
                // For example, "025", one byte, "0002" and "00" give tag 25 with value "00", and
                // the next entry starts 10 bytes later.
                int pos = 15;
                if (pos + 3 >= data.Length)
                {
                    throw new Exception("UnsupportedEncodingException");
                }
                while (pos + 3 < data.Length)
                {
                    string strTag = Encoding.GetEncoding("GBK").GetString(data, pos, 3);
                    int tag = Convert.ToInt32(strTag);
                    pos += 4;
                    int length = Convert.ToInt32(Encoding.GetEncoding("GBK").GetString(data, pos, 4));
                    pos += 4;
                    byte[] bytes = new byte[length];
                    for (int i = 0; i < length; i++)
                    {
                        bytes[i] = data[pos + i];
                    }
                    string strValue = Encoding.GetEncoding("GBK").GetString(bytes);
                    mResponseTlvs.Add(new Tlv(tag, length, strValue, bytes));
                    pos += length;

                    if (tag == 99)
                    {
                        bValidMac = true;
                        strMac = ByteUtil.getHexStr(bytes);
                    }
                }
            }
            catch (Exception e)
            {
                // Any parse error, including a non-numeric tag or length or a length that runs
                // past the end, is rethrown with a bad-data prefix.
                throw new Exception("PosP响应数据异常：" + e.Message);
            }

            foreach (Tlv t in mResponseTlvs)
            {
                int tag = t.getTag();
                string strValue = t.getValue();
                //check
                if (tag == (int)TlvTags.PROCESS_CODE && !strValue.Equals(transRspId))
                {
                    throw new Exception("返回处理码不符：" + transRspId + " " + strValue);
                }
                else if (tag == (int)TlvTags.TRANS_NO && !strValue.Equals(getTlv(requestTlvs, (int)TlvTags.TRANS_NO).getValue()))
                {
                    throw new Exception("返回流水号不符");
                }
                else if (tag == (int)TlvTags.TERMINAL_NUM && !strValue.Equals(getTlv(requestTlvs, (int)TlvTags.TERMINAL_NUM).getValue()))
                {
                    throw new Exception("返回终端号不符");
                }
                else if (tag == (int)TlvTags.SHOP_NUMBER && !strValue.Equals(getTlv(requestTlvs, (int)TlvTags.SHOP_NUMBER).getValue()))
                {
                    throw new Exception("返回商户号不符");
                }

                if (tag == (int)TlvTags.BATCH_NO)
                {
                    PosPCaller.mStrBatchNo = strValue;
                }
            }

            Tlv tlv = getTlv(mResponseTlvs, 25);
            if (tlv != null)
            {
                // Only result codes "00" and "Z1" are accepted. Any other code throws, with the
                // tag 26 text if that tag is present.
                if (!tlv.getValue().Equals("00") && !tlv.getValue().Equals("Z1"))
                {
                    throw new Exception(tlv.getValue() + ": " + getTlv(mResponseTlvs, 26)?.getValue());
                }
            }
            // Tag 99 is the MAC. If the request had one, the response must have one too, and a
            // response MAC must equal the MAC computed over the response TLVs.
            if (!bValidMac && requestTlvs != null && getTlv(requestTlvs, 99) != null)
            {
                throw new Exception("Mac校验错误！");
            }
            if (bValidMac && !strMac.Equals(ByteUtil.getHexStr( getMac(mResponseTlvs, PosPCaller.mStrMacKey))))
            {
                throw new Exception("Mac校验错误！");
            }
            return mResponseTlvs;
        }

        /// <summary>
        /// Builds the common request fields without a MAC. The date, time and batch number all come
        /// from one DateTime.Now reading, so they are consistent. The date is the first 8
        /// characters of yyyyMMddHHmmss, the time the last 6, and the batch number the 8 characters
        /// starting at index 2.
        /// </summary>
        public static List<Tlv> createRequestBaseTlvList(int transId)
        {
            //没有mac域的数据
            string p1 = getTransRequestId(transId);
            string dateForm = "yyyyMMddHHmmss";
            string dt = DateTime.Now.ToString(dateForm);
            List<Tlv> reqTlvs = new List<Tlv>();
            reqTlvs.Add(new Tlv((int)TlvTags.PROCESS_CODE, 6, p1, null));
            reqTlvs.Add(new Tlv((int)TlvTags.TRANS_DATE, 8, dt.Substring(0, 8), null));
            reqTlvs.Add(new Tlv((int)TlvTags.TRANS_TIME, 6, dt.Substring(8), null));
            reqTlvs.Add(new Tlv((int)TlvTags.TRANS_NO, 6, PosPCaller.getTrace(), null));
            reqTlvs.Add(new Tlv((int)TlvTags.BATCH_NO, 6, dt.Substring(2, 8), null));
            reqTlvs.Add(new Tlv((int)TlvTags.TERMINAL_NUM, 8, PosPCaller.mStrPosId, null));
            reqTlvs.Add(new Tlv((int)TlvTags.SHOP_NUMBER, 15, PosPCaller.mStrPointId, null));
            return reqTlvs;
        }

        //转换 A1,交易列表|91,体检卡
        public static Dictionary<string, string> getTypeMap(string data)
        {
            // Splits on '|' and then on ','. Items with no comma are skipped. Extra parts after
            // the second are ignored. A repeated key makes Dictionary.Add throw ArgumentException.
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (string s in data.Split('|'))
            {
                string[] ss = s.Split(',');
                if (ss.Length > 1)
                {
                    map.Add(ss[0], ss[1]);
                }

            }
            return map;
        }

        //tags转换json
        public static string getJsonString(List<Tlv> tlvs, int[] tags)
        {
            // For each TLV whose tag is in tags, the value is stored under the JSON name in the
            // third column of the matching TAG_ARRAY row. A repeated tag overwrites the earlier
            // value, and any exception gives an empty string.
            try
            {
                JObject json = new JObject();
                Tlv tlv;
                for (int i = 0; i < tlvs.Count; i++)
                {
                    tlv = tlvs[i];
                    for (int j = 0; j < tags.Length; j++)
                    {
                        if (tags[j] == tlv.getTag())
                        {
                            for (int k = 0; k < Tlv.TAG_ARRAY.Length; k++)
                            {
                                string[] t = Tlv.TAG_ARRAY[k];
                                if (Convert.ToInt32(t[0]) == tlv.getTag())
                                {
                                    json[t[2]] = tlv.getValue();
                                    break;
                                }
                            }

                        }
                    }
                }
                return json.ToString();
            }
            catch (Exception)
            {
            }
            return "";
        }

        //json转换tags
        public static List<Tlv> getTlvList(string json)
        {
            List<Tlv> tlvs = new List<Tlv>();
            try
            {
                // Checks every TAG_ARRAY row and adds a TLV for each field found, in table order.
                // The length is the GBK byte count of the text. If the JSON does not parse, the
                // TLVs built so far are returned, which for a parse failure is an empty list.
                JObject o = JObject.Parse(json);
                for (int i = 0; i < Tlv.TAG_ARRAY.Length; i++)
                {
                    string[] t = Tlv.TAG_ARRAY[i];
                    if (o.GetValue(t[2]) != null)
                    {
                        string s = o.GetValue(t[2]).ToString();
                        tlvs.Add(new Tlv(Convert.ToInt32(t[0]),
                            Encoding.GetEncoding("GBK").GetBytes(s).Length, s, null));
                    }

                }
            }
            catch
            {
            }
            return tlvs;
        }
    }
}
