/*
 * Appends timestamped messages to a file in the application base directory, taking a write lock so
 * threads never append at the same time.
 */
using System;
using System.Threading;
using System.IO;
namespace suixingPay.LogUtility
{
    /// <summary>
    /// 日志记录工具
    /// </summary>
    internal static class LogHelper
    {
        //锁对对象
        private static ReaderWriterLockSlim logLock = new ReaderWriterLockSlim();
        //文件名
        private const string LogFileName = "suixingPayLog.txt";

        public static void WriteFile(string message)
        {
            logLock.EnterWriteLock();
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LogFileName), string.Format("消息时间:{0},消息:{1},{2}", DateTime.Now, message, Environment.NewLine));
            }
            finally
            {
                // Released in finally so a failed append does not leave the lock held and block
                // later writers.
                logLock.ExitWriteLock();
            }
        }

    }
}
