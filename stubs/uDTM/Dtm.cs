// Stand-in for the maker's DTM engine: uDTM.Core (the DTM base that a device's DTM business object builds on).
using System;
using System.IO;
using Stubs.Device;
using uDPI.Core;
using uDPI.Device;
using uDPI.Log;
using uDTM.Common;
using uDTM.Common.DataContracts;
using uDTM.Common.JobManager;
using uDTM.DataTypes;

namespace uDTM.Core
{
    /// <summary>
    /// The engine's part of a DTM: the device package (Package/ beside the program), the device
    /// definition chosen at creation, served by a server device over the device, a job manager, a
    /// logger, and the DTM's state, which is offline until the DTM goes online.
    /// </summary>
    public abstract class DtmBase
    {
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

        public virtual void GoOnline() { OperationMode = OperationMode.Online; }
        public virtual void GoOffline() { OperationMode = OperationMode.Offline; }

        /// <summary>The frame's print request: the parameter print-out of a function, or null when there is none.</summary>
        public abstract DocumentVariables GetDocumentation(int functionId, ProgressCallback progress);
    }
}
