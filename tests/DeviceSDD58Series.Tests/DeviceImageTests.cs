/*
 * Checks the header and DeviceImage widgets, which the client device's control factory builds from
 * the package's UI configuration, against the Model_data value set on the DTM's device. The header
 * shows the one picture that matches the model when it is built or activated. DeviceImage changes
 * its picture only online and only after its items are refreshed. A widget lacking any of its four
 * pictures keeps the picture it was built with.
 */
using System.Linq;
using System.Threading;
using DeviceSDD58Series.DTMBO;
using DeviceSDD58Series.UI;
using uDPI.Common;
using uDPI.Device;
using uDPI.Log;
using uDPI.UI;
using Xunit;

namespace DeviceSDD58Series.Tests
{
    /// <summary>
    /// The two picture mediators in the widgets that the UI builds from Package/UI.xml, reading the
    /// device model through the frame UI and the DTM.
    /// </summary>
    public class DeviceImageTests
    {
        /// <summary>
        /// Picture control names for the header widgets and for DeviceImage. Shown keeps only the
        /// visible ones, in this order, so an assert lists exactly the pictures on view.
        /// </summary>
        private static readonly string[] HeaderPictures = { "SDImage", "NPImage", "SPImage", "GHImage" };
        private static readonly string[] DevicePictures = { "SDAC", "SDNP", "SDSP", "SDGH" };

        /// <summary>
        /// _Dtm.Device is the device behind this DTM; the tests set Model_data on it directly.
        /// </summary>
        private readonly DeviceSDD58SeriesDtm _Dtm = new DeviceSDD58SeriesDtm(DeviceSDD58SeriesDtm.AcDevice);
        private readonly ClientDevice _Device;

        public DeviceImageTests()
        {
            var log = new Logger();
            // The client device uses the DTM's package folder and device definition name and reads
            // through a frame UI bound to _Dtm, so values set on _Dtm.Device reach the widgets.
            _Device = new ClientDevice(_Dtm.Package.Folder, _Dtm.ServerDevice.DeviceDefinition.Name, new DeviceSDD58FrameUi(_Dtm, log), log);
        }

        private IWidget Build(WidgetDefinition definition, OperationMode mode)
        {
            // The tests read as the print job does, with no SynchronizationContext (xunit sets one),
            // so the device calls back at once.
            SynchronizationContext.SetSynchronizationContext(null);
            return _Device.ControlFactory.CreateWidget(_Device, definition, mode);
        }

        private IWidget Build(string name, OperationMode mode)
        {
            return Build(_Device.UIConfiguration.GetWidgetDefinition(name), mode);
        }

        private static string[] Shown(IWidget widget, string[] pictures)
        {
            // A picture the widget lacks gives a null control and is simply left out, rather than
            // throwing.
            return pictures.Where(p => widget.Controller.GetControl(p) != null && widget.Controller.GetControl(p).Visible).ToArray();
        }

        private WidgetDefinition Without(string widgetName, string picture)
        {
            var full = _Device.UIConfiguration.GetWidgetDefinition(widgetName);
            // Copies the name, type and mediator but not the children, then adds back every child
            // except the named picture, so the mediator gets a widget with one picture missing.
            var lacking = new WidgetDefinition { Name = full.Name, TypeOf = full.TypeOf, Mediator = full.Mediator };
            foreach (var control in full.Children.Where(c => c.Name != picture))
                lacking.AddChild(control);
            return lacking;
        }

        [Fact]
        public void HeaderShowsExactlyThePictureOfTheModelWhenActivated()
        {
            _Dtm.Device.SetValue("Model_data", "SD-D58(NP)");
            var header = Build("HeaderWidgetAC", OperationMode.Offline);
            Assert.Equal(new[] { "NPImage" }, Shown(header, HeaderPictures));

            // Each pair is a Model_data value and the single header picture expected after
            // Activate: SP gives SPImage, XY gives GHImage, and the bare SD-D58 gives SDImage.
            foreach (var shown in new[] { new[] { "SD-D58(SP)", "SPImage" }, new[] { "SD-D58(XY)", "GHImage" }, new[] { "SD-D58", "SDImage" } })
            {
                _Dtm.Device.SetValue("Model_data", shown[0]);
                // The same header is reactivated, not rebuilt, so Activate alone must reread the
                // model.
                header.Controller.Activate();
                Assert.Equal(new[] { shown[1] }, Shown(header, HeaderPictures));
            }
        }

        [Fact]
        public void DevicePictureFollowsTheModelAfterAWidgetReadOnlineOnly()
        {
            _Dtm.Device.SetValue("Model_data", "SD-D58(SP)");
            var online = Build("DeviceImage", OperationMode.Online);
            var offline = Build("DeviceImage", OperationMode.Offline);
            // Before any refresh the online widget still shows SDAC, even though the model is
            // already SP.
            Assert.Equal(new[] { "SDAC" }, Shown(online, DevicePictures));

            // Both widgets are refreshed, but afterwards only the online one switches to SDSP; the
            // offline one keeps SDAC.
            online.Controller.RefreshWidgetItems();
            offline.Controller.RefreshWidgetItems();

            Assert.Equal(new[] { "SDSP" }, Shown(online, DevicePictures));
            Assert.Equal(new[] { "SDAC" }, Shown(offline, DevicePictures));
        }

        [Fact]
        public void WidgetLackingOneOfTheFourPicturesChangesNone()
        {
            _Dtm.Device.SetValue("Model_data", "SD-D58(NP)");
            // The header comes from HeaderWidgetDC without GHImage, and the device widget comes
            // from DeviceImage without SDSP.
            var header = Build(Without("HeaderWidgetDC", "GHImage"), OperationMode.Online);
            var device = Build(Without("DeviceImage", "SDSP"), OperationMode.Online);
            device.Controller.RefreshWidgetItems();

            // With the NP model a full header would show NPImage. Lacking GHImage, it keeps
            // SDImage, and the device widget keeps SDAC even after a refresh.
            Assert.Equal(new[] { "SDImage" }, Shown(header, HeaderPictures));
            Assert.Equal(new[] { "SDAC" }, Shown(device, DevicePictures));
        }
    }
}
