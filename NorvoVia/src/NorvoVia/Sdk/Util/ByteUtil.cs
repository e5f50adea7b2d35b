/*
 * Converts integers to and from big-endian byte arrays, converts byte arrays to and from uppercase
 * hex or binary-digit strings, and packs a string into a fixed-length GBK buffer padded with
 * zeros. Every method is static and keeps no state. The hex helpers build on each other: the array
 * overloads append the two-digit form from getHexStr(byte), and getHexByte takes the low byte of
 * int2byte's result. Byte order is most significant first throughout, so int2byte undoes byte2int
 * and long2byte undoes byte2long.
 */
using System;
using System.Linq;
using System.Text;
namespace NorvoVia.Sdk.Util
{
    public class ByteUtil
    {
        /**
    * 将short转为高字节在前，低字节在后的byte数组
    * 
    * @param n
    * @return
    */
        public static byte[] short2byte(short n)
        {

            byte[] b = new byte[2];
            // The shift moves the high 8 bits down and the byte cast keeps only the low 8 bits, so
            // 0x1234 gives {0x12, 0x34}. For a negative short the sign bits filled in by the shift
            // are dropped by the cast, so -2 gives {0xFF, 0xFE}.
            b[0] = (byte)(n >> 8);
            b[1] = (byte)n;
            return b;
        }

        /**
         * 将int转为高字节在前，低字节在后的byte数组
         * 
         * @param n
         * @return
         */
        public static byte[] int2byte(int n)
        {
            byte[] b = new byte[4];
            // The same pattern over four bytes: 0x01020304 becomes {0x01, 0x02, 0x03, 0x04}.
            b[0] = (byte)(n >> 24);
            b[1] = (byte)(n >> 16);
            b[2] = (byte)(n >> 8);
            b[3] = (byte)n;
            return b;
        }

        /**
         * 将long转为高字节在前，低字节在后的byte数组
         * 
         * @param n
         * @return
         */
        public static byte[] long2byte(long n)
        {
            byte[] b = new byte[8];
            b[0] = (byte)(n >> 56);
            b[1] = (byte)(n >> 48);
            b[2] = (byte)(n >> 40);
            b[3] = (byte)(n >> 32);
            b[4] = (byte)(n >> 24);
            b[5] = (byte)(n >> 16);
            b[6] = (byte)(n >> 8);
            b[7] = (byte)n;
            return b;
        }
        /**
     * 4个字节的byte数组（高字节在前，低字节在后）转为int
     * 
     * @param b
     * @param offset
     *            偏移量
     * @return
     */
        public static int byte2int(byte[] b, int offset)
        {
            // Reads b[offset] through b[offset + 3], so a short array throws
            // IndexOutOfRangeException. The top byte shifted by 24 sets the sign bit, so {0xFF,
            // 0xFF, 0xFF, 0xFE} yields -2.
            return (b[offset + 3] & 0xFF)
                    | ((b[offset + 2] & 0xFF) << 8)
                | ((b[offset + 1] & 0xFF) << 16)
                    | ((b[offset] & 0xFF) << 24);
        }

        /**
         * 4个字节的byte数组（高字节在前，低字节在后）转为int
         * 
         * @param b
         * @return
         */
        public static int byte2int(byte[] b)
        {
            return (b[3] & 0xFF) | ((b[2] & 0xFF) << 8) | ((b[1] & 0xFF) << 16)
                    | ((b[0] & 0xFF) << 24);

        }

        /**
     * 8个字节的byte数组（高字节在前，低字节在后）转为long
     * 
     * @param b
     * @return
     */
        public static long byte2long(byte[] b)
        {
            // 0xFFL widens each byte to long before shifting. Shift counts on an int are taken
            // modulo 32, so without the widening a shift by 40 would land in the wrong place. The
            // array needs at least eight bytes.
            return (b[7] & 0xFFL) | ((b[6] & 0xFFL) << 8)
                    | ((b[5] & 0xFFL) << 16) | ((b[4] & 0xFFL) << 24)
                    | ((b[3] & 0xFFL) << 32) | ((b[2] & 0xFFL) << 40)
                    | ((b[1] & 0xFFL) << 48) | ((long)b[0] << 56);
        }
        /**
     * 8个字节的byte数组（高字节在前，低字节在后）转为long
     * 
     * @param b
     * @param offset
     *            偏移量
     * @return
     */
        public static long byte2long(byte[] b, int offset)
        {
            // Same as the one-argument overload, but it reads b[offset] through b[offset + 7].
            return (b[offset + 7] & 0xFFL) | ((b[offset + 6] & 0xFFL) << 8)
                    | ((b[offset + 5] & 0xFFL) << 16)
                    | ((b[offset + 4] & 0xFFL) << 24)
                    | ((b[offset + 3] & 0xFFL) << 32)
                    | ((b[offset + 2] & 0xFFL) << 40)
                    | ((b[offset + 1] & 0xFFL) << 48) | ((long)b[offset] << 56);
        }
        /**
     * 根据设置的长度从value中截取并生成bytep[]，不够的部分补0
     * 
     * @param idx
     * @param value
     * @return
     */
        public static byte[] getBytes(int idx, String value)
        {
            // The result is always idx bytes long: the text is encoded as GBK, cut off at idx
            // bytes, and any remaining tail stays zero. An idx of 0 gives an empty array, and a
            // negative idx throws.
            byte[] bytes = new byte[idx];
            int i = 0;
            if (value != null && !value.Equals(""))
            {
                byte[] b验tmpBytes = System.Text.Encoding.GetEncoding("GBK").GetBytes(value);
                for (i = 0; i < b验tmpBytes.Length && i < idx; i++)
                {
                    bytes[i] = b验tmpBytes[i];

                }

            }
            // i continues from where the copy stopped, or from 0 for a null or empty value, so
            // this loop covers exactly the unfilled tail.
            for (; i < bytes.Length; i++)
            {
                bytes[i] = 0;
            }

            return bytes;
        }

