using System.Text;

using NorvoVia.Sdk.Util;
using Newtonsoft.Json.Linq;

namespace NorvoVia.Sdk.Model
{
    public partial class Tlv
    {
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
