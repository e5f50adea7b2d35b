namespace NorvoVia.Sdk
{
    // 交易结果码
    public enum ErrCode
    {
        NORVOVIA_SUCC = 0,
        /// <summary>
        /// A query result still waiting for payment, distinct from success.
        /// </summary>
        NORVOVIA_QUERY_WAITPAY = 1
    }
}