        /**
    * byte值转为16进制字符串
    * 
    * @param bs
    * @return
    */
        public static String getHexStr(byte bs)
        {
            string sHex = "";
            // Convert.ToString on a byte gives one or two lowercase hex digits with no sign. For
            // example, 0x0A gives "a", which the else branch pads to "0a", while 0xAB gives "ab"
            // unchanged.
            string binaryStr = System.Convert.ToString(bs, 16);
            if (binaryStr.Length > 1)
            {
                sHex = sHex + binaryStr.Substring(binaryStr.Length - 2);
            }
            else if (binaryStr.Length <= 1)
            {
                sHex = sHex + "0" + binaryStr.Substring(binaryStr.Length - 1);
            }

            return sHex;
        }

        /**
         * byte数组转16进制字符串
         * 
         * @param bs
         * @return
         */
        public static String getHexStr(byte[] bs)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("");
            if (bs != null)
            {
                for (int i = 0; i < bs.Length; i++)
                {
                    sb.Append(getHexStr(bs[i]));
                }
            }
            // The joined pairs are uppercased, so {0x0A, 0xFF} gives "0AFF". A null array gives an
            // empty string.
            return sb.ToString().ToUpper();
        }
        /// <summary>
        /// Formats Length bytes starting at start, so start + Length must stay within bs. A null
        /// array returns an empty string.
        /// </summary>
        public static String getHexStr(byte[] bs, int start, int Length)
        {

            System.Text.StringBuilder sb = new System.Text.StringBuilder("");
            if (bs != null)
            {
                for (int i = 0; i < Length; i++)
                {
                    sb.Append(getHexStr(bs[start + i]));
                }

            }
            return sb.ToString().ToUpper();
        }
        /**
     * 16进制字符串转换为byte数组
     * 
     * @param byteStr
     * @return
     */
        public static byte[] getHexByte(String byteStr)
        {
            byte[] b;
            // An odd-length string gets a leading zero, so "ABC" is read as "0ABC" and gives
            // {0x0A, 0xBC}. A null string throws here.
            if (byteStr.Length % 2 != 0)
            {
                byteStr = "0" + byteStr;
            }
            b = new byte[byteStr.Length / 2];
            for (int i = 0; i < byteStr.Length / 2; i++)
            {
                // Each two-character pair is parsed as base 16, and a non-hex pair throws
                // FormatException. Index 3 of int2byte is the low byte, which equals the value
                // because a pair is at most 0xFF.
                b[i] = ByteUtil.int2byte(Convert.ToInt32(byteStr.Substring(2 * i, 2), 16))[3];
            }
            return b;
        }
        /// <summary>
        /// Converts a fixed hex constant with getHexByte and decodes the resulting bytes as GBK
        /// text into temp.
        /// </summary>
        public static void main(String[] args)
        {
            String deviceParam = "343345373145374335413445303536463043304537333232313939354344353945433641374138453030324346334533444335434538414446324232323644363941453835453032423344364532354334303432393943434137423841413433";
            byte[] deviceParambytes = getHexByte(deviceParam);
            var temp = System.Text.Encoding.GetEncoding("GBK").GetString(deviceParambytes, 0, deviceParambytes.Length);
        }

        public static String getBinaryStringFromByteArr(byte[] bitmap)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("");
            for (int k = 0; k < bitmap.Length; k++)
            {
                int temp = bitmap[k];
                if (temp < 0)
                {
                    temp = 128 + temp + 1 + 127;
                }
                // PadLeft brings shorter results up to eight digits, most significant bit first,
                // so {0x05, 0x80} gives "0000010110000000".
                string tempStr = System.Convert.ToString(temp, 2).PadLeft(8, '0');


                sb.Append(tempStr.Substring(System.Math.Abs(tempStr.Length - 8)));

            }
            return sb.ToString();
        }
    }
}
