using System.Text;

using NorvoVia.Sdk.Util;
using Newtonsoft.Json.Linq;

namespace NorvoVia.Sdk.Model
{
    public partial class Tlv
    {
        // 客户端按名称读取的tag
        public enum tlv_tag
        {
            TLV_TAG_USERID = 25,
            TLV_TAG_TRANSID = 35,
            TLV_TAG_AMT = 39
        }

        public int getLength()
        {
            return byteLength;
        }

        public byte[] getBytes()
        {
            return valueByte;
        }
    }
}
