using System;
using System.Windows.Forms;
using DeviceSDD58Series.DTMBO;
using DeviceSDD58Series.UI;
using Jigfdt.Fdt100;
namespace FrameHost {
	/// <summary>
	/// The frame's window for a DTM user interface: it hosts the ActiveX control, is the container that
	/// the control asks to close it, and lets the control release itself when the window closes.
	/// </summary>
	class FrameForm:Form, IFdtContainer, IFdtActiveX {
		readonly DeviceSDD58ActivexControl _Control = new DeviceSDD58ActivexControl() { Dock = DockStyle.Fill };

		public static int Run(DeviceSDD58SeriesDtm dtm, string function) {
			using (var form = new FrameForm()) {
				dtm.Container = form;
				form.Controls.Add(form._Control);
				if (!form._Control.Init(Guid.NewGuid().ToString(), function, dtm)) {
					Console.Error.WriteLine("the DTM has no user interface for {0}", function);
					return 1;
				}
				Application.Run(form);
			}
			return 0;
		}

		public bool CloseActiveXControlRequest(string invokeId) {
			BeginInvoke(new Action(Close));
			return true;
		}

		protected override void OnFormClosing(FormClosingEventArgs e) {
			_Control.PrepareToRelease();
			base.OnFormClosing(e);
		}
	}
}
