using DeviceSDD58Series.DTMBO.Jobs;
using uDTM.Common;
using uDTM.Common.DataContracts;
using uDTM.Core;
namespace DeviceSDD58Series.DTMBO {
	/// <summary>
	/// The SD-D58 series DTM business object that the frame creates, for the AC or the DC device.
	/// </summary>
	public class DeviceSDD58SeriesDtm:DtmBase {
		public const string AcDevice = "SD-D58-AC HART DTM";
		public const string DcDevice = "SD-D58-DC HART DTM";

		/// <param name="deviceDefinitionName">AcDevice or DcDevice</param>
		public DeviceSDD58SeriesDtm(string deviceDefinitionName)
			: base(deviceDefinitionName) {
		}

		/// <summary>
		/// Prints the parameters of the function in the DTM's state: runs the print job and waits for
		/// it. Null when the job makes no print-out.
		/// </summary>
		public override DocumentVariables GetDocumentation(int functionId, ProgressCallback progress) {
			using (var job = new JobPrintParameters(JobManager, functionId, ServerDevice, OperationMode, Logger, progress ?? (p => { }),
				() => Logger.Info("DeviceSDD58SeriesDtm:GetDocumentation:Print aborted"), message => Logger.Error(message))) {
				return JobManager.EndJob(JobManager.BeginJob(job, null, null)) as DocumentVariables;
			}
		}
	}
}
