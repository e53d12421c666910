using System;
using System.IO;

namespace MacMBoxExport
{
    /// <summary>
    /// Writes the export report (SavingLog.txt, the file that "Show Report" opens) and the error log
    /// (ErrorLog.txt) in Desktop/TalsaTix/TBConverter. Safe to call from any thread; never throws.
    /// </summary>
    public static class Log
    {
        private static readonly object lockObj = new object();

        public static void WriteLog(string strMessage)
        {
            Write("SavingLog.txt", strMessage);
        }

        public static void WriteErrorLog(string strMessage)
        {
            Write("ErrorLog.txt", DateTime.Now.ToString() + strMessage);
        }

        private static void Write(string strFileName, string strMessage)
        {
            try
            {
                string strPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "/TalsaTix/TBConverter";
                lock (lockObj)
                {
                    Directory.CreateDirectory(strPath);
                    File.AppendAllText(strPath + "/" + strFileName, strMessage + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
