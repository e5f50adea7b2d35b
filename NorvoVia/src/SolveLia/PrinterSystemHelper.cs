using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SolveLia
{
    /// <summary>
    /// 通过 winspool.drv 把 ESC/POS 指令以 RAW 数据直接发送到指定打印机。
    /// 一次打印的指令先缓存，EndPrint 时作为一个打印作业写入。
    /// </summary>
    public class PrinterSystemHelper
    {
        #region winspool.drv
        /// <summary>
        /// Fields are marshalled in declaration order, so they must stay in the order of the native
        /// DOC_INFO_1 record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)] public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)] public string pDataType;
        }

        /// <summary>
        /// The name fields stay raw pointers because the strings live inside the buffer filled by
        /// EnumPrinters and are valid only until it is freed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct PRINTER_INFO_4
        {
            public IntPtr pPrinterName;
            public IntPtr pServerName;
            public int Attributes;
        }

        private const int PRINTER_ENUM_LOCAL = 2;
        private const int PRINTER_ENUM_CONNECTIONS = 4;

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);
        [DllImport("winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern int StartDocPrinter(IntPtr hPrinter, int level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);
        [DllImport("winspool.drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);
        [DllImport("winspool.drv", EntryPoint = "EnumPrintersA", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern bool EnumPrinters(int flags, string name, int level, IntPtr pPrinterEnum, int cbBuf, out int pcbNeeded, out int pcReturned);
        #endregion

        private static PrinterSystemHelper mInstance;
        private IntPtr mHandle = IntPtr.Zero;
        private MemoryStream mBuffer = new MemoryStream();

        /// <summary>
        /// Created on first use. Every caller shares one printer handle and one command buffer.
        /// </summary>
        public static PrinterSystemHelper GetInstance()
        {
            if (mInstance == null)
                mInstance = new PrinterSystemHelper();
            return mInstance;
        }

        public static List<string> GetPrinterList()
        {
            List<string> list = new List<string>();
            try
            {
                int needed, returned;
                int flags = PRINTER_ENUM_LOCAL | PRINTER_ENUM_CONNECTIONS;
                // This first call passes no buffer and only reports the byte count needed, so its
                // false return is ignored.
                EnumPrinters(flags, null, 4, IntPtr.Zero, 0, out needed, out returned);
                if (needed <= 0)
                    return list;
                IntPtr buf = Marshal.AllocHGlobal(needed);
                try
                {
                    if (EnumPrinters(flags, null, 4, buf, needed, out needed, out returned))
                    {
                        int size = Marshal.SizeOf(typeof(PRINTER_INFO_4));
                        // The fixed-size records sit back to back at the start of the buffer, so
                        // record i starts at buf + i * size.
                        for (int i = 0; i < returned; i++)
                        {
                            PRINTER_INFO_4 info = (PRINTER_INFO_4)Marshal.PtrToStructure(new IntPtr(buf.ToInt64() + i * size), typeof(PRINTER_INFO_4));
                            list.Add(Marshal.PtrToStringAnsi(info.pPrinterName));
                        }
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(buf);
                }
            }
            catch (Exception)
            {
            }
            // Any exception returns the names gathered before it, which may be none.
            return list;
        }

        public bool Open(string printerName)
        {
            // Any earlier handle is closed first, so reopening does not leave the old one open.
            Close();
            return OpenPrinter(printerName, out mHandle, IntPtr.Zero);
        }

        public void Close()
        {
            if (mHandle != IntPtr.Zero)
            {
                ClosePrinter(mHandle);
                mHandle = IntPtr.Zero;
            }
        }

        public void StartPrint()
        {
            // Leftover commands from an unfinished job are dropped. ESC @ then resets the
            // printer's modes at the start of each job.
            mBuffer.SetLength(0);
            SendCommand(new byte[] { 0x1b, 0x40 });
        }

        public bool EndPrint()
        {
            // The buffer is emptied before sending, so the data of a failed job is never resent
            // with the next one.
            byte[] data = mBuffer.ToArray();
            mBuffer.SetLength(0);
            DOCINFOA di = new DOCINFOA();
            di.pDocName = "Receipt";
            di.pDataType = "RAW";
            int written = 0;
            // With no open handle nothing is sent and written stays 0. An empty job then reports
            // true and any other job reports false.
            if (mHandle != IntPtr.Zero && StartDocPrinter(mHandle, 1, di) > 0)
            {
                if (StartPagePrinter(mHandle))
                {
                    WritePrinter(mHandle, data, data.Length, out written);
                    EndPagePrinter(mHandle);
                }
                EndDocPrinter(mHandle);
            }
            // True only when one WritePrinter call accepted every byte.
            return written == data.Length;
        }

        public void SendCommand(byte[] command)
        {
            mBuffer.Write(command, 0, command.Length);
        }

        public void SetAlignMode(eTextAlignMode mode)
        {
            SendCommand(new byte[] { 0x1b, 0x61, (byte)mode });
        }

        public void SetBold(bool bold)
        {
            SendCommand(new byte[] { 0x1b, 0x45, (byte)(bold ? 1 : 0) });
        }

        // 1 正常，2 倍高
        public void SetFontSize(int size)
        {
            // Any size above 1 selects double height, so 3 or more also gives double height.
            SendCommand(new byte[] { 0x1d, 0x21, (byte)(size > 1 ? 0x01 : 0x00) });
        }

        public void SetCompactFont()
        {
            SendCommand(new byte[] { 0x1b, 0x4d, 1 });
        }

        public void SetCompactFontCancel()
        {
            SendCommand(new byte[] { 0x1b, 0x4d, 0 });
        }

        public void EnlargeFont(int n)
        {
            // n is sent as given, and only its low 8 bits survive the cast.
            SendCommand(new byte[] { 0x1d, 0x21, (byte)n });
        }

        public void PrintText(string text)
        {
            // Text goes out as GBK bytes with no line feed added.
            SendCommand(Encoding.GetEncoding("GBK").GetBytes(text));
        }

        public void SetLineSpace(int n)
        {
            SendCommand(new byte[] { 0x1b, 0x33, (byte)n });
        }

        public void SetLeft(int dots)
        {
            // The dot count is sent low byte first. Example: 300 gives 44 then 1. Values of 65536
            // and above wrap.
            SendCommand(new byte[] { 0x1d, 0x4c, (byte)(dots % 256), (byte)(dots / 256) });
        }

        public void Feed(int lines)
        {
            // Line counts above 255 wrap, because only the low byte is sent.
            SendCommand(new byte[] { 0x1b, 0x64, (byte)lines });
        }
    }
}
