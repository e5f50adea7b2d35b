namespace SolveLia
{
    /// <summary>
    /// 主窗口各功能页的工具条，对应 TransType.MENU_ARRAY 的行
    /// </summary>
    public enum BottomMenu
    {
        Pay = 0,
        Member = 1,
        Coupon = 2,
        Card = 3,
        Scan = 4,
        Scanned = 5
    }
}
