/*
 * In DEBUG builds, hooks the app-domain, Windows Forms thread and WPF dispatcher
 * unhandled-exception events. Each exception's chain is formatted and written to an in-memory log,
 * and then the whole log is opened as a temporary text file. Calls to methods marked
 * Conditional("DEBUG") are dropped from builds without the DEBUG symbol, so release builds neither
 * log nor open anything. Logging keeps every message in one static list for the life of the
 * process, and each opened file holds all messages logged so far.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;

namespace IceUpdaterLib.Debugging {
    public static class DebugHelper {

        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        static extern int GetSystemMetrics(int nIndex);

        /// <summary>
        /// Each call adds the handlers again, so calling it twice logs every exception twice.
        /// </summary>
        [Conditional("DEBUG")]
        public static void InitializeDebugHandling() {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            System.Windows.Forms.Application.ThreadException += Application_ThreadException;
        }

        [Conditional("DEBUG")]
        public static void RegisterDispatcherExceptionHandler(Dispatcher dispatcher) {
            // The handler leaves Handled unset, so the exception is only logged and WPF's normal
            // handling still follows.
            dispatcher.UnhandledException += Dispatcher_UnhandledException;
        }

        [Conditional("DEBUG")]
        public static void RaiseLogForException(Exception e) {
            var formattedException = FormatExceptionText(e);
            // Each inner exception is put in front of the text built so far, so the innermost
            // comes first: Outer wrapping Inner gives Inner's text, a blank line, then Outer's
            // text.
            for (Exception ex = e.InnerException; ex != null; ex = ex.InnerException) {
                formattedException = FormatExceptionText(ex) + Environment.NewLine + Environment.NewLine + formattedException;
            }

            Log("NotifyOfException: " + formattedException);

            // Every reported exception opens a new temporary file.
            Logging.OpenLogsAsTempFile();

        }

        static void Log(string message) {
            Logging.Log("NORVOTRO.Debugging.DebugHelper", message);
        }

        static void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            Log("Dispatcher_UnhandledException Called");
            RaiseLogForException(e.Exception);
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e) {
            Log("Application_ThreadException Called");
            RaiseLogForException(e.Exception);
        }

        static void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e) {
            Log("CurrentDomain_UnhandledException Called");
            RaiseLogForException((Exception)e.ExceptionObject);
        }

        public static string FormatExceptionText(Exception e) {
            if (e == null) return "Null exception object - Cannot format text of null exception";
            return $"{e.GetType()} - {e.Message}{Environment.NewLine}{e.StackTrace}";
        }

        private static bool IsTouchEnabled() {
            const int SM_MAXIMUMTOUCHES = 0x95;

            int maxTouches = GetSystemMetrics(SM_MAXIMUMTOUCHES);
            return (maxTouches > 0);
        }

    }

    public static class Logging {

        static System.Collections.Generic.List<string> Logs = new System.Collections.Generic.List<string>();


        [Conditional("DEBUG")]
        public static void Log(string caller, string log) {

            // Each entry is stamped with the local time in default formatting, followed by the
            // caller tag.
            Logs.Add($"{DateTime.Now} - {caller}: {log}");
        }

        [Conditional("DEBUG")]
        public static void OpenLogsAsTempFile() {
            var logs = GetLogs();
            var tempPath = System.IO.Path.GetTempPath();
            // A random name keeps each opened log in its own file, and the .txt extension chooses
            // the program that opens it.
            var fileName = System.IO.Path.GetRandomFileName() + ".txt";
            var filePath = System.IO.Path.Combine(tempPath, fileName);
            System.IO.File.WriteAllText(filePath, logs);
            OpenFile(filePath);
        }

        static string GetLogs() {
            return string.Join(Environment.NewLine, Logs.ToArray());
        }

        static void OpenFile(string filePath) {
            // Disposing the Process object releases only the handle; it does not stop the program
            // that was started.
            using (var prc = new System.Diagnostics.Process()) {
                prc.StartInfo.FileName = filePath;
                prc.Start();
            }
        }
    }


}
