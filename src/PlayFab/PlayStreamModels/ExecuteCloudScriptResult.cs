/*
 * Serializable models for a cloud script run. The result holds the function name and revision, its
 * untyped return value, log lines, timing, memory use and request counts. It also holds an error
 * record with the error name, message and stack trace.
 */
using System;
using System.Collections.Generic;
using PlayFab.Internal;

namespace PlayFab.PlayStreamModels
{
    [Serializable]
    public class LogStatement
    {
        public string Level;
        public string Message;
        public object Data;
    }

    [Serializable]
    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
        public string StackTrace;
    }

    [Serializable]
    public class ExecuteCloudScriptResult
    {
        public string FunctionName;
        public int Revision;
        public object FunctionResult;
        public List<LogStatement> Logs;
        public double ExecutionTimeSeconds;
        public double ProcessorTimeSeconds;
        public uint MemoryConsumedBytes;
        public int APIRequestsIssued;
        public int HttpRequestsIssued;
        public ScriptExecutionError Error;
    }
}
