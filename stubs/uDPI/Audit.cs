// Stand-in for the maker's framework: uDPI.DataTypes audit-trail notifications (what the UI reports to the frame's audit trail).
namespace uDPI.DataTypes
{
    public class AuditTrailNotification { }

    /// <summary>A parameter changed: its name and value before and after.</summary>
    public class ParameterChangeNotification : AuditTrailNotification
    {
        public ReadResult BeforeChange { get; set; }
        public ReadResult AfterChange { get; set; }
    }

    public class FunctionNotication : AuditTrailNotification
    {
        public string Name { get; set; }
        public string Descriptor { get; set; }
    }

    public class FunctionStartNotification : FunctionNotication { }

    public class FunctionEndNotification : FunctionNotication
    {
        public string ExecutionResult { get; set; }
        public string FailureInfo { get; set; }
    }
}
