/*
 * Builds receipt layouts for a POS printer from a few abstract device primitives that a subclass
 * supplies: printing(), printFinish(), printString with alignment, printBitmap, close() and
 * isPrinterConnected(). Text width is measured in GBK bytes, so a CJK character takes two of the
 * FONT_LINE_COUNT columns. printRunnable and printSettleRunnable store a transaction or a shift
 * settlement in fields and then start a BackgroundWorker. Its DoWork brackets the output with
 * printing() and printFinish() and prints bill copies or a settlement in between. Any exception in
 * the job reaches CompletedWork, which shows its message in a dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using NorvoVia.Sdk;
using NorvoVia.Sdk.Model;
using ZXing;
using NorvoVia.Sdk.Util;
using System.Collections.ObjectModel;

namespace SolveLia
{
    public abstract class PrinterAbstract
    {
        /// <summary>
        /// Values for printBillCount; DoWork only tests for PRINT_TWO, so any other value prints
        /// the merchant copy alone.
        /// </summary>
        public const int PRINT_NONE = 0;
        public const int PRINT_ONE = 1;
        public const int PRINT_TWO = 2;
        /// <summary>
        /// Widest bitmap in dots that getPaddingLeft aligns within; PrinterSystem.printBitmap
        /// scales wider images down to this width.
        /// </summary>
        public const int Const_MaxImageLength = 384;
        public const int POINTS_BITMAP_HEIGHT = 160;

        public const int ALIGN_LEFT = 0;
        public const int ALIGN_CENTER = 1;
        public const int ALIGN_RIGHT = 2;

        /** 打印字体类型 **/
        public const int FONT_NORMAL = 0;
        public const int FONT_COMPACT = 1;
        public const int FONT_DOUBLE_H = 2;
        public const int FONT_DOUBLE_H_W = 3;
        /// <summary>
        /// Columns per line for each font constant, indexed by fType; printCenteredLine and
        /// printFullLine pad to these widths, so an fType outside 0 to 3 throws.
        /// </summary>
        public int[] FONT_LINE_COUNT = new int[] { 32, 48, 48, 16 };

        /** 打印消息类型 **/
        private const int OUTOF_PAPER = 124;
        private const int PRINT_END = 125;
        private const int PRINT_ERROR = 126;

        /// <summary>
        /// The header logo needs both this flag and mBoolPrintImage; this flag alone also turns on
        /// the service lines in printFooter.
        /// </summary>
        public bool mBoolPrintLogo = true;
        /// <summary>
        /// Also gates the order-number barcode in printBill.
        /// </summary>
        public bool mBoolPrintImage = true;

        public Bitmap mBmpLogo;

        /// <summary>
        /// Job parameters are written by printRunnable or printSettleRunnable and read by DoWork on
        /// the worker thread; mBoolPrintBill selects a bill job over a settlement job.
        /// </summary>
        bool mBoolReprint;
        bool mBoolPrintBill;
        BackgroundWorker mWorker = new BackgroundWorker();

        User mUser;
        Transaction mTrans;
        string strSettleTitle;

        Settle mSettle;
        Collection<SettleData> mSettleData;

        /// <summary>
        /// Number of copies per bill job; the constructor sets it to 1.
        /// </summary>
        public int printBillCount;

        /// <summary>
        /// Hooks the worker once, so every job started through it runs DoWork and then
        /// CompletedWork.
        /// </summary>
        public PrinterAbstract()
        {
            mWorker.DoWork += new DoWorkEventHandler(DoWork);
            mWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CompletedWork);
            printBillCount = 1;
        }


        public abstract void printBitmap(Bitmap bmp, int align);

        /// <summary>
        /// Gives the left offset in dots for an image of width w within Const_MaxImageLength. For w
        /// = 380, centered gives (384 - 380) / 2 = 2, right gives 4, and left or any other align
        /// gives 0.
        /// </summary>
        public static int  getPaddingLeft(int w, int align)
        {
            int left = 0;
            if (align == ALIGN_CENTER)
            {
                left = (Const_MaxImageLength  - w) / 2;
            } else if (align == ALIGN_RIGHT)
            {
                left = Const_MaxImageLength - w;
            }
            return left;
        }

        /// <summary>
        /// Centers content by padding both sides with the same count, measured in GBK bytes. For
        /// "--" at 32 columns each side gets (32 - 2) / 2 = 15 characters, and an odd remainder
        /// leaves the line one column short. Content wider than lineLen gets no padding, and a
        /// newline is always appended.
        /// </summary>
        public string getCenteredLine(string content, int lineLen, char padding)
        {
            string s = "";
            try
            {
                int paddingLength = (lineLen - Encoding.GetEncoding("GBK").GetBytes(content).Length) / 2;
                for (int i = 0; i < paddingLength; i++)
                {
                    s += padding;
                }
                s += content;
                for (int i = 0; i < paddingLength; i++)
                {
                    s += padding;
                }
            }
            catch (Exception)
            {
            }
            s += "\n";
            return s;
        }

        /// <summary>
        /// Puts pre at the left and suffix at the right, padding between them to lineLen GBK
        /// columns. If the two together overflow the line, no padding is added. A null or empty pre
        /// makes the whole line the right-hand value.
        /// </summary>
        public string getFullLine(string pre, string suffix, int lineLen, char padding)
        {
            string s = pre;
            int len = 0;
            try
            {
                // With no prefix only the suffix width counts, so the padding pushes the suffix to
                // the right edge.
                if (string.IsNullOrEmpty(pre))
                {
                    len = Encoding.GetEncoding("GBK").GetBytes(suffix).Length;
                }
                else
                {
                    // For a label of five CJK characters (10 bytes) and an 8-digit id at 32
                    // columns, len is 18 and 14 padding characters are added.
                    len = Encoding.GetEncoding("GBK").GetBytes(pre).Length + Encoding.GetEncoding("GBK").GetBytes(suffix).Length;
                }

                for (int i = 0; i < lineLen - len; i++)
                {
                    s += padding;
                }
            }
            catch (Exception)
            {
            }
            s += suffix + "\n";
            return s;
        }

        public void printCenteredLine(string content, int fType, char padding)
        {
            string s = getCenteredLine(content, FONT_LINE_COUNT[fType], padding);
            printString(s, fType);
        }

        /// <summary>
        /// A line with no prefix is also sent right-aligned.
        /// </summary>
        public void printFullLine(string pre, string suffix, int fType, char padding)
        {
            string s = getFullLine(pre, suffix, FONT_LINE_COUNT[fType], padding);
            if (string.IsNullOrEmpty(pre))
            {
                printString(s, fType, ALIGN_RIGHT);
                return;
            }
            printString(s, fType);
        }
        /// <summary>
        /// Shorthand for the abstract three-argument overload with left alignment.
        /// </summary>
        public void printString(string content, int fType)
        {
            printString(content, fType, ALIGN_LEFT);
        }
        public abstract void close();

        public abstract bool isPrinterConnected();

        /// <summary>
        /// Prints a fixed sample slip synchronously on the calling thread, outside the worker. The
        /// slip has the logo, a Code 128 barcode, each alignment and each font with a test string,
        /// and the whole slip is bracketed by printing() and printFinish().
        /// </summary>
        public void printTest()
        {
            printing();

            if (mBmpLogo != null)
            {
                printBitmap(mBmpLogo, ALIGN_CENTER);
            }

            printCenteredLine("--", FONT_NORMAL, '-');
            printString("RMB 99.12", FONT_DOUBLE_H, ALIGN_RIGHT);
            printString("微信主扫", FONT_DOUBLE_H, ALIGN_RIGHT);

            string code = "7145204468426063403";
            printFullLine("订单号：", code, FONT_NORMAL, ' ');
            Bitmap bmpCode = ImageUtil.CreateBarCodeBitmapWithoutContent(BarcodeFormat.CODE_128,
                    code, 380, 96);
            printBitmap(bmpCode, ALIGN_CENTER);
            printCenteredLine("--", FONT_NORMAL, '-');

            printString("左对齐\n", FONT_NORMAL, ALIGN_LEFT);
            printString("右对齐\n", FONT_NORMAL, ALIGN_RIGHT);
            printString("居中对齐\n", FONT_NORMAL, ALIGN_CENTER);
            printCenteredLine("--", FONT_NORMAL, '-');

            string s = "X--------X0123456789012345678901234567890123456789打印测试\n";
            printString("正常\n", FONT_NORMAL);
            printString(s, FONT_NORMAL);
            printString("压缩\n", FONT_COMPACT);
            printString(s, FONT_COMPACT);

            s = "X--------X012345678901234567890123456789打印测试\n";
            printString("加高\n", FONT_DOUBLE_H);
            printString(s, FONT_DOUBLE_H);

            s = "X--------X0123456789打印测试\n";
            printString("加高&加宽\n", FONT_DOUBLE_H_W);
            printString(s, FONT_DOUBLE_H_W);
            // Trailing blank lines advance the paper after the last sample.
            printString(" \n \n \n", FONT_NORMAL );

            printFinish();
        }

        public abstract void printing();
        public abstract void printFinish();
        public abstract void printString(string content, int fType, int fAlign);

        /// <summary>
        /// Runs on the worker thread. printing() opens the job, then bill copies or the settlement
        /// are printed from the fields set before RunWorkerAsync, and printFinish() closes the job.
        /// An exception here skips printFinish and is delivered to CompletedWork as e.Error.
        /// </summary>
        protected void DoWork(object sender, DoWorkEventArgs e)
        {
            printing();
            if (mBoolPrintBill)
            {
                // With two copies the client stub prints first, then the merchant stub (isClient
                // false).
                if (printBillCount == PRINT_TWO)
                {
                    printBill(true, mBoolReprint);
                }
                printBill(false, mBoolReprint);
            }
            else
            {
                // The stored title gets the character 单 appended before it is centered as the
                // settlement heading.
                printSettle(strSettleTitle + "单", mBoolReprint);
            }

            printFinish();
        }

        /// <summary>
        /// Only failures are reported; a successful job shows nothing.
        /// </summary>
        protected void CompletedWork(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                MessageBox.Show("打印失败：" + e.Error.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Queues a transaction slip. It blocks the calling thread, which may be the UI thread, in
        /// one-second sleeps until any earlier job ends. The fields are set after that wait, so a
        /// job still running keeps its own values.
        /// </summary>
        public void printRunnable(Transaction t, bool bReprint)
        {
            if (!isPrinterConnected())
            {
                MessageBox.Show("打印机连接异常！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // BackgroundWorker.RunWorkerAsync throws if the worker is still busy, so the loop
            // waits for it first; the UI thread's messages let the earlier job complete.
            while (mWorker.IsBusy)
            {
                System.Threading.Thread.Sleep(1000);
                Application.DoEvents();
            }

            mTrans = t;
            mUser = PosPCaller.mUser;
            mBoolReprint = bReprint;
            mBoolPrintBill = true;
            mWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Follows the same flow as printRunnable for a shift settlement. It waits out a running
        /// job, then stores the title, the settlement totals and the per-type rows before starting
        /// the worker. The rows are enumerated on the worker thread, so changing d while the job
        /// runs can break the loop in printSettle.
        /// </summary>
        public void printSettleRunnable(Settle t, Collection<SettleData> d, bool bReprint, string title)
        {
            if (!isPrinterConnected())
            {
                MessageBox.Show("打印机连接异常！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            while (mWorker.IsBusy)
            {
                System.Threading.Thread.Sleep(1000);
                Application.DoEvents();
            }

            strSettleTitle = title;
            mSettle = t;
            mSettleData = d;
            mUser = PosPCaller.mUser;
            mBoolReprint = bReprint;
            mBoolPrintBill = false;
            mWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Prints the top of each bill copy: an optional logo, the stub label chosen by bClient,
        /// then the shop name and ids from mUser, which the runnable sets before the job starts.
        /// </summary>
        void printHeader(bool bClient)
        {
            if (mBoolPrintLogo && mBoolPrintImage && mBmpLogo != null)
            {
                printBitmap(mBmpLogo, ALIGN_CENTER);
            }

            printString(bClient ? "客户存根" : "商户存根", FONT_COMPACT, ALIGN_RIGHT);
            printCenteredLine("--", FONT_NORMAL, '-');
            printString("商户名称：\n", FONT_NORMAL);
            printString(mUser.getShopNamePos(), FONT_NORMAL, ALIGN_RIGHT);
            printFullLine("商户编号：", mUser.getPointId(), FONT_NORMAL, ' ');
            printFullLine("终端编号：", mUser.getPosId(), FONT_NORMAL, ' ');
        }

        /// <summary>
        /// A reprint shows its marker inside the separator line. Only the merchant copy gets the
        /// signature space and confirmation text.
        /// </summary>
        void printFooter(bool isReprint, bool isClient)
        {
            printCenteredLine(isReprint ? "重打印" : "--", FONT_NORMAL, '-');
             
            if (!isClient) {
                printString("客户签名：\n \n \n", FONT_COMPACT);
                printCenteredLine("--", FONT_NORMAL, '-');
                printString("本人确认以上交易，同意将其记入本账户。\n", FONT_COMPACT);
            }

            if (mBoolPrintLogo) {
                printString("服务热线:400—555—0100\n", FONT_COMPACT);
                printString("支持网站:www.service.example\n", FONT_COMPACT);
            }
            // A closing marker line, followed by blank lines that advance the paper.
            printCenteredLine("X--------X", FONT_NORMAL, '-');
            printString(" \n \n \n \n", FONT_NORMAL );
        }

        /// <summary>
        /// Keeps the first four and last four characters and stars the rest when the string is
        /// longer than 8; "6222021234567890" becomes "6222********7890". Strings of 8 or fewer
        /// characters come back unchanged. A null string throws, so the callers check notEmpty
        /// first.
        /// </summary>
        string maskCardNo(string no) {
            int index = no.Length - 4;
            if (index > 4){
                string nostr = "";
                for (int i = 0; i < no.Length; i++) {
                    nostr += (i >= 4 && i < index ? "*" : no.Substring(i, 1));
                }
                return nostr;
            }
            return no;
        }

        /// <summary>
        /// Prints one copy of the slip for mTrans; with mTrans null only the footer is printed. The
        /// order is header, state, batch and trace numbers, times, type and amount, then a
        /// type-specific block. After that come the order number with its barcode, the remarks,
        /// advertising on the client copy only, and the footer.
        /// </summary>
        void printBill(bool isClient, bool isReprint)
        {
            if (mTrans != null)
            {
                printHeader(isClient);
                printCenteredLine("--", FONT_NORMAL, '-');
                // A value of -1 marks a transaction with no type object; the switch has its own
                // case for it, and sType falls back to getTransName().
                int transType = -1;
                string sType = mTrans.getTransName();
                if (mTrans.getTransType() != null)
                {
                    transType = mTrans.getTransType().mIntId;
                    sType = mTrans.getTransType().mStrName;
                }

                if (StringUtil.notEmpty(mTrans.getTransStateDesc()))
                {
                    printString("交易结果：", FONT_NORMAL);
                    printString(mTrans.getTransStateDesc(), FONT_DOUBLE_H, ALIGN_RIGHT);
                }
                printFullLine("批次号：" + mTrans.getBatchNo(), "凭证号：" + mTrans.getTraceNo(), FONT_NORMAL, ' ');
                printFullLine("参考号：", mTrans.getReferNo(), FONT_NORMAL, ' ');
                printFullLine("交易时间：", mTrans.getDateTimeLong(mTrans.getTransDate(), mTrans.getTransTime()), FONT_NORMAL, ' ');

                printString("交易类型：\n", FONT_NORMAL);
                printString(sType + mTrans.getTransReal(), FONT_DOUBLE_H, ALIGN_RIGHT);

                if (mTrans.getTransAmount() > 0)
                {
                    string s = "消费金额：\n";
                    // Returns print their amount under the refund label.
                    if (transType == TransType.RETURN || transType == TransType.PAY_ALL_RETURN)
                    {
                        s = "退货金额：\n";
                    }
                    printString(s, FONT_NORMAL);
                    printString(mTrans.getTransMoneyString(mTrans.getTransAmount()), FONT_DOUBLE_H, ALIGN_RIGHT);
                }

                // Each branch adds the fields its type carries; PAY_ALL_RETURN adds nothing. Types
                // without a case show the discount and real amount only when a discount exists.
                switch (transType)
                {
                    case TransType.COUPON_DIANPING:
                        if (StringUtil.notEmpty(mTrans.getCouponNo())) {
                            printString("承兑串码：\n", FONT_NORMAL);
                            printString(maskCardNo(maskCardNo(mTrans.getCouponNo())), FONT_DOUBLE_H, ALIGN_RIGHT);
                        }
                        if (StringUtil.notEmpty(mTrans.getCouponName())) {
                            printFullLine("券名称：", mTrans.getCouponName(), FONT_NORMAL, ' ');
                        }
                        printString("承兑张数\n", FONT_NORMAL);
                        // For this coupon type the transaction amount is printed as a count of
                        // redeemed coupons, not as money.
                        printString(mTrans.getTransAmount().ToString(), FONT_DOUBLE_H, ALIGN_RIGHT);
                        break;
                    case -1:
                        if (StringUtil.notEmpty(mTrans.getCouponNo())) {
                            printString("承兑串码：\n", FONT_NORMAL);
                            printString(maskCardNo(maskCardNo(mTrans.getCouponNo())), FONT_DOUBLE_H, ALIGN_RIGHT);
                        }
                        if (StringUtil.notEmpty(mTrans.getCouponName())) {
                            printFullLine("券名称：", mTrans.getCouponName(), FONT_NORMAL, ' ');
                        }
                        if (mTrans.getRefundAmount() > 0) {
                            printString("退货金额：\n", FONT_NORMAL);
                            printString(mTrans.getTransMoneyString(mTrans.getRefundAmount()), FONT_DOUBLE_H, ALIGN_RIGHT);
                        }
                        if (mTrans.getCouponAmount() > 0) {
                            printString("优惠金额：\n", FONT_NORMAL);
                            printString(mTrans.getTransMoneyString(mTrans.getCouponAmount()), FONT_DOUBLE_H, ALIGN_RIGHT);
                            printString("应收金额：\n", FONT_NORMAL);
                            printString(mTrans.getTransMoneyString(mTrans.getFinalAmount()), FONT_DOUBLE_H, ALIGN_RIGHT);
                        }
                        break;
                    case TransType.PAY_ALL_RETURN:
                        break;
                    case TransType.COUPON_MEITUAN:
                        if (StringUtil.notEmpty(mTrans.getCouponNo())) {
                            printString("承兑串码：\n", FONT_NORMAL);
                            printString(maskCardNo(maskCardNo(mTrans.getCouponNo())), FONT_DOUBLE_H, ALIGN_RIGHT);
                        }
                        if (StringUtil.notEmpty(mTrans.getCouponName())) {
                            printFullLine("券名称：", mTrans.getCouponName(), FONT_NORMAL, ' ');
                        }
                        break;
                    case TransType.COUPON_CODE:
                    case TransType.COUPON_MOBILE:
                    case TransType.COUPON_BANK:
                        if (StringUtil.notEmpty(mTrans.getCouponNo())) {
                            printString("承兑串码：\n", FONT_NORMAL);
                            printString(maskCardNo(maskCardNo(mTrans.getCouponNo())), FONT_DOUBLE_H, ALIGN_RIGHT);
                        }
                        if (StringUtil.notEmpty(mTrans.getCardNo())) {
                            // COUPON_BANK labels the number as a card; the other two coupon types
                            // label it as a phone number.
                            string s = "承兑手机号：\n";
                            if (transType == TransType.COUPON_BANK) {
                                s = "承兑卡号：\n";
                            }
                            printString(s, FONT_NORMAL);
                            printString(maskCardNo(mTrans.getCardNo()), FONT_DOUBLE_H, ALIGN_RIGHT);
                        }
                        if (StringUtil.notEmpty(mTrans.getCouponName())) {
                            printFullLine("券名称：", mTrans.getCouponName(), FONT_NORMAL, ' ');
                        }
                        if (mTrans.getCouponAmount() > 0) {
                            printString("优惠金额：\n", FONT_NORMAL);
                            printString(mTrans.getTransMoneyString(mTrans.getCouponAmount()), FONT_DOUBLE_H, ALIGN_RIGHT);
                            printString("应收金额：\n", FONT_NORMAL);
                            printString(mTrans.getTransMoneyString(mTrans.getFinalAmount()), FONT_DOUBLE_H, ALIGN_RIGHT);
                        }
                        break;
                    case TransType.PAY_ALL_CANCEL:
                        if (StringUtil.notEmpty(mTrans.getCouponNo())) {
                            printString("承兑串码：\n", FONT_NORMAL);
                            printString(maskCardNo(maskCardNo(mTrans.getCouponNo())), FONT_DOUBLE_H, ALIGN_RIGHT);
                        }
                        printFullLine("原参考号：", mTrans.getOrigRefNo(), FONT_NORMAL, ' ');
                        break;
                    case TransType.RETURN:
                        if (StringUtil.notEmpty(mTrans.getCouponNo())) {
                            printString("承兑串码：\n", FONT_NORMAL);
                            printString(maskCardNo(maskCardNo(mTrans.getCouponNo())), FONT_DOUBLE_H, ALIGN_RIGHT);
                        }
                        printFullLine("原参考号：", mTrans.getOrigRefNo(), FONT_NORMAL, ' ');
                        printFullLine("原交易时间：", mTrans.getOrigDate(), FONT_NORMAL, ' ');
                        break;
                    default:
                        if (mTrans.getDiscountAmount() > 0) {
                            printString("优惠金额：\n", FONT_NORMAL);
                            printString(mTrans.getTransMoneyString(mTrans.getDiscountAmount()), FONT_DOUBLE_H, ALIGN_RIGHT);
                            printString("实收金额：\n", FONT_NORMAL);
                            printString(mTrans.getTransMoneyString(mTrans.getRealAmount()), FONT_DOUBLE_H, ALIGN_RIGHT);
                        }
                        break;
                }

                printCenteredLine("--", FONT_NORMAL, '-');
                // The order number is printed as text and, when images are enabled, as a 380 x 94
                // Code 128 barcode that printBitmap centers with a 2-dot offset. The bitmap is
                // disposed here because printBitmap disposes only its own scaled copy.
                if (StringUtil.notEmpty(mTrans.getPayBill())) {
                    string paybill = mTrans.getPayBill();
                    printFullLine("订单号：", paybill, FONT_NORMAL, ' ');
                    if (mBoolPrintImage) {
                        Bitmap bmpCode = ImageUtil.CreateBarCodeBitmapWithoutContent(BarcodeFormat.CODE_128,
                                paybill, 380, 94);
                        printBitmap(bmpCode, ALIGN_CENTER);
                        bmpCode.Dispose();
                    }
                }

                printString("备注：\n", FONT_NORMAL);
                if (StringUtil.notEmpty(mTrans.getTransRemark())) {
                    printString(mTrans.getTransRemark() + "\n",  FONT_NORMAL);
                }

                if (StringUtil.notEmpty(mTrans.getChannelRemark())) {
                    printString(mTrans.getChannelRemark() + "\n", FONT_NORMAL);
                }

                // Only the client copy gets the advertising text and a 240 x 240 QR code.
                if (isClient) {
                    if (StringUtil.notEmpty(mTrans.getAdInfo())) {
                        printString(mTrans.getAdInfo() + "\n", FONT_NORMAL);
                    }
                    if (StringUtil.notEmpty(mTrans.getAdQrCode())) {
                        Bitmap bmpCode = ImageUtil.CreateBarCodeBitmap(BarcodeFormat.QR_CODE,
                                mTrans.getAdQrCode(), 240, 240);
                        printBitmap(bmpCode, ALIGN_CENTER);
                        bmpCode.Dispose();
                    }
                }
            }
            printFooter(isReprint, isClient);
        }

        /// <summary>
        /// Prints the shift settlement: heading, shop and terminal ids, shift serial and time span,
        /// one row per SettleData entry, then the total row. It uses mSettle, mSettleData and mUser
        /// as stored by printSettleRunnable. A null collection throws inside the worker and
        /// surfaces through CompletedWork.
        /// </summary>
        void printSettle(string title, bool isReprint)
        {
            // Double height and width leaves 16 columns, so a heading of three CJK characters (6
            // bytes) gets 5 spaces on each side.
            printCenteredLine(title, FONT_DOUBLE_H_W, ' ');
            printString("商户名称：\n", FONT_NORMAL );
            printString(mUser.getShopNamePos(), FONT_NORMAL, ALIGN_RIGHT);
            printFullLine("商户编号：", mUser.getPointId(), FONT_NORMAL, ' ');
            printFullLine("终端编号：", mUser.getPosId(), FONT_NORMAL, ' ');
            printCenteredLine("--", FONT_NORMAL, '-');
            printFullLine("班次：", mSettle.serial, FONT_NORMAL, ' ');
            printFullLine("开始时间：", mSettle.startTime, FONT_NORMAL, ' ');
            printFullLine("结束时间：", mSettle.endTime, FONT_NORMAL, ' ');
            printCenteredLine("--", FONT_NORMAL, '-');

            // The right-hand header spans 13 columns, the same width as each row's "{0,4}{1, 9}"
            // format, which right-aligns the count in 4 columns and the total in 9.
            printFullLine("交易类型", "笔数     金额", FONT_NORMAL, ' ');
            printString(" \n", FONT_NORMAL );
            foreach (SettleData sd in mSettleData)
            {
                printFullLine(sd.transName, String.Format("{0,4}{1, 9}", sd.count , sd.total), FONT_NORMAL, ' ');
            }
            printString(" \n", FONT_NORMAL );
            printFullLine("合计", String.Format("{0,4}{1, 9}", mSettle.totalCount, mSettle.total), FONT_NORMAL, ' ');
            printString(" \n", FONT_NORMAL );
            printCenteredLine("X--------X", FONT_NORMAL, '-');
            printString(" \n \n \n \n", FONT_NORMAL );
        }

    }
}
