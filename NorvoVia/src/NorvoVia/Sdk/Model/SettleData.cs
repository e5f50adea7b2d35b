namespace NorvoVia.Sdk.Model
{
    /** 结算信息 */
    public class SettleData
    {
        /** 渠道名称 */
        public string channelName { get; set; }
        /** 交易名称 */
        public string transName { get; set; }
        /** 总笔数 */
        public string count { get; set; }
        /** 总金额 */
        public string total { get; set; }
    }
}
