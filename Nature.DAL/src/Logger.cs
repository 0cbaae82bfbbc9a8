/*
 * Writes timestamped log lines to one fixed text file through a single shared instance. Callers
 * get it from getInstance, may switch debug output on with SetDebug, and call WriteLog, which
 * filters by level and appends one line per call.
 */
using System;
using System.Data.SqlClient;
using System.Data.OracleClient;
using System.IO;

namespace Nature.DAL
{
    /// <summary>
    /// 日志记录
    /// </summary>
    public class Logger
    {
        private Logger()
        { }
        public static Logger m_instance = null;
        private static readonly object m_lock = new object();
        /// <summary>
        /// The lock makes concurrent first calls create just one instance; later calls still take
        /// the lock before returning the stored one.
        /// </summary>
        public static Logger getInstance()
        {
            lock (m_lock)
            {
                if (m_instance == null)
                {
                    m_instance = new Logger();
                }
            }
            return m_instance;
        }
        bool boolDebug = false;
        public void SetDebug(bool value)
        {
            boolDebug = value;
        }

        /// <summary>
        /// _ERROR is 1, _INFO 2 and _DEBUG 3; the name, not the number, is written to the log.
        /// _DEBUG lines are written only after SetDebug(true).
        /// </summary>
        public enum LEVEL { _ERROR = 1, _INFO, _DEBUG };
        public void WriteLog(LEVEL level, object src, string errText)
        {
            if (level == LEVEL._DEBUG && !boolDebug)
            {
                return;
            }
            try
            {
                string logfile = "c:\\naturelog.txt";
                // The file is created empty when absent, so the append below always has a target.
                // Any failure in this block, such as a null src or no write access, ends in the
                // catch and is printed to the console rather than thrown.
                if (!File.Exists(logfile))
                {
                    FileStream fs = File.Create(logfile);
                    fs.Close();
                }
                using (StreamWriter sw = File.AppendText(logfile))
                {
                    // Each line reads [timestamp to milliseconds][level name][src]message, with no
                    // space before the message.
                    sw.WriteLine("[" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "][" + level.ToString() + "][" + src.ToString() + "]"+ errText );
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
