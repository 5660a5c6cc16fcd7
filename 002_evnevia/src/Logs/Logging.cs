using System;
using System.IO;

namespace evnevia.Logs
{
    public static class Logging
    {
        /// <summary>
        /// Appends the exception's message and stack trace to the file in UTF-16, each line
        /// starting with the date, as the main window's own logger does. The folder is created
        /// when absent.
        /// </summary>
        public static void LogException(string filePath, Exception ex)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            string date = DateTime.Now.ToString();
            using (StreamWriter writer = new StreamWriter(filePath, true, System.Text.Encoding.Unicode))
            {
                writer.WriteLine(date + " Message: " + ex.Message);
                writer.WriteLine(date + " Message: " + ex.StackTrace);
            }
        }
    }
}
