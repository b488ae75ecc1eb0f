using System;
using System.IO;

namespace LOGS
{
    /// <summary>
    /// Writes the application's log lines to Logs\{application}.log under the application folder.
    /// </summary>
    public class ClsMaintainLog
    {
        private static readonly object objlck = new object();

        /// <summary>
        /// Appends one timestamped line naming the class and method; a failure to write is ignored.
        /// </summary>
        public void WriteApplicationLog(string application, string className, string methodName, string message)
        {
            try
            {
                string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                Directory.CreateDirectory(directory);
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + className + "." + methodName + ": " + message + Environment.NewLine;
                lock (objlck)
                {
                    File.AppendAllText(Path.Combine(directory, application + ".log"), line);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
