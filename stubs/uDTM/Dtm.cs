// Stand-in for the maker's DTM engine: uDTM.Core (the DTM base that a device's DTM business object builds on).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jigfdt.Fdt100;
using Stubs.Device;
using uDPI.Common;
using uDPI.DataTypes;
using uDPI.Core;
using uDPI.Device;
using uDPI.Log;
using uDTM.Common;
using uDTM.Common.DataContracts;
using uDTM.Common.JobManager;
using uDTM.DataTypes;
using uDTMBase.Common;
using OperationMode = uDTM.DataTypes.OperationMode;

namespace uDTM.Core
{
    /// <summary>
    /// The engine's part of a DTM: the device package (Package/ beside the program), the device
    /// definition chosen at creation, served by a server device over the device, a job manager, a
    /// logger, and the DTM's state, which is offline until the DTM goes online. It is also the
    /// UI connector that its user interfaces talk to: what they ask and what it answers is XML text.
    /// A frame with dialogs (IFdtDialog) asks the user; an unattended one answers every user dialog with its default result, and progress and
    /// audit-trail entries go to the log.
    /// </summary>
    public abstract class DtmBase : IDtm, IUDtmUIConnector
    {
        private readonly Dictionary<string, IUDtmBOConnector> _BOConnectors = new Dictionary<string, IUDtmBOConnector>();

        protected DtmBase(string deviceDefinitionName)
        {
            Package = new DPIPackage(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Package"));
            Device = new SdD58Device();
            ServerDevice = new ServerDevice(Package, deviceDefinitionName, Device);
        }

        public DPIPackage Package { get; }
        public SdD58Device Device { get; }
        public ServerDevice ServerDevice { get; }
        public IJobManager JobManager { get; } = new JobManager();
        public Logger Logger { get; } = new Logger();
        public OperationMode OperationMode { get; protected set; } = OperationMode.Offline;

        /// <summary>The frame's container of the DTM's user interfaces.</summary>
        public IFdtContainer Container { get; set; }
        public UserLevel UserLevel { get; set; } = UserLevel.Operator;

        public virtual void GoOnline() { OperationMode = OperationMode.Online; Notify(EventTypes.OnlineStateChanged, "true"); }
        public virtual void GoOffline() { OperationMode = OperationMode.Offline; Notify(EventTypes.OnlineStateChanged, "false"); }

        /// <summary>The frame's language changed: the user interfaces relabel in the LCID's language.</summary>
        public void ChangeLanguage(int lcid) { Notify(EventTypes.OnLanguageChanged, lcid.ToString()); }

        private void Notify(EventTypes eventType, string eventArg)
        {
            List<IUDtmBOConnector> connectors;
            lock (_BOConnectors) { connectors = _BOConnectors.Values.ToList(); }
            connectors.ForEach(c => c.NotifyDtmEvent(eventType, eventArg));
        }

        public string GetDtmInfo()
        {
            return Serializer<DtmInfo>.Serialize(new DtmInfo {
                StateMachine = OperationMode == OperationMode.Online ? DTMState.Online : DTMState.Offline,
                UserInfo = new UserInfo { FDTUserInformation = new FDTUserInformation { UserLevel = UserLevel } }
            });
        }

        /// <summary>Keeps the UI's connector and answers the menu group named by the function call, and the UI's operation mode.</summary>
        public string OnActiveXInit(string invokeId, string functionCall, IUDtmBOConnector boConnector, ref IFdtContainer container, ref int mode)
        {
            if (Package.Find<MenuGroupDefinition>(functionCall) == null) {
                Logger.Error(string.Format("DtmBase::OnActiveXInit: no menu for the function {0}", functionCall));
                return null;
            }
            lock (_BOConnectors) { _BOConnectors[invokeId] = boConnector; }
            container = Container;
            mode = (int)(OperationMode == OperationMode.Online ? uDPI.Common.OperationMode.Online : uDPI.Common.OperationMode.Offline);
            return functionCall;
        }

        public void OnActiveXRelease(string invokeId)
        {
            lock (_BOConnectors) { _BOConnectors.Remove(invokeId); }
        }

        public string ShowUserDialog(string userMessage)
        {
            var message = Serializer<FDTUserMessage>.Deserialize(userMessage);
            if (message == null) return null;
            var answer = (Container as IFdtDialog)?.UserDialog(userMessage) ?? message.MessageDefault.ToString();
            Logger.Info(string.Format("Dialog {0}: {1} -> {2}", message.Title, string.Join(" ", (message.TextLine ?? new List<TextLine>()).Select(t => t.String)), answer));
            return answer;
        }

        public void LogAuditTrailEvent(string auditTrailEvent)
        {
            var entry = Serializer<FdtAuditTrail>.Deserialize(auditTrailEvent)?.AuditTrailEvent;
            if (entry == null) return;
            Logger.Info(string.Format("Audit trail {0}: {1} -> {2} {3}", entry.Descriptor, entry.AuditTrailVariableEvent?.ChangedFrom?.AuditTrailVariable?.Display,
                entry.AuditTrailVariableEvent?.ChangedTo?.AuditTrailVariable?.Display, entry.AuditTrailFunctionEvent?.Display));
        }

        public void DisplayProgressBar(short percent, string message, bool show)
        {
            Logger.Info(string.Format("Progress {0}% {1}", percent, message));
        }

        public void Read(string operationContext, string itemsToRead, ref string readData)
        {
            var context = Serializer<OperationContext>.Deserialize(operationContext);
            var items = Serializer<DpiList<ReadSpecifier>>.Deserialize(itemsToRead);
            if (context == null || items == null) return;
            DpiList<ReadResult> results = null;
            ServerDevice.Read(context, items, r => results = r, null, null).AsyncWaitHandle.WaitOne();
            readData = Serializer<DpiList<ReadResult>>.Serialize(results);
        }

        public void Write(string operationContext, string itemsToWrite, ref string writeData)
        {
            var context = Serializer<OperationContext>.Deserialize(operationContext);
            var items = Serializer<DpiList<WriteSpecifier>>.Deserialize(itemsToWrite);
            if (context == null || items == null) return;
            writeData = Serializer<DpiList<WriteResult>>.Serialize(ServerDevice.Write(context, items));
        }

        /// <summary>The frame's print request: the parameter print-out of a function, or null when there is none.</summary>
        public abstract DocumentVariables GetDocumentation(int functionId, ProgressCallback progress);
    }
}
