/*
 * Exercises the Control, Setting and Utility calls with xUnit against a scanner whose input is a
 * text file named by the BTSCAN_INPUT environment variable. Each line of that file is one code,
 * written as a number, a space and the data, and the tests show that number coming back as the
 * symbology. The Scan helper writes those lines, enables the scanner and fires the soft trigger,
 * after which the read tests pull results in file order. Property tests pass int values through
 * unmanaged memory, and the config and OCR format tests round-trip state through temporary files.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

// The scanner stand-in keeps one device state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Syrivo.ScanLib.Tests
{
    public class ScanLibTests
    {
        #region Helpers

        // Lays the codes in front of the scanner (the file BTSCAN_INPUT names), enables it and pulls the soft trigger.
        private static int Scan(params string[] codes)
        {
            // WriteAllLines replaces the whole file each time, so a test sees only its own codes;
            // called with no codes it leaves an empty file, which makes the trigger fail.
            File.WriteAllLines(Environment.GetEnvironmentVariable("BTSCAN_INPUT"), codes);
            Control.btScanEnable();
            // The enable result is dropped; only the trigger result goes back to the caller.
            return Control.btScanSoftTrigger(1);
        }

        private static int SetProperty(UInt32 id, int value)
        {
            // Four bytes of unmanaged memory carry the value and are freed right after the call,
            // so the library may use the pointer only during btScanSetProperty.
            IntPtr prop = Marshal.AllocHGlobal(sizeof(int));
            Marshal.WriteInt32(prop, value);
            int result = Setting.btScanSetProperty(id, prop);
            Marshal.FreeHGlobal(prop);
            return result;
        }

        private static int GetProperty(UInt32 id)
        {
            IntPtr prop = Marshal.AllocHGlobal(sizeof(int));
            Assert.Equal(0, Setting.btScanGetProperty(id, prop));
            // The value is read before the memory is freed; the library wrote it there during
            // btScanGetProperty.
            int value = Marshal.ReadInt32(prop);
            Marshal.FreeHGlobal(prop);
            return value;
        }

        #endregion

        #region Setting

        [Fact]
        public void PropertySetIsReadBack()
        {
            Assert.Equal(0, SetProperty(0x101, 42));
            Assert.Equal(42, GetProperty(0x101));
        }

        [Fact]
        public void ConfigLoadRestoresSavedProperties()
        {
            StringBuilder file = new(Path.GetTempFileName());
            SetProperty(0x102, 7);
            // Saving 7, then setting 9 and loading, checks that loading overwrites the live value:
            // the read-back must be 7, not 9.
            Assert.Equal(0, Setting.btScanSaveConfig(file, 1));
            SetProperty(0x102, 9);
            Assert.Equal(0, Setting.btScanLoadConfig(file));
            Assert.Equal(7, GetProperty(0x102));
            File.Delete(file.ToString());
        }

        [Fact]
        public void OcrConfigLoadRestoresRegisteredFormats()
        {
            string saved = Path.GetTempFileName(), again = Path.GetTempFileName();
            Assert.Equal(0, Setting.btScanRegisterFormat(3, 1, new StringBuilder("A999"), 1, 2));
            Assert.Equal(0, Setting.btScanSaveOCRConfig(new StringBuilder(saved), 1));
            // Registering slot 3 again with Z changes the state after the save, so the later load
            // has something to undo; this call's result is not checked.
            Setting.btScanRegisterFormat(3, 0, new StringBuilder("Z"), 0, 0);
            Assert.Equal(0, Setting.btScanLoadOCRConfig(new StringBuilder(saved)));
            Assert.Equal(0, Setting.btScanSaveOCRConfig(new StringBuilder(again), 1));
            Assert.Contains("A999", File.ReadAllText(saved));
            // A second save after the load must match the first file byte for byte, which shows
            // the load restored the whole registered state, not just the A999 entry.
            Assert.Equal(File.ReadAllText(saved), File.ReadAllText(again));
            File.Delete(saved);
            File.Delete(again);
        }

        #endregion

        #region Control

        [Fact]
        public void DisabledScannerDoesNotRead()
        {
            Assert.Equal(0, Scan("1 A"));
            Assert.Equal(0, Control.btScanDisable());
            // The input file still holds 1 A, so the trigger fails only because the scanner is
            // disabled, and it succeeds again once the scanner is re-enabled.
            Assert.NotEqual(0, Control.btScanSoftTrigger(1));
            Assert.Equal(0, Control.btScanEnable());
            Assert.Equal(0, Control.btScanSoftTrigger(1));
        }

        [Fact]
        public void MarkerAndLedAreSet()
        {
            Assert.Equal(0, Control.btScanMarker(1, 1));
        }

        [Fact]
        public void SoftTriggerReadsEveryResult()
        {
            string[] data = { "4901234567894", "CODE-128", "QR DATA 3" };
            Assert.Equal(0, Scan("2 " + data[0], "8 " + data[1], "12 " + data[2]));
            Assert.Equal(3, Control.btScanGetResultCount());
            LibDef.BT_SCAN_REPORT report = new();
            LibDef.BT_SCAN_QR_REPORT qrReport = new();
            for (UInt32 i = 0; i < 3; i++)
            {
                // Sizing the buffer with btScanGetDataSize leaves no spare bytes, so the ASCII
                // text must equal the data exactly, with no trailing terminator.
                byte[] code = new byte[Control.btScanGetDataSize(i)];
                byte[] again = new byte[code.Length];
                Assert.Equal(0, Control.btScanGetData(i, code, ref report));
                // The overload that also takes a QR report must hand back the same bytes as the
                // plain one.
                Assert.Equal(0, Control.btScanGetData(i, again, ref report, ref qrReport));
                Assert.Equal(data[i], Encoding.ASCII.GetString(code));
                Assert.Equal(code, again);
            }
        }

        [Fact]
        public void DecodedStringIsTheFirstResultWithItsSymbology()
        {
            // Two codes are read, but btScanGetString returns only the first, and symbol takes
            // that code's leading 8.
            Scan("8 FIRST", "2 SECOND");
            byte[] code = new byte[Control.btScanGetStringSize()];
            UInt16 symbol = 0;
            Assert.Equal(0, Control.btScanGetString(code, ref symbol));
            Assert.Equal("FIRST", Encoding.ASCII.GetString(code));
            Assert.Equal(8, symbol);
        }

        [Fact]
        public void OcrReadFillsTheImageOnlyWhenGiven()
        {
            // Two lines are scanned, but ocrData receives only the first in both calls below.
            Scan("1 P<UTOERIKSSON", "1 L898902C3");
            LibDef.BT_SCAN_OCR_REPORT report = new();
            // Nonzero starting values let the asserts show that the call overwrote ImageRotate
            // with 0; count is set but not checked.
            LibDef.BT_SCAN_OCR_REPORT_IMAGE image = new() { count = 5, ImageRotate = 90 };
            Assert.Equal(0, Control.btScanGetOCRData(ref report, ref image));
            Assert.Equal("P<UTOERIKSSON", report.ocrData);
            Assert.Equal(0u, image.ImageRotate);

            // With a null nullable image, the call still fills the report and leaves the image
            // null.
            LibDef.BT_SCAN_OCR_REPORT_IMAGE? noImage = null;
            report = new();
            Assert.Equal(0, Control.btScanGetOCRData(ref report, ref noImage));
            Assert.Equal("P<UTOERIKSSON", report.ocrData);
            Assert.Null(noImage);
        }

        [Fact]
        public void OcrReadWithPassportFillsWhatIsGiven()
        {
            Scan("1 I<UTOD231458907");
            LibDef.BT_SCAN_OCR_REPORT2 report = new();
            LibDef.BT_SCAN_OCR_REPORT_IMAGE2? image = new LibDef.BT_SCAN_OCR_REPORT_IMAGE2 { ImageRotate = 90 };
            LibDef.BT_SCAN_OCR_REPORT_PASSPORT? passport = null;
            // btScanGetOCRData2 fills only the optional parts that are given: the image, set to
            // rotate 90, comes back 0 while the passport stays null; the second call swaps which
            // one is given.
            Assert.Equal(0, Control.btScanGetOCRData2(ref report, ref image, ref passport));
            Assert.Equal("I<UTOD231458907", report.ocrData);
            Assert.Equal(0u, image.Value.ImageRotate);
            Assert.Null(passport);

            image = null;
            passport = new LibDef.BT_SCAN_OCR_REPORT_PASSPORT { sex = 1 };
            report = new();
            Assert.Equal(0, Control.btScanGetOCRData2(ref report, ref image, ref passport));
            Assert.Equal("I<UTOD231458907", report.ocrData);
            Assert.Null(image);
            Assert.Equal(0, passport.Value.sex);
        }

        [Fact]
        public void OcrMultiStringReadsEveryLine()
        {
            Scan("1 LINE ONE", "1 LINE TWO");
            LibDef.BT_SCAN_OCR_REPORT_MULTI_STR report = new();
            LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR image = new() { ImageRotate = 90 };
            Assert.Equal(0, Control.btScanGetOCRDataMultiStr(ref report, ref image));
            // Unlike btScanGetOCRData, this call joins every line into one string with a newline
            // between lines.
            Assert.Equal("LINE ONE\nLINE TWO", report.ocrData);
            Assert.Equal(0u, image.ImageRotate);

            LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR? noImage = null;
            report = new();
            Assert.Equal(0, Control.btScanGetOCRDataMultiStr(ref report, ref noImage));
            Assert.Equal("LINE ONE\nLINE TWO", report.ocrData);
            Assert.Null(noImage);
        }

        [Fact]
        public void OcrDateChoiceIsRead()
        {
            Scan("1 2026-12-10");
            LibDef.BT_SCAN_OCR_REPORT_DATE_CHOICE report = new();
            Assert.Equal(0, Control.btScanGetOCRDateChoice(ref report));
            Assert.Equal("2026-12-10", report.ocrData);
        }

        [Fact]
        public void FailedReadsReturnNonZeroAndLeaveTheCallersData()
        {
            // An empty input file makes the trigger fail, and every OCR read after it must fail
            // too while leaving the before values and rotation 90 as the caller set them.
            Assert.NotEqual(0, Scan());
            LibDef.BT_SCAN_OCR_REPORT report = new() { ocrData = "before" };
            LibDef.BT_SCAN_OCR_REPORT_IMAGE image = new() { ImageRotate = 90 };
            Assert.NotEqual(0, Control.btScanGetOCRData(ref report, ref image));
            Assert.Equal("before", report.ocrData);
            Assert.Equal(90u, image.ImageRotate);
            LibDef.BT_SCAN_OCR_REPORT2 report2 = new() { ocrData = "before" };
            LibDef.BT_SCAN_OCR_REPORT_IMAGE2? image2 = null;
            LibDef.BT_SCAN_OCR_REPORT_PASSPORT? passport = null;
            Assert.NotEqual(0, Control.btScanGetOCRData2(ref report2, ref image2, ref passport));
            Assert.Equal("before", report2.ocrData);
            LibDef.BT_SCAN_OCR_REPORT_MULTI_STR multi = new() { ocrData = "before" };
            LibDef.BT_SCAN_OCR_REPORT_IMAGE_MULTI_STR multiImage = new();
            Assert.NotEqual(0, Control.btScanGetOCRDataMultiStr(ref multi, ref multiImage));
            Assert.Equal("before", multi.ocrData);
            LibDef.BT_SCAN_OCR_REPORT_DATE_CHOICE date = new() { ocrData = "before" };
            Assert.NotEqual(0, Control.btScanGetOCRDateChoice(ref date));
            Assert.Equal("before", date.ocrData);

            Scan("1 A");
            byte[] code = { 9 };
            LibDef.BT_SCAN_REPORT scanReport = new();
            // With one result at index 0, index 1 is out of range: its size is negative, and the
            // read fails without touching the buffer's 9.
            Assert.True(Control.btScanGetDataSize(1) < 0);
            Assert.NotEqual(0, Control.btScanGetData(1, code, ref scanReport));
            Assert.Equal(9, code[0]);
        }

        #endregion

        #region Utility

        [Fact]
        public void VersionsOfCoreAndWrapper()
        {
            StringBuilder core = new();
            Assert.Equal(0, Utility.btGetScanLibCoreVersion(core));
            Assert.NotEqual("", core.ToString());
            StringBuilder wrap = new();
            Assert.Equal(0, Utility.btGetScanLibWrapVersion(ref wrap));
            // The wrapper version is the managed assembly's own version in Version.ToString form.
            Assert.Equal(typeof(Utility).Assembly.GetName().Version.ToString(), wrap.ToString());
        }

        [Fact]
        public void VersionsWithoutAStringBuilderFail()
        {
            StringBuilder none = null;
            Assert.NotEqual(0, Utility.btGetScanLibCoreVersion(none));
            // The wrapper call reports a null builder with exactly -1, while the core call only
            // has to return nonzero.
            Assert.Equal(-1, Utility.btGetScanLibWrapVersion(ref none));
        }

        [Fact]
        public void CheckCodeAcceptsACodeAndRefusesAnEmptyOne()
        {
            // Codes go in as NUL-terminated ASCII; a lone zero byte is an empty code and must be
            // refused.
            Assert.Equal(0, Utility.btScanCheckCode(2, Encoding.ASCII.GetBytes("4901234567894\0")));
            Assert.NotEqual(0, Utility.btScanCheckCode(2, new byte[1]));
        }

        [Fact]
        public void PrintStringIsSent()
        {
            Assert.Equal(0, Utility.btScanPrintString(new StringBuilder("printed by PrintStringIsSent"), '\n', 0));
        }

        [Fact]
        public void ImageShotWritesAPicture()
        {
            // A fresh Guid name means the file did not exist before, so a nonzero length proves
            // btImageShot wrote it.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pgm");
            Assert.Equal(0, Utility.btImageShot(new StringBuilder(file), 0, 0, 1));
            Assert.True(new FileInfo(file).Length > 0);
            File.Delete(file);
        }

        [Fact]
        public void ImageLiveHandsBackAFrame()
        {
            IntPtr bitmap = IntPtr.Zero;
            // Starting from IntPtr.Zero, a nonzero handle afterwards shows the call wrote one.
            Assert.Equal(0, Utility.btImageLive(ref bitmap, IntPtr.Zero));
            Assert.NotEqual(IntPtr.Zero, bitmap);
        }

        [Fact]
        public void ScanServiceOnAndOff()
        {
            // Starting at -1 means a read of 1 proves the getter wrote the value. The switch-off
            // goes through btSetScanServiceEnable, and the read-back of 0 shows both setter names
            // act on the same state.
            int enable = -1;
            Assert.Equal(0, Utility.btScanSetServiceEnable(1));
            Assert.Equal(0, Utility.btScanGetServiceEnable(ref enable));
            Assert.Equal(1, enable);
            Assert.Equal(0, Utility.btSetScanServiceEnable(0));
            Assert.Equal(0, Utility.btScanGetServiceEnable(ref enable));
            Assert.Equal(0, enable);
        }

        #endregion
    }
}
