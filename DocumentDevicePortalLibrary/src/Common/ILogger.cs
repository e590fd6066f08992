/*
 * Declares logging at four levels with format arguments, an overload for exceptions, and two
 * helpers that turn a string or a DateTime into text.
 */
using System;

namespace DocumentDevicePortalLibrary.Common
{
    public interface ILogger
    {
        void WriteInfo(string str, params object[] args);
        void WriteWarning(string str, params object[] args);
        void WriteError(string str, params object[] args);
        void WriteVerbose(string str, params object[] args);
        void WriteError(Exception ex);

        string GetDateTimeFormat(string value);
        string GetJobDateTimeFormat(DateTime date);
    }
}
