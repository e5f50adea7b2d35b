/*
 * Sequential three-integer struct for unmanaged calls, plus a text alignment enum with explicit
 * values 0–2.
 */
using System.Runtime.InteropServices;

namespace SolveLia
{
    [StructLayout(LayoutKind.Sequential)]
    public struct PRINTER_DEFAULTS
    {
        public int pDatatype;
        public int pDevMode;
        public int DesiredAccess;
    }
    public enum eTextAlignMode
    { 
        Left = 0,
        Middle = 1,
        Right = 2
    }
}
