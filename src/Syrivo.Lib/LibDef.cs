/*
 * Declares, nested in LibDef, the structs that scan and OCR calls fill in by reference. Each uses
 * sequential layout, so its fields reach native memory in declared order. CharSet.Unicode makes
 * every string field marshal as UTF-16. Each ocrData field is ByValTStr with SizeConst 256, which
 * means an inline array of 256 characters held inside the struct rather than a pointer; the
 * marshaler truncates longer text so that a terminator still fits.
 */
using System;
using System.Runtime.InteropServices;

namespace Syrivo.ScanLib
{
    public class LibDef
    {
        #region Scan Report

        /// <summary>
        /// Declared with no fields; C# gives an empty struct a size of one byte, and the shown
        /// callers pass it only by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BT_SCAN_REPORT
        {
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BT_SCAN_QR_REPORT
        {
        }

        #endregion

        #region OCR Report

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BT_SCAN_OCR_REPORT
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string ocrData;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BT_SCAN_OCR_REPORT_IMAGE
        {
            public UInt32 count;
            public UInt32 ImageRotate;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BT_SCAN_OCR_REPORT2
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string ocrData;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BT_SCAN_OCR_REPORT_IMAGE2
        {
            public UInt32 count;
            public UInt32 ImageRotate;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BT_SCAN_OCR_REPORT_PASSPORT
        {
            /// <summary>
            /// With default packing, the int after this byte is aligned to four, so three padding
            /// bytes sit between the two fields.
            /// </summary>
            public byte discretionOfIssuingState;
            public int sex;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BT_SCAN_OCR_REPORT_MULTI_STR
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string ocrData;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR
        {
            public UInt32 ImageRotate;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct BT_SCAN_OCR_REPORT_DATE_CHOICE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string ocrData;
        }

        #endregion
    }
}
