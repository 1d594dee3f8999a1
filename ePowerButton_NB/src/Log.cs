/*
 * Appends timestamped, tagged lines to a text file, with one writer per Log instance held open
 * until Close.
 */
using System;
using System.IO;

namespace ePowerButton_NB
{
    public class Log
    {
        StreamWriter file;
        private string projectName;

        public Log(string logFileName, string projectName)
        {
            this.projectName = projectName;

            // Opens in append mode, so earlier entries stay, and the file is created if it is
            // missing.
            file = new StreamWriter(logFileName, true);
        }

        public void Close()
        {
            file.Close();
        }


        /// <summary>
        /// Callers may pass a null Log to turn logging off.
        /// </summary>
        public static void LogWrite(Log log, LogType logType, string functionName, string message)
        {
            if (log == null)
                return;

            log.Write(logType, functionName, message);
        }

        private void Write(LogType logType, string functionName,  string message)
        {
            // A LogType outside the three cases gets an empty tag.
            string strLogType = "";

            switch (logType)
            {
                case LogType.Info:
                    strLogType = "[INFO]";
                    break;
                case LogType.Warning:
                    strLogType = "[WARNING]";
                    break;
                case LogType.Error:
                    strLogType = "[ERROR]";
                    break;
            }

            DateTime log_time = DateTime.Now;

            // The timestamp uses the current culture's date format.
            file.WriteLine(log_time.ToString() + " | " + projectName + " | " + functionName + " | " + strLogType + " " + message);
            // Flushing after each line keeps entries on disk even if Close is never called.
            file.Flush();
        }




    }
}
