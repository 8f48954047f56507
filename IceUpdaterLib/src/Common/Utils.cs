/*
 * Turns an exception and everything nested in it into a flat list, then into display text. Unwind
 * follows the InnerException chain, or for an AggregateException recurses into each inner
 * exception. ExpandExceptionText formats each entry as its message alone, or with its type and
 * stack trace, and catches any error raised while formatting.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace IceUpdaterLib.Common {
    public static class Utils {
        public static List<Exception> Unwind(this Exception ex, bool reverseOrder = true) {
            var exceptions = new List<Exception>();
            // The aggregate is added first and then each inner exception's full list; the
            // recursive calls pass false, so only the outermost call reverses the result.
            if (ex is AggregateException agex) {
                if (ex == null) { exceptions.Add(new Exception("Aggregate exception was null")); } else {
                    exceptions.Add(agex);
                    foreach (var inner in agex.InnerExceptions) {
                        if (inner == null) { } else exceptions.AddRange(Unwind(inner, false));
                    }
                }
            } else {
                // The chain is collected outermost first.
                for (Exception inner = ex; inner != null; inner = inner.InnerException) {
                    exceptions.Add(inner);
                }
            }

            // By default the result is reversed so the innermost cause comes first: a chain Outer,
            // Mid, Root yields Root, Mid, Outer.
            if (reverseOrder) exceptions.Reverse();

            return exceptions;
        }

        private static string GetExceptionInfo(Exception ex, bool debugInfo = false) {
            if (ex == null) return "[Null Exception Object]";

            var exceptions = ex.Unwind();

            var builder = new StringBuilder();

            foreach (var inner in exceptions) {
                if (inner == null) { builder.AppendLine("[NULL EXCEPTION OBJECT]\n"); } else if (debugInfo) {
                    var typeName = inner.GetType()?.Name ?? "NULL TYPENAME";
                    var message = inner.Message ?? "NULL MESSAGE";
                    var trace = inner.StackTrace ?? "NULL STACKTRACE";

                    builder.AppendLine($"{typeName} - {message} \n{trace}\n");

                } else {

                    builder.AppendLine($"{inner.Message}\n");
                }
            }

            return builder.ToString();
        }


        /// <summary>
        /// Expand and unwind an exception into a string for display in a GUI
        /// </summary>
        public static string ExpandExceptionText(this Exception ex, bool debugInfo = false) {
            // Catching here means showing an error in the GUI never throws a second exception.
            try { return GetExceptionInfo(ex, debugInfo); } catch (Exception bad) {
                return $"Error expanding exception debug info: {bad.Message}\n{bad.StackTrace}";
            }
        }
    }
}
