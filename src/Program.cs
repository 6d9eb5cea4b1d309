/*
 * Starts the application with MainForm. When run from a bin\release or bin\debug folder, it first
 * appends a folder four levels up, plus Adjstuf.dll\Release, to PATH so the native DLL can be
 * found.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Adjstuf
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // if debug file, for easier debugging.
                string currLCase = Environment.CurrentDirectory;
                // Normalised to backslashes and lower case, so either separator and any letter
                // case match.
                currLCase = currLCase.Trim().Replace("/", @"\").ToLower();
                if (currLCase.EndsWith(@"\bin\release") || currLCase.EndsWith(@"\bin\debug"))
                {
                    DirectoryInfo di = new DirectoryInfo(Environment.CurrentDirectory);
                    // From C:\work\sln\App\bin\Debug, four parents lead to C:\work. Fewer than
                    // four parents throws, and the catch leaves PATH unchanged.
                    string dirPath = di.Parent.Parent.Parent.Parent.FullName;
                    dirPath += @"\Adjstuf.dll\Release";
                    Environment.SetEnvironmentVariable("PATH", Environment.GetEnvironmentVariable("PATH") + ";" + dirPath);
                }
            }
            catch
            {
                // ignore
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }


    }
}
