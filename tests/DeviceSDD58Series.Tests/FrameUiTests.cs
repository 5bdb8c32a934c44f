/*
 * Tests the link between a DeviceSDD58SeriesDtm and its UI. FrameUiTests drive DeviceSDD58FrameUi,
 * whose calls reach the DTM's UI connector. They cover message boxes, progress and audit-trail
 * lines in the DTM's log, popups and methods launched by operation mode, reads and writes reaching
 * the DTM's device, and the user level. BOConnectorTests send events either from the DTM to
 * registered UIs or straight into the connector from UIDeviceModel. They then check the model's
 * operation mode and the language of the device strings. Each test gets a fresh DTM and fresh
 * loggers.
 */
using System;
using System.Linq;
using DeviceSDD58Series.DTMBO;
using DeviceSDD58Series.UI;
using Jigfdt.Fdt100;
using uDPI.Common;
using uDPI.DataTypes;
using uDPI.Log;
using uDPI.DataTypes.DataValues;
using uDTM.DataTypes;
using OperationMode = uDPI.Common.OperationMode;
using uDTMBase.Common;
using Xunit;

namespace DeviceSDD58Series.Tests
{
    /// <summary>The UI's frame UI, talking to the DTM through the DTM's UI connector.</summary>
    public class FrameUiTests
    {
        private readonly DeviceSDD58SeriesDtm _Dtm = new DeviceSDD58SeriesDtm(DeviceSDD58SeriesDtm.AcDevice);
        private readonly Logger _Log = new Logger();

        private DeviceSDD58FrameUi FrameUi() { return new DeviceSDD58FrameUi(_Dtm, _Log); }

        [Fact]
        public void MessageBoxesAreAnsweredWithTheDefaultResult()
        {
            var frameUi = FrameUi();
            // The DTM has no Container, so ShowUserDialog answers with the message's default
            // result; every call here that passes no default gets None.
            Assert.Equal(MessageBoxResult.None, frameUi.ShowMessageBox("text"));
            Assert.Equal(MessageBoxResult.None, frameUi.ShowMessageBox("text", "title"));
            // The reply is a result name, not an FDTUserMessageRoot document.
            Assert.Equal(MessageBoxResult.None, frameUi.ShowMessageBox("text", "title", MessageButtons.YesNo));
            Assert.Equal(MessageBoxResult.None, frameUi.ShowMessageBox("text", "title", MessageButtons.YesNo, MessageType.Question));
            // Only an explicit default of Yes changes the answer.
            Assert.Equal(MessageBoxResult.Yes, frameUi.ShowMessageBox("text", "title", MessageButtons.YesNo, MessageType.Question, MessageBoxResult.Yes));
            // DtmBase logs "Dialog {title}: {text lines} -> {answer}", and this matches the last
            // call.
            Assert.Contains(_Dtm.Logger.Lines, l => l.Contains("Dialog title: text -> Yes"));
        }

        [Fact]
        public void ProgressMovesOnlyForTheCurrentTransaction()
        {
            var frameUi = FrameUi();
            // Two ShowProgress calls give two transaction ids; only the later one counts as
            // current.
            var stale = frameUi.ShowProgress("Writing", null);
            var current = frameUi.ShowProgress("Writing", null);
            frameUi.UpdateProgress(new ProgressInfo(40) { TransactionId = current, Message = "Writing" });
            frameUi.UpdateProgress(new ProgressInfo(70) { TransactionId = stale, Message = "Writing" });
            frameUi.EndShowProgress(new ProgressInfo(100) { TransactionId = current, Message = "Done" });

            // Each ShowProgress logs 0%, the current id's 40% goes through, the stale id's 70%
            // does not, and EndShowProgress logs 100% with its own message. Substring strips the
            // "INFO " prefix, and the list must match the DTM's whole log.
            Assert.Equal(new[] { "Progress 0% Writing", "Progress 0% Writing", "Progress 40% Writing", "Progress 100% Done" },
                _Dtm.Logger.Lines.Select(l => l.Substring("INFO ".Length)));
            // The dropped update is reported in the frame UI's own log, not in the DTM's.
            Assert.Contains(_Log.Lines, l => l.Contains("TransactionId is mismatched"));
        }

        [Fact]
        public void AuditTrailChangeReachesTheDtmLog()
        {
            // A change of Pressure from 1.5 to 2.5 must reach DtmBase.LogAuditTrailEvent, and the
            // single log line must carry both values in the "Name: ... & Value: ..." form.
            FrameUi().NotifyAuditTrailEvents(new DpiList<AuditTrailNotification> {
                new ParameterChangeNotification { BeforeChange = new ReadResult("Pressure", "1.5", IOStatus.IO_QUALITY_GOOD_DATA),
                    AfterChange = new ReadResult("Pressure", "2.5", IOStatus.IO_QUALITY_GOOD_DATA) } }, "Apply", true);

            Assert.Contains(_Dtm.Logger.Lines, l => l.Contains("Name: Pressure & Value: 1.5") && l.Contains("Name: Pressure & Value: 2.5"));
        }

        [Fact]
        public void PopupsLaunchOnlineAndOfflineMethodsOnlyOnline()
        {
            var frameUi = FrameUi();
            string popup = null, method = null;
            // ShowPopup and ShowMethod are events that carry the name that was launched.
            frameUi.ShowPopup += name => popup = name;
            frameUi.ShowMethod += name => method = name;

            // The DTM starts offline, where the popup launches but the method does not.
            frameUi.LaunchPopup("Popup");
            frameUi.LaunchMethod("Method");
            Assert.Equal("Popup", popup);
            Assert.Null(method);

            _Dtm.GoOnline();
            // popup is reset so that the next assert proves the popup launched again once online.
            popup = null;
            frameUi.LaunchPopup("Popup");
            frameUi.LaunchMethod("Method");
            Assert.Equal("Popup", popup);
            Assert.Equal("Method", method);
        }

