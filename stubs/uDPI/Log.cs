// Stand-in for the maker's framework: uDPI.Log (logger). Writes to a TextWriter and keeps the lines.
using System;
using System.Collections.Generic;
using System.IO;

namespace uDPI.Log
{
    public enum LogType { FILE, FileOnly, SystemLog, Source, ApplicationDERIVED, ForTest }

    public interface ILogger
    {
        void Error(string message, LogType logType = LogType.FILE);
        void Debug(string message, LogType logType = LogType.FILE);
        void Info(string message, LogType logType = LogType.FILE);
        void Fatal(string message, LogType logType = LogType.FILE);
    }

    public class Logger : ILogger
    {
        private readonly TextWriter _Writer;
        public List<string> Lines { get; } = new List<string>();

        public Logger(TextWriter writer = null) { _Writer = writer; }

        public void Error(string message, LogType logType = LogType.FILE) { Write("ERROR", message); }
        public void Debug(string message, LogType logType = LogType.FILE) { Write("DEBUG", message); }
        public void Info(string message, LogType logType = LogType.FILE) { Write("INFO", message); }
        public void Fatal(string message, LogType logType = LogType.FILE) { Write("FATAL", message); }

        private void Write(string level, string message)
        {
            var line = level + " " + message;
            lock (Lines) { Lines.Add(line); }
            _Writer?.WriteLine(line);
        }
    }
}
