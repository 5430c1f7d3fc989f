/*
 * Writes crash and exception reports to the crash log file. One shared instance, once initialized,
 * listens to three global exception events: unhandled exceptions in the app domain, unhandled
 * exceptions on the WPF dispatcher, and unobserved task exceptions. Each of these events becomes a
 * crash entry. Other code can call ExceptionLog to record a caught exception in the same format,
 * which differs only in its header word.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ObvaTia.Data;

namespace ObvaTia.Helpers
{
    public class CrashHelper
    {
        private static readonly object locker = new object();
        private static CrashHelper instance;

        private bool initialized = false;

        private const string crashlogBoundary = "--------------------\n";

        /// <summary>
        /// Creates the single instance lazily under the static lock, so concurrent first calls
        /// still get one object.
        /// </summary>
        public static CrashHelper Instance
        {
            get
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new CrashHelper();
                    }
                    return instance;
                }
            }
        }

        /// <summary>
        /// The flag is checked under the lock, so repeated calls do not subscribe the handlers
        /// twice and write each crash twice. Application.Current must already exist when this runs.
        /// </summary>
        public void Initialize()
        {
            lock (locker)
            {
                if (!initialized)
                {
                    initialized = true;
                    AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
                    Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
                    TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
                }
            }
        }

        /// <summary>
        /// ExceptionObject is typed as object, so anything that is not an Exception is ignored.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception)
            {
                Crashlog(exception);
            }
        }

        private void OnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            Crashlog(e.Exception);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Crashlog(e.Exception);
        }

        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Crashlog(e.Exception);
        }

        /// <summary>
        /// Builds one text block: a boundary, a timestamp to the millisecond, another boundary, the
        /// message and stack trace, then only the first inner exception's message and stack trace,
        /// and finally a separator followed by a blank line.
        /// </summary>
        private void Crashlog(Exception exception)
        {
            if (exception == null)
            {
                return;
            }         
            var buffer = crashlogBoundary;
            buffer += $"crashes on: {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}\n";
            buffer += crashlogBoundary;
            buffer += $"Message: {exception.Message}\n";
            buffer += $"StackTrace: {exception.StackTrace}\n";
            if (exception.InnerException != null)
            {
                buffer += $"InnerException Message: {exception.InnerException.Message}\n";
                buffer += $"InnerException StackTrace: {exception.InnerException.StackTrace}\n";                
            }       
            buffer += "--------------------\n\n";
            FileUtil.Write(DataStorage.CrashLog, buffer, false);
        }

        /// <summary>
        /// Writes the same block as Crashlog but headed "exception on", for exceptions that callers
        /// catch. A null argument writes nothing.
        /// </summary>
        public void ExceptionLog(Exception exception)
        {
            if (exception == null)
            {
                return;
            }
            var buffer = crashlogBoundary;
            buffer += $"exception on: {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}\n";
            buffer += crashlogBoundary;
            buffer += $"Message: {exception.Message}\n";
            buffer += $"StackTrace: {exception.StackTrace}\n";
            if (exception.InnerException != null)
            {
                buffer += $"InnerException Message: {exception.InnerException.Message}\n";
                buffer += $"InnerException StackTrace: {exception.InnerException.StackTrace}\n";
            }
            buffer += "--------------------\n\n";
            FileUtil.Write(DataStorage.CrashLog, buffer, false);
        }
    }
}
