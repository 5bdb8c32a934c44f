// Stand-in for the maker's DTM base library: uDTMBase.Common (FDT data exchanged as XML text: DTM info, user messages, audit trail).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using uDPI.Common;

namespace uDTMBase.Common
{
    /// <summary>XML text of a value; null when it can't be written or read.</summary>
    public static class Serializer<T>
    {
        private static readonly XmlSerializer _Serializer = new XmlSerializer(typeof(T));

        public static string Serialize(T value)
        {
            try {
                using (var writer = new StringWriter()) {
                    _Serializer.Serialize(writer, value);
                    return writer.ToString();
                }
            }
            catch (InvalidOperationException) { return null; }
        }

        public static T Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text)) return default(T);
            try {
                using (var reader = new StringReader(text)) { return (T)_Serializer.Deserialize(reader); }
            }
            catch (InvalidOperationException) { return default(T); }
        }
    }

    public enum DTMState { Online, Offline }
    public enum UserLevel { Observer, Operator, Maintenance }
    public enum ResultStatus { IsDefault, IsUserChoice }

    public class DtmInfo
    {
        public DTMState StateMachine { get; set; }
        public UserInfo UserInfo { get; set; }
    }

    public class UserInfo
    {
        public FDTUserInformation FDTUserInformation { get; set; }
    }

    public class FDTUserInformation
    {
        public UserLevel UserLevel { get; set; }
    }

    public class TextLine
    {
        public string String { get; set; }
    }

    public class FDTUserMessage
    {
        public string Title { get; set; }
        public List<TextLine> TextLine { get; set; }
        public MessageButtons MessageButtons { get; set; }
        public MessageType MessageType { get; set; }
        public ResultStatus ResultStatus { get; set; }
        public MessageBoxResult MessageDefault { get; set; }
        public MessageBoxResult ResultMessage { get; set; }
    }

    public class FDTUserMessageRoot
    {
        public FDTUserMessage FDTUserMessage { get; set; }
    }

    public class FdtAuditTrail
    {
        public AuditTrailEvent AuditTrailEvent { get; set; }
        public override string ToString() { return Serializer<FdtAuditTrail>.Serialize(this); }
    }

    public class AuditTrailEvent
    {
        public string Descriptor { get; set; }
        public AuditTrailVariableEvent AuditTrailVariableEvent { get; set; }
        public AuditTrailFunctionEvent AuditTrailFunctionEvent { get; set; }
    }

    public class AuditTrailVariableEvent
    {
        public string Name { get; set; }
        public ChangedFrom ChangedFrom { get; set; }
        public ChangedTo ChangedTo { get; set; }
    }

    public class ChangedFrom { public AuditTrailVariable AuditTrailVariable { get; set; } }
    public class ChangedTo { public AuditTrailVariable AuditTrailVariable { get; set; } }
    public class AuditTrailVariable { public string Display { get; set; } }
    public class AuditTrailFunctionEvent { public string Display { get; set; } }
}
