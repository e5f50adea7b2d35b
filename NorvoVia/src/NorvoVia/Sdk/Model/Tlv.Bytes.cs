/*
 * Gives read access to a TLV's byte length and raw value bytes.
 */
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
