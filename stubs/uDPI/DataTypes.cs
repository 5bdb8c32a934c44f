// Stand-in for the maker's framework: uDPI.DataTypes (read and write requests and results, progress).
using System;
using System.Collections.Generic;
using uDPI.Common;
using uDPI.DataTypes.DataValues;

namespace uDPI.DataTypes
{
    [Serializable]
    public class DpiList<T> : List<T>
    {
        public DpiList() { }
        public DpiList(IEnumerable<T> items) : base(items) { }
    }

    [Serializable]
    public class ReadSpecifier
    {
        public ReadSpecifier() { }
        public ReadSpecifier(string name) { Name = name; }
        public string Name { get; set; }
    }

    [Serializable]
    public class ReadResult
    {
        public ReadResult() { }
        public ReadResult(string name, object value, IOStatus status) { Name = name; Value = value; Status = status; }
        public string Name { get; set; }
        public object Value { get; set; }
        public IOStatus Status { get; set; }
        public object GetValue() { return Value; }
        public bool IsStatusBad() { return Status == IOStatus.IO_QUALITY_BAD; }
    }

    [Serializable]
    public class WriteSpecifier
    {
        public WriteSpecifier() { }
        public WriteSpecifier(string name, DataValue value) { Name = name; Value = value; }
        public string Name { get; set; }
        public DataValue Value { get; set; }
    }

    [Serializable]
    public class WriteResult
    {
        public WriteResult() { }
        public WriteResult(string name, IOStatus status) { Name = name; Status = status; }
        public string Name { get; set; }
        public IOStatus Status { get; set; }
        public bool IsStatusBad() { return Status == IOStatus.IO_QUALITY_BAD; }
    }

    [Serializable]
    public class OperationContext
    {
        public OperationMode OperationMode { get; set; }
        public Priorities Priority { get; set; } = Priorities.Normal;
    }

    public class ReadResultItemsEventArgs : EventArgs
    {
        public ReadResultItemsEventArgs(DpiList<ReadResult> response) { Response = response; }
        public DpiList<ReadResult> Response { get; }
    }

    [Serializable]
    public class ProgressInfo
    {
        public ProgressInfo() { }
        public ProgressInfo(short percentComplete) { PercentComplete = percentComplete; }
        public Guid TransactionId { get; set; }
        public short PercentComplete { get; set; }
        public string Message { get; set; }
    }
}
