/*
 * Drives a printer through the PrinterSystemHelper singleton. Each job opens the printer by name
 * in printing(), sends text with alignment and font settings or raster bitmaps, and then ends and
 * closes the printer in printFinish(). isPrinterConnected returns true without asking the device,
 * so the base-class runnables never stop at their connection check.
 */
using System.Drawing;
using NorvoVia.Sdk.Util;

namespace SolveLia
{
    public class PrinterSystem : PrinterAbstract
    {
        PrinterSystemHelper mPrinter;
        string mPrinterName;

        public PrinterSystem(string printerName)
        {
            mPrinter = PrinterSystemHelper.GetInstance();
            mPrinterName = printerName;
        }

        public override void close()
        {
            mPrinter.Close();
        }
        public override bool isPrinterConnected()
        {
            return true;
        }

        public override void printing()
        {
            mPrinter.Open(mPrinterName);
            mPrinter.StartPrint();
        }

        public override void printFinish()
        {
            mPrinter.EndPrint();
            mPrinter.Close();
        }

        /// <summary>
        /// Applies alignment and font, prints, then resets size, bold and compact mode so the next
        /// call starts from the normal font. An unknown fAlign keeps whatever alignment the
        /// previous call set.
        /// </summary>
        public override void printString(string content, int fType, int fAlign)
        {

            switch (fAlign)
            {
                case ALIGN_LEFT:
                    mPrinter.SetAlignMode(eTextAlignMode.Left);
                    break;
                case ALIGN_RIGHT:
                    mPrinter.SetAlignMode(eTextAlignMode.Right);
                    break;
                case ALIGN_CENTER:
                    mPrinter.SetAlignMode(eTextAlignMode.Middle);
                    break;
            }

            mPrinter.SetBold(false);
            switch (fType)
            {
                case FONT_NORMAL:
                    mPrinter.SetFontSize(1);
                    break;
                case FONT_COMPACT:
                    mPrinter.SetBold(false);
                    mPrinter.SetCompactFont();
                    break;
                case FONT_DOUBLE_H:
                    mPrinter.SetFontSize(2);
                    break;
                case FONT_DOUBLE_H_W:
                    mPrinter.EnlargeFont(17);
                    break;
            }

            mPrinter.PrintText(content);

            mPrinter.SetFontSize(1);
            mPrinter.SetBold(false);
            mPrinter.SetCompactFontCancel();
        }

        /// <summary>
        /// Sends the image as ESC * mode 33 bands of 24 dots. head carries the column count as a
        /// low byte then a high byte, so 380 columns give 124 and 1. Each column is three bytes
        /// with the top dot in the high bit, and a dot prints when alpha exceeds 100 and luminance
        /// is below 200. A 94-dot-high image needs 4 bands.
        /// </summary>
        public override void printBitmap(Bitmap bmp, int align)
        {
            // Zero line spacing lets consecutive bands touch; spacing 30 is restored at the end.
            mPrinter.SetLineSpace(0);

            Bitmap source = bmp;
            int width = bmp.Width;
            int height = bmp.Height;
            // Images wider than 384 dots are scaled down; only that scaled copy is disposed at the
            // end, never the caller's bitmap.
            if (width > Const_MaxImageLength) {
                bmp = ImageUtil.ZoomBitmap(bmp, (float)Const_MaxImageLength / width);
                width = bmp.Width;
                height = bmp.Height;
            }

            byte[] data = new byte[3];
            byte[] head = new byte[] { 0x1b, 0x2a, 33, 0x00, 0x00 };

            head[3] = (byte)(width % 256);
            head[4] = (byte)(width / 256);
            int left = getPaddingLeft(width, align);

            int p = (height % 24 == 0

            ? height / 24
            : height / 24 + 1);
            for (int i = 0; i < p; i++)
            {
                mPrinter.SetLeft(left);
                mPrinter.SendCommand(head);
                for (int j = 0; j < width; j++)
                {
                    for (int k = 0; k < 24; k++)
                    {
                        if (i * 24 + k < height)
                        {
                            Color c = bmp.GetPixel(j, i * 24 + k);
                            int alpha = c.A;
                            int mid = (int)(c.R * 0.299 + c.G * 0.587 + c.B * 0.114);
                            if (alpha > 100 && mid < 200)
                                data[k / 8] += (byte)(0x80 >> (k % 8));
                        }
                    }
                    mPrinter.SendCommand(data);
                    // The bits were added with +=, so the buffer is cleared after each column.
                    data[0] = 0x00;
                    data[1] = 0x00;
                    data[2] = 0x00;
                }
                mPrinter.Feed(1);
            }

            mPrinter.SetLeft(0);
            mPrinter.SetLineSpace(30);
            if (bmp != source)
                bmp.Dispose();
        }
    }
}
