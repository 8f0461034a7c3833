/*
 * Writes diagnostic text to files under the application's base directory. HandleException and
 * HandleExceptionWithoutmsgbox append a block with a timestamp between separator lines to one file
 * per day in ExceptionLogs. They share a lock and swallow any write error. WriteLog appends a
 * single line to the file named by Constant.filename in Logs and returns whether that worked.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace QUALEDOR
{
    public class ExceptionHandler
    {
        public static void HandleException(string message)
        {
            // Two threads cannot both be inside either handler at once, so their blocks do not
            // interleave in the shared daily file.
            lock (thisLock)
            {
                try
                {
                    string lastInnerMessage = System.Environment.NewLine +
                    "======================================================" +
                    System.Environment.NewLine + DateTime.Now.ToString() +
                      System.Environment.NewLine + "======================================================" +
                      System.Environment.NewLine + message;

                    System.IO.File.AppendAllText(GenerateDefaultLogFileName(), lastInnerMessage);
                }
                catch (Exception)
                {
                    //If there is an error in writing exception to the file don't do anything.
                }
            }
        }

        /// <summary>
        /// Directory.CreateDirectory does nothing when the folder already exists, so every call
        /// makes sure the folder is there. The name is month_day_year.log with no zero padding,
        /// giving each day its own file.
        /// </summary>
        private static string GenerateDefaultLogFileName()
        {
            DirectoryInfo dirLog =
              System.IO.Directory.CreateDirectory(
              AppDomain.CurrentDomain.BaseDirectory + "\\ExceptionLogs");

            string logDir = AppDomain.CurrentDomain.BaseDirectory + "\\ExceptionLogs";

            return logDir + "\\" + DateTime.Now.Month.ToString() + "_" +
            DateTime.Now.Day.ToString() + "_" +
            DateTime.Now.Year.ToString() + ".log";
        }

        private static readonly object thisLock = new object();

        public static bool WriteLog(string strMessage)
        {
            FileStream fs = null;
            try
            {
                string filename = Utility.Constant.filename;

                DirectoryInfo dirLog = System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\Logs");

                // A DirectoryInfo formats as the path it was created from. FileMode.Append creates
                // the file if it is missing.
                fs = new FileStream(string.Format("{0}\\{1}", dirLog, filename),
                                System.IO.FileMode.Append, System.IO.FileAccess.Write);

                StreamWriter streamWriter = new StreamWriter(fs);


                streamWriter.WriteLine(strMessage);

                // Closing the writer flushes its buffered text before the stream is closed.
                streamWriter.Close();

                fs.Close();
                return true; // means success
            }
            catch (Exception)
            {
                // Any error, including an unwritable folder, reports false rather than throwing;
                // a file that was opened is closed first.
                fs?.Close();
                return false;
            }
        }

        internal static void HandleExceptionWithoutmsgbox(Exception ex)
        {
            lock (thisLock)
            {
                try
                {
                    string lastInnerMessage = System.Environment.NewLine +
                    "======================================================" +
                    System.Environment.NewLine + DateTime.Now.ToString() +
                      System.Environment.NewLine + "======================================================" +
                      System.Environment.NewLine + ex.Source + 
                      ex.ToString();

                    System.IO.File.AppendAllText(GenerateDefaultLogFileName(), lastInnerMessage);
                }
                catch (Exception)
                {
                    //If there is an error in writing exception to the file don't do anything.
                }
            }
        }
    }
}
