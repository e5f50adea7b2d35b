namespace NorvoVia.Sdk
{
    // 报文基础域的tag，数值同 Tlv.TAG_ARRAY
    public enum TlvTags
    {
        /// <summary>
        /// Values mirror the numeric tags in Tlv.TAG_ARRAY and are cast to int when looking up
        /// parsed fields.
        /// </summary>
        PROCESS_CODE = 1,
        TRANS_DATE = 2,
        TRANS_TIME = 3,
        TRANS_NO = 4,
        BATCH_NO = 5,
        TERMINAL_NUM = 7,
        SHOP_NUMBER = 8
    }
}
