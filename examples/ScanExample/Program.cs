/*
 * Runs one scan session from start to finish. It enables the scanner and fires a single soft
 * trigger. It prints each result's bytes as UTF-8, then the decoded string with its symbology,
 * then the core and wrapper versions, and finally disables the scanner. Every call returns an int
 * where zero means success: a failed enable ends the program at once, while a failed trigger skips
 * only the reading of results. Each buffer is sized by asking the library for the length first, so
 * each size call comes before its matching data call.
 */
using System;
using System.Text;

namespace Syrivo.ScanLib.Example
{
    // Scans what lies in front of the scanner and prints every result, the decoded string and the versions.
    class Program
    {
        static int Main()
        {
            int result = 0;

            result = Control.btScanEnable();
            if (result != 0)
            {
                Console.WriteLine("btScanEnable failed: " + result);
                return result;
            }

            result = Control.btScanSoftTrigger(1);
            if (result != 0)
            {
                Console.WriteLine("btScanSoftTrigger failed: " + result);
            }
            else
            {
                int count = Control.btScanGetResultCount();
                Console.WriteLine("results: " + count);

                LibDef.BT_SCAN_REPORT report = new LibDef.BT_SCAN_REPORT();
                // count is an int and i a UInt32, so C# compares them as long values; a negative
                // count from the library runs the loop zero times.
                for (UInt32 i = 0; i < count; i++)
                {
                    byte[] codeData = new byte[Control.btScanGetDataSize(i)];
                    result = Control.btScanGetData(i, codeData, ref report);
                    Console.WriteLine(result == 0 ? i + ": " + Encoding.UTF8.GetString(codeData) : "btScanGetData failed: " + result);
                }

                UInt16 symbol = 0;
                byte[] decoded = new byte[Control.btScanGetStringSize()];
                result = Control.btScanGetString(decoded, ref symbol);
                Console.WriteLine(result == 0 ? "decoded: " + Encoding.UTF8.GetString(decoded) + " (symbology " + symbol + ")" : "btScanGetString failed: " + result);
            }

            StringBuilder version = new StringBuilder(64);
            int versionResult = Utility.btGetScanLibCoreVersion(version);
            Console.WriteLine(versionResult == 0 ? "core version: " + version : "btGetScanLibCoreVersion failed: " + versionResult);
            versionResult = Utility.btGetScanLibWrapVersion(ref version);
            Console.WriteLine(versionResult == 0 ? "wrapper version: " + version : "btGetScanLibWrapVersion failed: " + versionResult);

            int disableResult = Control.btScanDisable();
            if (disableResult != 0)
            {
                Console.WriteLine("btScanDisable failed: " + disableResult);
            }

            // The exit code is the last scan-side result, from the trigger or from
            // btScanGetString; the version and disable results are only printed.
            return result;
        }
    }
}
