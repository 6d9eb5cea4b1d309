/*
 * Wraps three cdecl exports of the native Adjstuf.dll (Run, Stop and Keystroke) as static methods.
 * MainForm calls Run once its listener exists and Stop when it closes. Keys from MainForm.SendKey,
 * the dialogs and log replay reach the native program through Keystroke.
 */
using System.Runtime.InteropServices;

namespace Adjstuf
{
    public struct Border
    {
        public string Vertical;        // ║
        public string Horizontal;      // ══
        public string BottomLeftCorner;       // ╚
        public string TopLeftCorner;  // ╔
        public string TopRightCorner; // ╗
        public string BottomRightCorner;     // ╝
    }

    class ExternalApp
    {
        [DllImport("Adjstuf.dll", EntryPoint = "Run", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdjstufDll_Run();
        public static void Run()
        {
            AdjstufDll_Run();
        }

        [DllImport("Adjstuf.dll", EntryPoint = "Stop", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdjstufDll_Stop();
        public static void Stop()
        {
            AdjstufDll_Stop();
        }

        [DllImport("Adjstuf.dll", EntryPoint = "Keystroke", CallingConvention = CallingConvention.Cdecl)]
        static extern void AdjstufDll_Keystroke(int key);
        /// <summary>
        /// Codes follow MainForm.SendKey: a character by its code, other keys by 256 plus a scan
        /// code, such as 328 for Up.
        /// </summary>
        public static void Keystroke(int key)
        {
            AdjstufDll_Keystroke(key);
        }
    }
}
