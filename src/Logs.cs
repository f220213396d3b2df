using System;
using System.IO;

namespace Log
{
    /// <summary>
    /// Writes the component's log, BarcodeCam.log in the system's temp folder.
    /// </summary>
    public class Logs
    {
        /// <summary>
        /// Full path of the log file.
        /// </summary>
        public string Filename = Path.Combine(Path.GetTempPath(), "BarcodeCam.log");

        /// <summary>
        /// Appends one line: date and time, component with version, method and message.
        /// </summary>
        public void Componente(string sComponente, string sMetodo, string sMensagem)
        {
            File.AppendAllText(Filename,
                               DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + sComponente + " " +
                               sMetodo + " " + sMensagem + Environment.NewLine);
        }
    }
}
