// Stand-in for the maker's DTM engine: uDTM.Core (the connectors between the DTM business object and its UI) and uDTM.DataTypes events.
using Jigfdt.Fdt100;

namespace uDTM.DataTypes
{
    public enum EventTypes { OnlineStateChanged, OnLanguageChanged, OnDeviceConnect, OnDeviceDisconnect, MultiSensorEvent }
}

namespace uDTM.Core
{
    using uDTM.DataTypes;

    /// <summary>What the DTM business object tells its UI.</summary>
    public interface IUDtmBOConnector
    {
        bool NotifyDtmEvent(EventTypes eventType, string eventArg);
    }

    /// <summary>What the UI asks of the DTM business object; requests and replies are serialized text.</summary>
    public interface IUDtmUIConnector
    {
        string GetDtmInfo();
        string OnActiveXInit(string invokeId, string functionCall, IUDtmBOConnector boConnector, ref IFdtContainer container, ref int mode);
        void OnActiveXRelease(string invokeId);
        string ShowUserDialog(string userMessage);
        void LogAuditTrailEvent(string auditTrailEvent);
        void DisplayProgressBar(short percent, string message, bool show);
        void Read(string operationContext, string itemsToRead, ref string readData);
        void Write(string operationContext, string itemsToWrite, ref string writeData);
    }

    public interface IDtmActiveXControl
    {
        bool Init(string invokeId, string functionCall, IDtm dtm);
        bool PrepareToRelease();
    }
}
