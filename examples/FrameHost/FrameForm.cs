using System;
using System.Linq;
using System.Windows.Forms;
using DeviceSDD58Series.DTMBO;
using DeviceSDD58Series.UI;
using Jigfdt.Fdt100;
using uDTMBase.Common;
namespace FrameHost {
	/// <summary>
	/// The frame's window for a DTM user interface: it hosts the ActiveX control, is the container that
	/// the control asks to close it, and lets the control release itself when the window closes. It
	/// shows the DTM's user messages in message boxes.
	/// </summary>
	class FrameForm:Form, IFdtContainer, IFdtActiveX, IFdtDialog {
		static readonly MessageBoxIcon[] _Icons = { MessageBoxIcon.Information, MessageBoxIcon.Warning, MessageBoxIcon.Error, MessageBoxIcon.Question };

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

		/// <summary>
		/// Shows the message with its title, text, buttons and icon; answers the name of the button
		/// pressed (WinForms numbers buttons and results as the FDT message does).
		/// </summary>
		public string UserDialog(string userMessage) {
			var message = Serializer<FDTUserMessage>.Deserialize(userMessage);
			var text = string.Join(Environment.NewLine, message.TextLine.Select(t => t.String));
			Func<string> show = () => ((uDPI.Common.MessageBoxResult)MessageBox.Show(this, text, message.Title,
				(MessageBoxButtons)message.MessageButtons, _Icons[(int)message.MessageType])).ToString();
			return InvokeRequired ? (string)Invoke(show) : show();
		}

		protected override void OnFormClosing(FormClosingEventArgs e) {
			_Control.PrepareToRelease();
			base.OnFormClosing(e);
		}
	}
}