        [Fact]
        public void WrittenValueReadsBackFromTheDeviceAndUnknownNamesReadBad()
        {
            _Dtm.GoOnline();
            var frameUi = FrameUi();
            var context = new OperationContext { OperationMode = OperationMode.Online };
            DpiList<WriteResult> written;
            // Write and Read pass through the DTM's Write and Read as XML text. DtmBase blocks on
            // the server device's read before serializing the results, so read is filled when Read
            // returns.
            frameUi.Write(context, new DpiList<WriteSpecifier> { new WriteSpecifier("Pressure", new DataValue("2.5")) }, out written);
            DpiList<ReadResult> read;
            frameUi.Read(context, new DpiList<ReadSpecifier> { new ReadSpecifier("Pressure"), new ReadSpecifier("No_such_item") }, out read);

            Assert.False(written.Single().IsStatusBad());
            Assert.Equal("2.5", read[0].GetValue());
            // The unknown item comes back with a bad status, while the known item in the same read
            // still gets its value.
            Assert.True(read[1].IsStatusBad());
            string value;
            // Reading the DTM's device directly shows the written value reached the device itself.
            Assert.True(_Dtm.Device.TryRead("Pressure", out value) && value == "2.5");
        }

        [Fact]
        public void ObserverUserIsSeenAsObserver()
        {
            // UserLevel starts as Operator; a new frame UI made after setting Observer reports an
            // observer.
            Assert.False(FrameUi().IsObserver());
            _Dtm.UserLevel = UserLevel.Observer;
            Assert.True(FrameUi().IsObserver());
        }
    }

    /// <summary>What the DTM tells the UI, through the BO connector of the UI device model.</summary>
    public class BOConnectorTests
    {
        private readonly DeviceSDD58SeriesDtm _Dtm = new DeviceSDD58SeriesDtm(DeviceSDD58SeriesDtm.AcDevice);
        private readonly UIDeviceModel _Model;

        public BOConnectorTests()
        {
            _Model = new UIDeviceModel(_Dtm);
            _Model.InitializeLogger();
        }

        [Fact]
        public void DtmAnswersTheMenuAndTellsTheUiOfItsStateAndLanguage()
        {
            IFdtContainer container = null;
            int mode = 2;
            // A function with no menu group returns null, and the DTM keeps no connector for it.
            Assert.Null(_Dtm.OnActiveXInit("ui-1", "NoSuchFunction", _Model.GetDtmBOConnector(), ref container, ref mode));
            // For Parameter the connector is kept under ui-1, the function name is returned, and
            // mode is overwritten from 2 to Offline.
            Assert.Equal("Parameter", _Dtm.OnActiveXInit("ui-1", "Parameter", _Model.GetDtmBOConnector(), ref container, ref mode));
            Assert.Equal(OperationMode.Offline, (OperationMode)mode);

            // The connector kept for ui-1 relays both events: the model goes online, and LCID 1031
            // turns lbl_Grp_Device into Gerät.
            _Dtm.GoOnline();
            _Dtm.ChangeLanguage(1031);
            Assert.Equal(OperationMode.Online, _Model.OperationMode);
            Assert.Equal("Gerät", _Model.Device.ResourceProvider.GetString("lbl_Grp_Device"));

            // After release the DTM holds no connector for ui-1, so GoOffline reaches no UI and
            // the model stays Online.
            _Dtm.OnActiveXRelease("ui-1");
            _Dtm.GoOffline();
            Assert.Equal(OperationMode.Online, _Model.OperationMode);
        }


        [Fact]
        public void LanguageEventSwitchesTheDeviceStrings()
        {
            var connector = _Model.GetDtmBOConnector();
            // The strings are English before any language event arrives.
            Assert.Equal("Device", _Model.Device.ResourceProvider.GetString("lbl_Grp_Device"));

            Assert.True(connector.NotifyDtmEvent(EventTypes.OnLanguageChanged, "1031"));
            Assert.Equal("Gerät", _Model.Device.ResourceProvider.GetString("lbl_Grp_Device"));
            // An argument that is not a number returns false and leaves the German strings in
            // place.
            Assert.False(connector.NotifyDtmEvent(EventTypes.OnLanguageChanged, "de"));
            Assert.Equal("Gerät", _Model.Device.ResourceProvider.GetString("lbl_Grp_Device"));
        }

        [Fact]
        public void EventsWhoseArgumentDoesNotParseChangeNothing()
        {
            var connector = _Model.GetDtmBOConnector();
            // The model starts Online so that any wrongly accepted event would show as a change.
            _Model.OperationMode = OperationMode.Online;

            // OnlineStateChanged takes the text "true" or "false", as DtmBase sends it, so "0" is
            // refused.
            Assert.False(connector.NotifyDtmEvent(EventTypes.OnlineStateChanged, "0"));
            Assert.False(connector.NotifyDtmEvent(EventTypes.OnDeviceConnect, "yes"));
            Assert.False(connector.NotifyDtmEvent(EventTypes.MultiSensorEvent, "done"));
            Assert.Equal(OperationMode.Online, _Model.OperationMode);
            // OnDeviceConnect with "true" is accepted and leaves the model Offline.
            Assert.True(connector.NotifyDtmEvent(EventTypes.OnDeviceConnect, "true"));
            Assert.Equal(OperationMode.Offline, _Model.OperationMode);
        }
    }
}
