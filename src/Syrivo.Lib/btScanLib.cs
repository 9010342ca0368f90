/*
 * Exposes the native btScanLib.dll scanner library to .NET through three static classes: Setting
 * for properties, config files and format registration, Control for scanning and fetching decode
 * and OCR results, and Utility for versions, code checks, string output, image capture and the
 * service switch. Every public method forwards to a private DllImport binding and returns the
 * native int unchanged; none of them check or change that status. Methods that return structs
 * allocate unmanaged CoTaskMem buffers sized by Marshal.SizeOf and pass the native call raw
 * pointers. They copy the buffers back into the caller's ref arguments only when the status is 0,
 * and they free the buffers on both outcomes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace Syrivo.ScanLib
{
    /// <summary>
    /// Static pass-through wrappers for configuration calls; no state is kept between calls, so any
    /// ordering rules live inside the native library.
    /// </summary>
    public class Setting
    {
        #region DLL Function

        /// <summary>
        /// prop is a raw pointer the caller allocates and owns; its layout depends on id, and the
        /// wrapper neither reads nor frees it.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btScanSetProperty", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanSetProperty(uint id, IntPtr prop);

        [DllImport("btScanLib.dll", EntryPoint = "btScanGetProperty", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetProperty(uint id, IntPtr prop);

        /// <summary>
        /// With CharSet.Unicode a StringBuilder goes to native code as a wide-character buffer; its
        /// Capacity bounds what native code can write back.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btScanLoadConfig", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanLoadConfig(StringBuilder filename);

        /// <summary>
        /// overwrite is a plain int passed through untouched, so any nonzero/zero meaning is
        /// decided natively.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btScanSaveConfig", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanSaveConfig(StringBuilder filename, int overwrite);

        [DllImport("btScanLib.dll", EntryPoint = "btScanLoadOCRConfig", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanLoadOCRConfig(StringBuilder filename);

        [DllImport("btScanLib.dll", EntryPoint = "btScanSaveOCRConfig", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanSaveOCRConfig(StringBuilder filename, int overwrite);

        /// <summary>
        /// The margins and format number go across as 16-bit values, so callers must fit them in
        /// UInt16 (0 to 65535) before calling.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btScanRegisterFormat", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanRegisterFormat(UInt16 FormatNumber, UInt16 valid, StringBuilder target, UInt16 LMargin, UInt16 RMargin);

        #endregion

        #region Function Wrapper

        /// <summary>
        /// Same-named public wrapper; the result is whatever the native function returns.
        /// </summary>
        public static int btScanSetProperty(UInt32 id, IntPtr prop)
        {
            int result = 0;

            result = NATIVE_btScanSetProperty(id, prop);

            return result;
        }
        public static int btScanGetProperty(UInt32 id, IntPtr prop)
        {
            int result = 0;

            result = NATIVE_btScanGetProperty(id, prop);

            return result;
        }
        public static int btScanLoadConfig(StringBuilder filename)
        {
            int result = 0;

            result = NATIVE_btScanLoadConfig(filename);

            return result;
        }
        public static int btScanSaveConfig(StringBuilder filename, int overwrite)
        {
            int result = 0;

            result = NATIVE_btScanSaveConfig(filename, overwrite);

            return result;
        }
        public static int btScanLoadOCRConfig(StringBuilder filename)
        {
            int result = 0;

            result = NATIVE_btScanLoadOCRConfig(filename);

            return result;
        }
        public static int btScanSaveOCRConfig(StringBuilder filename, int overwrite)
        {
            int result = 0;

            result = NATIVE_btScanSaveOCRConfig(filename, overwrite);

            return result;
        }
        public static int btScanRegisterFormat(UInt16 FormatNumber, UInt16 valid, StringBuilder target, UInt16 LMargin, UInt16 RMargin)
        {
            int result = 0;

            result = NATIVE_btScanRegisterFormat(FormatNumber, valid, target, LMargin, RMargin);

            return result;
        }
        #endregion
    }

    /// <summary>
    /// Static wrappers for scanning and result retrieval; the struct-returning members manage
    /// unmanaged buffers so callers only deal with managed structs.
    /// </summary>
    public class Control
    {
        #region DLL Function

        [DllImport("btScanLib.dll", EntryPoint = "btScanEnable", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanEnable();

        [DllImport("btScanLib.dll", EntryPoint = "btScanDisable", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanDisable();

        [DllImport("btScanLib.dll", EntryPoint = "btScanMarker", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanMarker(int marker, int led);

        [DllImport("btScanLib.dll", EntryPoint = "btScanSoftTrigger", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanSoftTrigger(int trigger);

        /// <summary>
        /// Returns the native result count as an int with no interpretation on the managed side.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btScanGetResultCount", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetResultCount();

        /// <summary>
        /// index is forwarded as is; range checking, if any, happens natively.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btScanGetDataSize", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetDataSize(UInt32 index);

        /// <summary>
        /// Binds btScanGetData with four arguments, the last being a pointer to a QR report buffer.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btScanGetData", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetData(UInt32 index, byte[] codeData, IntPtr report, IntPtr qr_report);

        /// <summary>
        /// Same native entry point as above bound with only three arguments, so no QR report
        /// pointer is passed.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btScanGetData", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetData2(UInt32 index, byte[] codeData, IntPtr report);
        [DllImport("btScanLib.dll", EntryPoint = "btScanGetStringSize", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetStringSize();

        /// <summary>
        /// symbol is passed by reference, so native code can write a value back into the caller's
        /// variable.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btScanGetString", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetString(byte[] codeData, ref UInt16 symbol);

        [DllImport("btScanLib.dll", EntryPoint = "btScanGetOCRData", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetOCRData(IntPtr report, IntPtr image);
        /// <summary>
        /// Variant entry point that takes an extra third pointer for a passport report buffer.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btScanGetOCRData2", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetOCRData2(IntPtr report, IntPtr image,IntPtr passport);

        [DllImport("btScanLib.dll", EntryPoint = "btScanGetOCRDataMultiStr", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetOCRDataMultiStr(IntPtr report, IntPtr image);

        [DllImport("btScanLib.dll", EntryPoint = "btScanGetOCRDateChoice", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetOCRDateChoice(IntPtr report);
        #endregion

        #region Function Wrapper

        /// <summary>
        /// start to scan decode barcode. 
        /// </summary>
        public static int btScanEnable()
        {
            int result = 0;

            result = NATIVE_btScanEnable();

            return result;
        }
        public static int btScanDisable()
        {
            int result = 0;

            result = NATIVE_btScanDisable();

            return result;
        }
        public static int btScanMarker(int marker, int led)
        {
            int result = 0;

            result = NATIVE_btScanMarker(marker, led);

            return result;
        }
        /// <summary>
        /// trigger is passed through unchanged as an int.
        /// </summary>
        public static int btScanSoftTrigger(int trigger)
        {
            int result = 0;

            result = NATIVE_btScanSoftTrigger(trigger);

            return result;
        }
        public static int btScanGetResultCount()
        {
            int result = 0;

            result = NATIVE_btScanGetResultCount();
            
            return result;
        }
        public static int btScanGetDataSize(UInt32 index)
        {
            int result = 0;

            result = NATIVE_btScanGetDataSize(index);

            return result;
        }
        /// <summary>
        /// Fills report and qr_report for the given index: two unmanaged buffers are allocated,
        /// handed to native code, copied out on success and then freed. codeData is the caller's
        /// array passed directly, so the caller must size it.
        /// </summary>
        public static int btScanGetData(UInt32 index, byte[] codeData, ref LibDef.BT_SCAN_REPORT report, ref LibDef.BT_SCAN_QR_REPORT qr_report)
        {

            int result = 0;
            // These default instances are used only so Marshal.SizeOf can size the buffers, and as
            // targets for the copies.
            LibDef.BT_SCAN_REPORT report2 = new LibDef.BT_SCAN_REPORT();
            LibDef.BT_SCAN_QR_REPORT qr_report2 = new LibDef.BT_SCAN_QR_REPORT();
            // Set up pointer to struct

            IntPtr pReport = Marshal.AllocCoTaskMem(Marshal.SizeOf(report2));
            IntPtr pQRReport = Marshal.AllocCoTaskMem(Marshal.SizeOf(qr_report2));


            // Native code writes into pReport and pQRReport; codeData is pinned for the call and
            // written in place.
            result = NATIVE_btScanGetData(index, codeData, pReport, pQRReport);

            // On a nonzero status neither ref argument is touched, so callers keep whatever values
            // they passed in.
            if (result == 0)
            {
                // PtrToStructure makes managed copies, which is why the buffers can be freed right
                // after.
                report2 = (LibDef.BT_SCAN_REPORT)Marshal.PtrToStructure(pReport, typeof(LibDef.BT_SCAN_REPORT));
                qr_report2 = (LibDef.BT_SCAN_QR_REPORT)Marshal.PtrToStructure(pQRReport, typeof(LibDef.BT_SCAN_QR_REPORT));

                report = report2;
                qr_report = qr_report2;
            }

            // Freed after the copy-back on both the success and failure paths; nothing keeps these
            // pointers.
            Marshal.FreeCoTaskMem(pReport);
            Marshal.FreeCoTaskMem(pQRReport);

            return result;
        }

        /// <summary>
        /// Same flow as the overload above but with one buffer, using the three-argument binding so
        /// no QR report is requested.
        /// </summary>
        public static int btScanGetData(UInt32 index, byte[] codeData, ref LibDef.BT_SCAN_REPORT report)
        {

            int result = 0;
            LibDef.BT_SCAN_REPORT report2 = new LibDef.BT_SCAN_REPORT();
            // Set up pointer to struct

            IntPtr pReport = Marshal.AllocCoTaskMem(Marshal.SizeOf(report2));

            result = NATIVE_btScanGetData2(index, codeData, pReport);
            
            if (result == 0)
            {
                // Only a zero status replaces the caller's report.
                report2 = (LibDef.BT_SCAN_REPORT)Marshal.PtrToStructure(pReport, typeof(LibDef.BT_SCAN_REPORT));

                report = report2;
            }
            
            Marshal.FreeCoTaskMem(pReport);
            
            return result;
        }

        public static int btScanGetStringSize()
        {
            int result = 0;

            result = NATIVE_btScanGetStringSize();

            return result;
        }

        public static int btScanGetString(byte[] codeData, ref UInt16 symbol)
        {
            int result = 0;

            result = NATIVE_btScanGetString(codeData, ref symbol);

            return result;
        }

        /// <summary>
        /// Reads an OCR report and its image report into two freshly allocated buffers; both ref
        /// arguments are replaced only when the native call returns 0.
        /// </summary>
        public static int btScanGetOCRData(ref LibDef.BT_SCAN_OCR_REPORT report, ref LibDef.BT_SCAN_OCR_REPORT_IMAGE image)
        {

            int result = 0;
            LibDef.BT_SCAN_OCR_REPORT report2 = new LibDef.BT_SCAN_OCR_REPORT();
            LibDef.BT_SCAN_OCR_REPORT_IMAGE image2 = new LibDef.BT_SCAN_OCR_REPORT_IMAGE();
            // Set up pointer to struct

            IntPtr pReport = Marshal.AllocCoTaskMem(Marshal.SizeOf(report2));
            IntPtr pImage = Marshal.AllocCoTaskMem(Marshal.SizeOf(image2));

            // No contents are written into the buffers before this call; native code receives them
            // as allocated.
            result = NATIVE_btScanGetOCRData(pReport, pImage);

            if (result == 0)
            {
                report2 = (LibDef.BT_SCAN_OCR_REPORT)Marshal.PtrToStructure(pReport, typeof(LibDef.BT_SCAN_OCR_REPORT));
                image2 = (LibDef.BT_SCAN_OCR_REPORT_IMAGE)Marshal.PtrToStructure(pImage, typeof(LibDef.BT_SCAN_OCR_REPORT_IMAGE));

                report = report2;
                image = image2;
            }

            Marshal.FreeCoTaskMem(pReport);
            Marshal.FreeCoTaskMem(pImage);

            return result;
        }

        /// <summary>
        /// Nullable-image overload. A null image makes the image buffer carry fixed values in count
        /// and ImageRotate and suppresses copying the image back. A non-null image is read back on
        /// success, and its incoming value is not copied into the buffer.
        /// </summary>
        public static int btScanGetOCRData(ref LibDef.BT_SCAN_OCR_REPORT report, ref LibDef.BT_SCAN_OCR_REPORT_IMAGE? image)
        {

            int result = 0;
            LibDef.BT_SCAN_OCR_REPORT report2 = new LibDef.BT_SCAN_OCR_REPORT();
            LibDef.BT_SCAN_OCR_REPORT_IMAGE image2 = new LibDef.BT_SCAN_OCR_REPORT_IMAGE();
            // Set up pointer to struct

            IntPtr pReport = Marshal.AllocCoTaskMem(Marshal.SizeOf(report2));
            IntPtr pImage = Marshal.AllocCoTaskMem(Marshal.SizeOf(image2));
            // The HasValue test decides both the prefill here and the copy-back after the call, so
            // a null image stays null on return.
            if (image == null)
            {
                image2.count = 0xF5F5F5F5;
                image2.ImageRotate = 0xF5F5F5F5;
                // fDeleteOld is false because the buffer holds freshly allocated memory, not a
                // previously marshalled structure.
                Marshal.StructureToPtr(image2, pImage, false);
            }
            result = NATIVE_btScanGetOCRData(pReport, pImage);

            // The report is copied on success whether or not an image was requested.
            if (result == 0)
            {
                report2 = (LibDef.BT_SCAN_OCR_REPORT)Marshal.PtrToStructure(pReport, typeof(LibDef.BT_SCAN_OCR_REPORT));

                report = report2;

                // Skipped when the caller passed null, so the native image output is discarded and
                // the buffer is still freed below.
                if (image != null)
                {
                    image2 = (LibDef.BT_SCAN_OCR_REPORT_IMAGE)Marshal.PtrToStructure(pImage, typeof(LibDef.BT_SCAN_OCR_REPORT_IMAGE));
                    image = image2;
                }
            }

            Marshal.FreeCoTaskMem(pReport);
            Marshal.FreeCoTaskMem(pImage);

            return result;
        }

        /// <summary>
        /// Like the nullable OCR overload, but also handles an optional passport report. Null image
        /// or passport arguments get fixed prefill values in their buffers and are not copied back.
        /// The report is always copied on a zero status.
        /// </summary>
        public static int btScanGetOCRData2(ref LibDef.BT_SCAN_OCR_REPORT2 report, ref LibDef.BT_SCAN_OCR_REPORT_IMAGE2? image, ref LibDef.BT_SCAN_OCR_REPORT_PASSPORT? passport)
        {

            int result = 0;
            LibDef.BT_SCAN_OCR_REPORT2 report2 = new LibDef.BT_SCAN_OCR_REPORT2();
            LibDef.BT_SCAN_OCR_REPORT_IMAGE2 image2 = new LibDef.BT_SCAN_OCR_REPORT_IMAGE2();
            // Allocated even when passport is null, because the native call always receives a
            // passport pointer.
            LibDef.BT_SCAN_OCR_REPORT_PASSPORT passport2 = new LibDef.BT_SCAN_OCR_REPORT_PASSPORT();
            // Set up pointer to struct

            IntPtr pReport = Marshal.AllocCoTaskMem(Marshal.SizeOf(report2));
            IntPtr pImage = Marshal.AllocCoTaskMem(Marshal.SizeOf(image2));
            IntPtr pPassport = Marshal.AllocCoTaskMem(Marshal.SizeOf(passport2));
            // The image buffer is filled in only when image is null, with both fields set to the
            // same fixed value as in the other nullable overloads.
            if (image == null)
            {
                image2.count = 0xF5F5F5F5;
                image2.ImageRotate = 0xF5F5F5F5;
                Marshal.StructureToPtr(image2, pImage, false);
            }
            // A null passport writes 245 into discretionOfIssuingState and -1 into sex before the
            // call; a non-null passport leaves the buffer as allocated.
            if (passport == null)
            {
                passport2.discretionOfIssuingState = 245;
                passport2.sex = -1;
                Marshal.StructureToPtr(passport2, pPassport, false);
            }

            result = NATIVE_btScanGetOCRData2(pReport, pImage,pPassport);

            if (result == 0)
            {
                // report is replaced on every successful call; image and passport are replaced
                // only below and only if the caller supplied them.
                report2 = (LibDef.BT_SCAN_OCR_REPORT2)Marshal.PtrToStructure(pReport, typeof(LibDef.BT_SCAN_OCR_REPORT2));

                report = report2;

                // For example, image null and passport non-null on a 0 status: report and passport
                // are updated and image stays null.
                if (image != null)
                {
                    image2 = (LibDef.BT_SCAN_OCR_REPORT_IMAGE2)Marshal.PtrToStructure(pImage, typeof(LibDef.BT_SCAN_OCR_REPORT_IMAGE2));
                    image = image2;
                }
                if (passport != null)
                {
                    passport2 = (LibDef.BT_SCAN_OCR_REPORT_PASSPORT)Marshal.PtrToStructure(pPassport, typeof(LibDef.BT_SCAN_OCR_REPORT_PASSPORT));
                    passport = passport2;
                }
            }

            // All three buffers are released on both outcomes after any copies are done.
            Marshal.FreeCoTaskMem(pReport);
            Marshal.FreeCoTaskMem(pImage);
            Marshal.FreeCoTaskMem(pPassport);

            return result;
        }

        /// <summary>
        /// Non-nullable multi-string variant: both buffers are copied back on a zero status, with
        /// no prefill before the call.
        /// </summary>
        public static int btScanGetOCRDataMultiStr(ref LibDef.BT_SCAN_OCR_REPORT_MULTI_STR report, ref LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR image)
        {
            int result = 0;

            LibDef.BT_SCAN_OCR_REPORT_MULTI_STR report2 = new LibDef.BT_SCAN_OCR_REPORT_MULTI_STR();
            LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR image2 = new LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR();

            // Set up pointer to struct
            IntPtr pReport = Marshal.AllocCoTaskMem(Marshal.SizeOf(report2));
            IntPtr pImage = Marshal.AllocCoTaskMem(Marshal.SizeOf(image2));

            result = NATIVE_btScanGetOCRDataMultiStr(pReport, pImage);

            if (result == 0)
            {
                report2 = (LibDef.BT_SCAN_OCR_REPORT_MULTI_STR)Marshal.PtrToStructure(pReport, typeof(LibDef.BT_SCAN_OCR_REPORT_MULTI_STR));
                image2 = (LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR)Marshal.PtrToStructure(pImage, typeof(LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR));

                report = report2;
                image = image2;
            }

            Marshal.FreeCoTaskMem(pReport);
            Marshal.FreeCoTaskMem(pImage);

            return result;

        }
        /// <summary>
        /// Nullable multi-string variant. Only ImageRotate is prefilled when image is null, unlike
        /// the other nullable overloads, which also set count.
        /// </summary>
        public static int btScanGetOCRDataMultiStr(ref LibDef.BT_SCAN_OCR_REPORT_MULTI_STR report, ref LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR? image)
        {
            int result = 0;
            LibDef.BT_SCAN_OCR_REPORT_MULTI_STR report2 = new LibDef.BT_SCAN_OCR_REPORT_MULTI_STR();
            LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR image2 = new LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR();

            // Set up pointer to struct
            IntPtr pReport = Marshal.AllocCoTaskMem(Marshal.SizeOf(report2));
            IntPtr pImage = Marshal.AllocCoTaskMem(Marshal.SizeOf(image2));
            if (image == null)
            {
                image2.ImageRotate = 0xF5F5F5F5;
                Marshal.StructureToPtr(image2, pImage, false);
            }

            // The native call always gets both pointers; whether image is null only changes the
            // prefill and the copy-back.
            result = NATIVE_btScanGetOCRDataMultiStr(pReport, pImage);

            if (result == 0)
            {
                report2 = (LibDef.BT_SCAN_OCR_REPORT_MULTI_STR)Marshal.PtrToStructure(pReport, typeof(LibDef.BT_SCAN_OCR_REPORT_MULTI_STR));
                report = report2;

                // A null image stays null; on success only the report is replaced.
                if (image != null)
                {
                    image2 = (LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR)Marshal.PtrToStructure(pImage, typeof(LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR));
                    image = image2;
                }
            }

            Marshal.FreeCoTaskMem(pReport);
            Marshal.FreeCoTaskMem(pImage);
            return result;

        }

        /// <summary>
        /// Single-buffer version of the same pattern: allocate, call, copy back on 0, free.
        /// </summary>
        public static int btScanGetOCRDateChoice(ref LibDef.BT_SCAN_OCR_REPORT_DATE_CHOICE report)
        {
            int result = 0;

            LibDef.BT_SCAN_OCR_REPORT_DATE_CHOICE report2 = new LibDef.BT_SCAN_OCR_REPORT_DATE_CHOICE();
           
            // Set up pointer to struct

            IntPtr pReport = Marshal.AllocCoTaskMem(Marshal.SizeOf(report2));

            result = NATIVE_btScanGetOCRDateChoice(pReport);

            if (result == 0)
            {
                report2 = (LibDef.BT_SCAN_OCR_REPORT_DATE_CHOICE)Marshal.PtrToStructure(pReport, typeof(LibDef.BT_SCAN_OCR_REPORT_DATE_CHOICE));
                

                report = report2;
                
            }
            Marshal.FreeCoTaskMem(pReport);
            

            return result;
        }

        #endregion
    }

    /// <summary>
    /// Static utility wrappers; all forward straight to native code except the two version methods,
    /// which reshape the string result.
    /// </summary>
    public class Utility
    {
        #region DLL Function

        [DllImport("btScanLib.dll", EntryPoint = "btGetScanLibCoreVersion", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btGetScanLibCoreVersion(StringBuilder libVersion);

        [DllImport("btScanLib.dll", EntryPoint = "btScanCheckCode", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanCheckCode(UInt32 symbol, byte[] codeData);

        [DllImport("btScanLib.dll", EntryPoint = "btScanPrintString", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanPrintString(StringBuilder strPrint, uint addKey, int clipboard);

        [DllImport("btScanLib.dll", EntryPoint = "btImageShot", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btImageShot(StringBuilder filename, int overwrite, UInt32 format, int light);

        /// <summary>
        /// bitmap is passed by reference, so native code can replace the caller's IntPtr; screen is
        /// passed by value.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btImageLive", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btImageLive(ref IntPtr bitmap, IntPtr screen);

        [DllImport("btScanLib.dll", EntryPoint = "btScanSetServiceEnable", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanSetServiceEnable(int enable);

        /// <summary>
        /// enable is by reference so native code can write the current state into the caller's
        /// variable.
        /// </summary>
        [DllImport("btScanLib.dll", EntryPoint = "btScanGetServiceEnable", CharSet = CharSet.Unicode)]
        private static extern int NATIVE_btScanGetServiceEnable(ref int enable);

        #endregion

        #region Function Wrapper

        /// <summary>
        /// start to get core library version information. 
        /// </summary>
        public static int btGetScanLibCoreVersion(StringBuilder libver)
        {
            // libver is never handed to native code directly unless it is null; otherwise a
            // separate buffer receives the text.
            int result = 0;
            // A null StringBuilder is forwarded as is, so native code receives a null pointer.
            if (libver== null)
            {
                result = NATIVE_btGetScanLibCoreVersion(libver);
            }
            else
            {
                // The temporary buffer's capacity is libver.Capacity + 1; for example, capacity 16
                // gives 17, which limits how much native code can write.
                StringBuilder sb = new StringBuilder("", libver.Capacity + 1);
                result = NATIVE_btGetScanLibCoreVersion(sb);
                // Clearing then inserting replaces libver's contents. The StringBuilder grows if
                // the text is longer than its capacity.
                libver.Length = 0;
                libver.Insert(0, sb.ToString());
            }
            
            return result;
        }
        public static int btGetScanLibWrapVersion(ref StringBuilder libver)
        {
            int result = 0;

            try
            {
                System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
                Version myVersion = asm.GetName().Version;
                // If libver is null this throws, and the catch below turns that into -1.
                libver.Remove(0, libver.Length);
                libver.Insert(0, myVersion.ToString());
                return result;
            }
            catch
            {
                // Every exception becomes -1, so this method returns only 0 or -1.
                return -1;
            }
        }
        /// <summary>
        /// symbol and codeData go to native code untouched; the int result comes straight from the
        /// library.
        /// </summary>
        public static int btScanCheckCode(UInt32 symbol, byte[] codeData)
        {
            int result = 0;

            result = NATIVE_btScanCheckCode(symbol, codeData);

            return result;
        }
        /// <summary>
        /// addKey and clipboard are forwarded as given; their effect is decided natively.
        /// </summary>
        public static int btScanPrintString(StringBuilder strPrint, uint addKey, int clipboard)
        {
            int result = 0;

            result = NATIVE_btScanPrintString(strPrint, addKey, clipboard);

            return result;
        }
        /// <summary>
        /// format and light are passed as raw integers; filename is marshalled as a wide-character
        /// buffer.
        /// </summary>
        public static int btImageShot(StringBuilder filename, int overwrite, UInt32 format, int light)
        {
            int result = 0;

            result = NATIVE_btImageShot(filename, overwrite, format, light);

            return result;
        }
        public static int btImageLive(ref IntPtr bitmap, IntPtr screen)
        {
            int result = 0;

            result = NATIVE_btImageLive(ref bitmap, screen);

            return result;
        }
        /// <summary>
        /// Forwards enable to btScanSetServiceEnable.
        /// </summary>
        public static int btScanSetServiceEnable(int enable)
        {
            int result = 0;

            result = NATIVE_btScanSetServiceEnable(enable);

            return result;
        }
        /// <summary>
        /// Calls the same native function as btScanSetServiceEnable with the same argument, so the
        /// two public names behave identically.
        /// </summary>
        public static int btSetScanServiceEnable(int enable)
        {
            int result = 0;

            result = NATIVE_btScanSetServiceEnable(enable);

            return result;
        }
        public static int btScanGetServiceEnable(ref int enable)
        {
            int result = 0;

            result = NATIVE_btScanGetServiceEnable(ref enable);

            return result;
        }
        #endregion
    }

}
