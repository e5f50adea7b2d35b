/*
 * Holds coupons decoded from either a fixed-layout byte buffer or a JSON string, and writes them
 * back as JSON. The byte path reads a count header, then builds each nested Coupon from a 48-byte
 * record at successive offsets. The JSON path reads couponCount and a couponArray carrying the
 * same fields. toJsonString writes the keys and string forms that the JSON constructor reads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoVia.Sdk.Util;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace NorvoVia.Sdk.Model
{
    /**
     * 可用卡券Model
     */
    public class AvailableCoupons
    {
        /** 券个数 */
        private int mIntCount;
        /** 卡券列表 */
        public List<Coupon> mListCoupons;

        public class Coupon
        {
            /** 发券方标识  */
            public String mStrChannel;
            /** 卡券类型 */
            public String mStrType;
            /** 卡券名称 */
            public String mStrName;
            /** 券号 */
            public String mStrCode;
            /** 抵用金额 */
            public int mIntPrice;
            /** 是否需要验证密码 */
            public bool mBoolCheckPassword;
    
            /**
             * 空的构造方法
             */
            public Coupon()
            {
            }
    
            /**
             * 带参数的构造方法
             * 
             * @param valueByte
             *            要解析的字节数组
             * @param position
             *            要解析的券的起始位置
             */
            public Coupon(byte[] valueByte, int position)
            {
                // Record layout from position: byte 0 channel, 1 type, 2 to 21 code, 22 to 26
                // price, 27 password flag, 28 to 47 name, 48 bytes in all.
                this.mStrChannel = ByteUtil.getHexStr(valueByte[position]);
                this.mStrType = ByteUtil.getHexStr(valueByte[position + 1]);
                this.mStrCode = "";
                for (int i = position + 2; i < position + 22; i++)
                {
                    // Zero bytes are skipped rather than ending the code, and every other byte is
                    // cast straight to char instead of being decoded as GBK.
                    if (valueByte[i] != 0)
                      this.mStrCode += (char)valueByte[i];
                }
                this.mIntPrice = 0;
                string price = "";
                for (int i = position + 22; i < position + 27; i++)
                {
                    // The five bytes are read as ten decimal digits. If getHexStr gives two digits
                    // per byte, bytes 00 00 00 12 50 make "0000001250", a price of 1250. A hex
                    // letter makes Convert.ToInt32 throw FormatException, and a value above
                    // int.MaxValue throws OverflowException.
                    price += ByteUtil.getHexStr(valueByte[i]);
                }
                this.mIntPrice = Convert.ToInt32(price);
            
                this.mBoolCheckPassword = valueByte[position + 27] == 1;
                // All 20 bytes are decoded, so any padding bytes stay in the name.
                this.mStrName = Encoding.GetEncoding("GBK").GetString(valueByte, position + 28, 20);
            }
            public String getName()
            {
                return this.mStrName;
            }
            /** 获取券号 */
            public String getCode()
            {
                return mStrCode;
            }
            /** 获取是否需要密码 */
            public bool getNeedPassword()
            {
                return mBoolCheckPassword;
            }
        }
    
        /**
         * 带有一个字节数组的构造方法
         * 
         * @param valueByte
         *            一个字节数组类型的参数
         */
        public  AvailableCoupons(byte[] valueByte)
        {
            // Bytes 0 and 1 are ASCII digits for the stated total, so '1','2' gives 12. Byte 2 is
            // one ASCII digit for how many records this buffer holds, and those records start at
            // offset 7. The buffer needs 7 + 48 × that many bytes, or indexing throws.
            this.mIntCount = 10 * (valueByte[0] - 0x30) + valueByte[1] - 0x30;
            int coupons = valueByte[2] - 0x30;
            int position = 7;
            this.mListCoupons = new  List<Coupon>();
            for (int i = 0; i < coupons; i++)
            {
                mListCoupons.Add(new Coupon(valueByte, position));
                position += 48;
            }
        }
    
        /**
         * 带有一个字符串的构造方法
         * 
         * @param jsonString
         *            一个json字符串类型的参数
         */
        public AvailableCoupons(string jsonString)
        {
            JObject couponParam = JObject.Parse(jsonString);
            // Here mIntCount also drives the loop, so couponArray needs at least that many entries
            // or the indexer throws. A missing key makes the JValue cast yield null, and the
            // following ToString then throws.
            this.mIntCount = Convert.ToInt32(couponParam.GetValue("couponCount"));
            JArray couponArray = JArray.Parse(couponParam.GetValue("couponArray").ToString());
            this.mListCoupons = new List<Coupon>();
            for (int i = 0; i < this.mIntCount; i++)
            {
                Coupon coupon = new Coupon();
                JObject jCoupon = JObject.Parse(couponArray[i].ToString());
                coupon.mStrChannel = ((JValue)jCoupon.GetValue("channel")).ToString();
                coupon.mStrType = ((JValue)jCoupon.GetValue("type")).ToString();
                coupon.mStrName = ((JValue)jCoupon.GetValue("name")).ToString();
                coupon.mStrCode = ((JValue)jCoupon.GetValue("code")).ToString();
                coupon.mIntPrice = Convert.ToInt32(((JValue)jCoupon.GetValue("price")).ToString());
                // Only the exact string "1" sets the flag.
                coupon.mBoolCheckPassword = ((JValue)jCoupon.GetValue("needVerify")).ToString().Equals("1");
                this.mListCoupons.Add(coupon);
            }
        }
    
        /**
         * 转化成json格式的字符串
         * 
         * @return json格式的字符串
         */
        public String toJsonString()
        {
            JObject couponParam = new JObject();
            // The count, each price and the flag are written as strings, matching what the JSON
            // constructor parses.
            couponParam.Add("couponCount", Convert.ToString(this.mIntCount));
            JArray couponArray = new JArray();
            // This loops over the parsed list, which may hold fewer coupons than mIntCount states.
            for (int i = 0; i < this.mListCoupons.Count; i++)
            {
                Coupon coupon = this.mListCoupons[i];
                JObject jCoupon = new JObject();
                jCoupon.Add("channel", coupon.mStrChannel);
                jCoupon.Add("type", coupon.mStrType);
                jCoupon.Add("name", coupon.mStrName);
                jCoupon.Add("code", coupon.mStrCode);
                jCoupon.Add("price", string.Format("{0}", coupon.mIntPrice));
                jCoupon.Add("needVerify", coupon.mBoolCheckPassword ? "1" : "0");
                couponArray.Add(jCoupon);
            }
            couponParam.Add("couponArray", couponArray);
            return couponParam.ToString();
        }
    }
}
