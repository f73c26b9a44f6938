/*
 * Sends text to a printer as one raw spooler job, so embosser control codes reach the device
 * unchanged. Uses the Windows spooler (winspool.drv).
 */
using System;
using System.Runtime.InteropServices;

namespace DalleRix
{
    public static class PrintHandler
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPStr)] public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)] public string pDataType;
        }

        [DllImport("winspool.drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFOA di);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

        /// <summary>
        /// Writes the text, one byte per character, as a RAW job named documentName. Nothing is
        /// sent when the printer cannot be opened.
        /// </summary>
        public static void SendStringToPrinter(string printerName, string text, string documentName)
        {
            IntPtr printer;
            if (!OpenPrinter(printerName, out printer, IntPtr.Zero))
                return;
            IntPtr bytes = Marshal.StringToCoTaskMemAnsi(text);
            try
            {
                DOCINFOA document = new DOCINFOA() { pDocName = documentName, pDataType = "RAW" };
                if (StartDocPrinter(printer, 1, document))
                {
                    int written;
                    WritePrinter(printer, bytes, text.Length, out written);
                    EndDocPrinter(printer);
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(bytes);
                ClosePrinter(printer);
            }
        }
    }
}
