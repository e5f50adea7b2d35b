/*
 * Sequential-layout struct of five 32-bit integer fields, kept in declaration order for unmanaged
 * calls.
 */
using System.Runtime.InteropServices;

namespace SolveLia
{
    [StructLayout(LayoutKind.Sequential)]
    public struct OVERLAPPED
    {
        private int Internal;
        private int InternalHigh;
        private int Offset;
        private int OffSetHigh;
        private int hEvent;
    }
   

}
