using System;
using DeviceSDD58Series.DTMBO;
namespace FrameHost {
	/// <summary>
	/// The frame's part: creates the DTM for the device type and calls it.
	/// </summary>
	static class Program {
		[STAThread]
		static int Main(string[] args) {
			switch (args.Length > 0 ? args[0] : string.Empty) {
				case "print":
					return Print(args);
				case "ui":
					return Ui(args);
				default:
					Console.Error.WriteLine("usage: FrameHost print <functionId> [ac|dc] [online|offline] | ui <function> [ac|dc] [online|offline]");
					return 2;
			}
		}

		/// <summary>
		/// print &lt;functionId&gt; [ac|dc] [online|offline]: the parameter print-out, offline unless asked.
		/// </summary>
		static int Print(string[] args) {
			int functionId;
			if (args.Length < 2 || !int.TryParse(args[1], out functionId)) {
				Console.Error.WriteLine("usage: FrameHost print <functionId> [ac|dc] [online|offline]");
				return 2;
			}
			var dtm = new DeviceSDD58SeriesDtm(args.Length > 2 && args[2] == "dc" ? DeviceSDD58SeriesDtm.DcDevice : DeviceSDD58SeriesDtm.AcDevice);
			if (args.Length > 3 && args[3] == "online") {
				dtm.GoOnline();
			}

			var document = dtm.GetDocumentation(functionId, progress => Console.WriteLine("progress {0}%", progress.PercentComplete));
			if (document == null) {
				Console.Error.WriteLine("no print-out for function {0}", functionId);
				return 1;
			}
			Console.WriteLine("{0} ({1}, {2})", document.Name, dtm.ServerDevice.DeviceDefinition.Name, dtm.OperationMode);
			Console.WriteLine("picture: {0}", document.GraphicReference[0].Path);
			foreach (var group in document.ChildDocumentVariables) {
				Console.WriteLine("[{0}]", group.Name);
				foreach (var item in group.DocumentVariable) {
					var range = item.Ranges == null ? null : item.Ranges.Range[0];
					Console.WriteLine("  {0} | {1} | {2} | {3} | {4} | {5}", item.Name, item.Descriptor, item.Display,
						item.Unit == null ? null : item.Unit.EnumeratorVariable.Variable.EnumeratorEntry.Name,
						range == null ? null : range.LowerRange.NumberData.Number + " .. " + range.UpperRange.NumberData.Number, item.StatusFlag);
				}
			}
			return 0;
		}

		/// <summary>
		/// ui &lt;function&gt; [ac|dc] [online|offline]: opens the DTM's user interface for the function in a window, as the
		/// frame does. It needs WPF, so it runs on Windows only.
		/// </summary>
		static int Ui(string[] args) {
			if (args.Length < 2) {
				Console.Error.WriteLine("usage: FrameHost ui <function> [ac|dc] [online|offline]");
				return 2;
			}
			var dtm = new DeviceSDD58SeriesDtm(args.Length > 2 && args[2] == "dc" ? DeviceSDD58SeriesDtm.DcDevice : DeviceSDD58SeriesDtm.AcDevice);
			if (args.Length > 3 && args[3] == "online") {
				dtm.GoOnline();
			}
			return FrameForm.Run(dtm, args[1]);
		}
	}
}
