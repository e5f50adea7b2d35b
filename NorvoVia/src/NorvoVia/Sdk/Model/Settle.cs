/*
 * Holds one settlement summary, optionally parsed from a semicolon-separated string.
 */
using System;

namespace NorvoVia.Sdk.Model
{
    public class Settle
    {
        /** 设备号 */
        public string serial { get; set; }
        /** 结算开始时间 */
        public string startTime { get; set; }
        /** 结算结束时间 */
        public string endTime { get; set; }
        /** 总笔数 */
        public string total { get; set; }
        /** 总金额 */
        public string totalCount { get; set; }

        public Settle()
        {
        }

        /// <summary>
        /// Needs at least five fields, or every property stays null. The fourth field goes to
        /// totalCount and the fifth to total.
        /// </summary>
        public Settle(String d)
        {
            String[] st = d.Split(';');
            if (st.Length > 4)
            {
                serial = st[0];
                startTime = st[1];
                endTime = st[2];
                totalCount = st[3];
                total = st[4];
            }
        }
    }
}
