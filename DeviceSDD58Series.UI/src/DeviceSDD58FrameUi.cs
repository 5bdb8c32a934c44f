/*
 * Bridges the device screen and the frame application. Each request is serialized to a string and
 * passed through the UI connector, and any reply string is deserialized back into device-side
 * types. Message boxes, audit-trail entries, progress bars and parameter reads and writes all
 * follow that path. The DTM info read in the constructor is kept only for the observer check.
 * Pop-up and method launches fetch fresh DTM info on every call and raise the ShowPopup or
 * ShowMethod events only in allowed states. The progress calls share one stored transaction id, so
 * ShowProgress must run before UpdateProgress or EndShowProgress.
 */
using System;
using System.Collections.Generic;
using uDPI.Common;
using uDPI.DataTypes;
using uDPI.Delegates;
using uDPI.Interfaces;
using uDPI.Log;
using uDTM.Core;
using uDTM.DataTypes;
using uDTMBase.Common;

namespace DeviceSDD58Series.UI
{
    /// <summary>
    /// Dispose clears the connector, the logger and both event delegates, so an instance is not
    /// meant to be used after it has been disposed.
    /// </summary>
    public class DeviceSDD58FrameUi : IFrameUi, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Every frame request in this class goes through this connector; it is null only if null
        /// was passed in or after Dispose.
        /// </summary>
        private IUDtmUIConnector _UDtmUIConnector;
        private ILogger _Log;
        private CancelEventHandler _CancelCallback;
        private string _ProgressMessage;
        /// <summary>
        /// Holds the id returned by the latest ShowProgress; it is Guid.Empty before the first
        /// call. A later ShowProgress replaces it, so updates that carry an older id are rejected.
        /// </summary>
        private Guid _ProgressId;

        #endregion
        /// <summary>
        /// This snapshot is taken once in the constructor. It stays null when the connector is
        /// null, returns no info, or returns text that does not deserialize. IsObserver is its only
        /// reader.
        /// </summary>
        private DtmInfo _DtmInfo;
        #region Events

        /// <summary>
        /// Both events store their subscribers in protected backing delegates, which the custom add
        /// and remove accessors combine into. The launch methods invoke these delegates directly
        /// and check them for null first.
        /// </summary>
        protected ShowPopupDelegate _ShowPopup;

        public event ShowPopupDelegate ShowPopup
        {
            add { _ShowPopup += value; }
            remove { _ShowPopup -= value; }
        }

        protected ShowMethodDelegate _ShowMethod;

        public event ShowMethodDelegate ShowMethod
        {
            add { _ShowMethod += value; }
            remove { _ShowMethod -= value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the frame UI and reads the DTM info from the connector
        /// </summary>
        /// <param name="uDtmUIConnector"></param>
        /// <param name="logger"></param>
        public DeviceSDD58FrameUi(IUDtmUIConnector uDtmUIConnector, ILogger logger)
        {
            _UDtmUIConnector = uDtmUIConnector;
            _Log = logger;
            
            // A null connector is accepted here, which leaves _DtmInfo null; the logger, however,
            // must be non-null whenever the connector returns null info, because it is used
            // without a check.
            if (_UDtmUIConnector != null)
            {
                string connectorDtmInfo = _UDtmUIConnector.GetDtmInfo();
                if (connectorDtmInfo == null)
                {
                    _Log.Error("DeviceDtmSDD58FrameUi:DtmInfo is null");
                    return;
                }

                // A failed deserialization is only logged. Construction still succeeds, and the
                // null _DtmInfo surfaces later in IsObserver.
                _DtmInfo = Serializer<DtmInfo>.Deserialize(connectorDtmInfo); 
                if (_DtmInfo == null)
                {
                    _Log.Error("DeviceDtmSDD58FrameUi:DtmInfo is null.Failed to get DTM State");
                }
            }

        }

        #endregion
        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Cleanup here only drops references, so subscribers and the connector can be collected;
        /// the connector itself is not disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _UDtmUIConnector = null;
                _Log = null;
                _CancelCallback = null;
                _ShowMethod = null;
                _ShowPopup = null;
            }
        }
        #endregion
        #region Interfaces implementation

        /// <summary>
        /// interface method 
        /// Notify any changes happening in the variable (Audit trail)
        /// </summary>
        /// <param name="auditTrailNotifications">DpiList<AuditTrailNotification></param>
        /// <param name="additionalDescription">string</param>
        /// <param name="isOnlineNotification">bool</param>
        public void NotifyAuditTrailEvents(DpiList<AuditTrailNotification> auditTrailNotifications, string additionalDescription, bool isOnlineNotification)
        {
            // A single AuditTrailEvent collects every notification. Each parameter change
            // overwrites its variable slot and each function notification overwrites its function
            // slot. For changes A then B, only B is sent, together with the last function entry,
            // if there is one.
            FdtAuditTrail fdtAuditTrailEvent = new FdtAuditTrail();
            AuditTrailEvent auditTrailEvent = new AuditTrailEvent();
            auditTrailEvent.Descriptor = additionalDescription;
            // The list must be non-null, because foreach over null throws; null entries inside the
            // list are skipped.
            foreach (var auditTrailNotification in auditTrailNotifications)
            {
                if (auditTrailNotification != null)
                {
                    AuditTrailVariableEvent auditTrailVariableEvent = null;
                    AuditTrailFunctionEvent auditTrailFunctionEvent = null;
                    if (auditTrailNotification is ParameterChangeNotification)
                    {
                        auditTrailVariableEvent = new AuditTrailVariableEvent();
                        ParameterChangeNotification parameterChangeNotification = auditTrailNotification as ParameterChangeNotification;
                        // Name is read without a null check, so BeforeChange must be present. The
                        // display strings below use null-conditional access, and string.Format
                        // renders a missing name or value as empty text.
                        auditTrailVariableEvent.Name = parameterChangeNotification.BeforeChange.Name;
                        auditTrailVariableEvent.ChangedFrom = new ChangedFrom();
                        auditTrailVariableEvent.ChangedFrom.AuditTrailVariable = new AuditTrailVariable();
                        auditTrailVariableEvent.ChangedFrom.AuditTrailVariable.Display = string.Format("Name: {0} & Value: {1}", parameterChangeNotification?.BeforeChange?.Name, parameterChangeNotification?.BeforeChange?.Value);
                        auditTrailVariableEvent.ChangedTo = new ChangedTo();
                        auditTrailVariableEvent.ChangedTo.AuditTrailVariable = new AuditTrailVariable();
                        // The display text has the form "Name: X & Value: Y"; for a change from 5
                        // to 7 on a parameter P, it reads "Name: P & Value: 5" before and "Name: P
                        // & Value: 7" after.
                        auditTrailVariableEvent.ChangedTo.AuditTrailVariable.Display = string.Format("Name: {0} & Value: {1}", parameterChangeNotification?.AfterChange?.Name, parameterChangeNotification?.AfterChange?.Value);
                        auditTrailEvent.AuditTrailVariableEvent = auditTrailVariableEvent;
                    }
                    else if (auditTrailNotification is FunctionNotication)
                    {
                        auditTrailFunctionEvent = new AuditTrailFunctionEvent();
                        // A FunctionNotication that is neither a start nor an end notification
                        // still replaces the function slot, but with its Display left unset.
                        if (auditTrailNotification is FunctionStartNotification)
                        {
                            FunctionStartNotification functionStartNotification = auditTrailNotification as FunctionStartNotification;
                            auditTrailFunctionEvent.Display = string.Format("Function Name: {0} & Descriptor: {1}", functionStartNotification?.Name, functionStartNotification?.Descriptor);
                        }
                        else if (auditTrailNotification is FunctionEndNotification)
                        {
                            FunctionEndNotification functionEndNotification = auditTrailNotification as FunctionEndNotification;
                            auditTrailFunctionEvent.Display = string.Format("Function Name: {0} & Descriptor: {1} & Result {2} & FailureInfo {3}", functionEndNotification?.Name, functionEndNotification?.Descriptor, functionEndNotification?.ExecutionResult, functionEndNotification?.FailureInfo);
                        }
                        auditTrailEvent.AuditTrailFunctionEvent = auditTrailFunctionEvent;
                    }
                }
            }
            fdtAuditTrailEvent.AuditTrailEvent = auditTrailEvent;
            string fdtAuditTrailEventMessage = fdtAuditTrailEvent.ToString();
            // An empty result is treated as a serialization failure: it is logged and nothing
            // reaches the frame. Note that _Log is dereferenced here without a null check.
            if (string.IsNullOrEmpty(fdtAuditTrailEventMessage))
            {
                _Log.Error("DeviceDtmSDD58FrameUi::NotifyAuditTrailEvents:Unable to invoke audit trail event, failed to serialize the fdtAuditTrailEvent");
                return;
            }
            // If the connector has already been cleared, the entry is dropped without a log
            // message.
            _UDtmUIConnector?.LogAuditTrailEvent(fdtAuditTrailEventMessage);
        }

        /// <summary>
        /// interface method
        /// Notify user with a message dialog
        /// </summary>
        /// <param name="messageBoxText">string</param>
        public MessageBoxResult ShowMessageBox(string messageBoxText)
        {
            // This overload sends the text with no title, an OK button and the Information type.
            // Enum.Parse maps the frame's reply by member name or number; a null, empty or unknown
            // reply throws instead of returning None.
            string fdtUserMessageEvent = Serializer<FDTUserMessage>.Serialize(new FDTUserMessage()
            {
                TextLine = new List<TextLine>() { new TextLine() { String = messageBoxText } },
                MessageButtons = MessageButtons.Ok,
                MessageType = MessageType.Information,
                ResultStatus = ResultStatus.IsDefault
            });
            if (string.IsNullOrEmpty(fdtUserMessageEvent))
            {
                _Log.Error("DeviceDtmSDD58FrameUi::ShowMessaageBox:Unable to show an user dialog, failed to serialize the fdtUserMessage");
                return MessageBoxResult.None;
            }
            string fdtUserMessageEventResponse = _UDtmUIConnector.ShowUserDialog(fdtUserMessageEvent);
            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), fdtUserMessageEventResponse);
        }

        /// <summary>
        /// interface method
        /// Notify user with a message dialog
        /// </summary>
        /// <param name="messageBoxText">string</param>
        /// <param name="caption">string</param>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption)
        {
            string fdtUserMessageEvent = Serializer<FDTUserMessage>.Serialize(new FDTUserMessage()
            {
                Title = caption,
                TextLine = new List<TextLine>() { new TextLine() { String = messageBoxText } },
                MessageButtons = MessageButtons.Ok,
                MessageType = MessageType.Information,
                ResultStatus = ResultStatus.IsDefault
            });
            if (string.IsNullOrEmpty(fdtUserMessageEvent))
            {
                _Log.Error("DeviceDtmSDD58FrameUi::ShowMessaageBox:Unable to show an user dialog, failed to serialize the fdtUserMessage");
                return MessageBoxResult.None;
            }
            string fdtUserMessageEventResponse = _UDtmUIConnector.ShowUserDialog(fdtUserMessageEvent);
            // Of the parsing overloads, this is the only one that maps an empty reply to None
            // instead of letting Enum.Parse throw.
            if (string.IsNullOrEmpty(fdtUserMessageEventResponse))
            {
                return MessageBoxResult.None;
            }
            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), fdtUserMessageEventResponse);
        }

        /// <summary>
        /// interface method
        /// Notify user with a message dialog
        /// </summary>
        /// <param name="messageBoxText">string</param>
        /// <param name="caption">string</param>
        /// <param name="button">MessageButtons</param>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageButtons button)
        {
            string fdtUserMessageEvent = Serializer<FDTUserMessage>.Serialize(new FDTUserMessage()
            {
                Title = caption,
                TextLine = new List<TextLine>() { new TextLine() { String = messageBoxText } },
                MessageButtons = button,
                MessageType = MessageType.Information,
                ResultStatus = ResultStatus.IsDefault
            });
            if (string.IsNullOrEmpty(fdtUserMessageEvent))
            {
                _Log.Error("DeviceDtmSDD58FrameUi::ShowMessaageBox:Unable to show an user dialog, failed to serialize the fdtUserMessage");
                return MessageBoxResult.None;
            }
            string fdtUserMessageEventResponse = _UDtmUIConnector.ShowUserDialog(fdtUserMessageEvent);
            MessageBoxResult result = MessageBoxResult.None;
            // Unlike the other overloads, this one reads the reply as an FDTUserMessageRoot
            // document and takes its ResultMessage. A reply that does not deserialize, or that
            // lacks the inner message, yields None.
            FDTUserMessageRoot userMessageRoot = Serializer<FDTUserMessageRoot>.Deserialize(fdtUserMessageEventResponse);
            if(userMessageRoot != null && userMessageRoot.FDTUserMessage != null)
            {
                result = userMessageRoot.FDTUserMessage.ResultMessage;
            }
            return result;

        }

        /// <summary>
        /// interface method
        /// Notify user with a message dialog
        /// </summary>
        /// <param name="messageBoxText">string</param>
        /// <param name="caption">string</param>
        /// <param name="button">MessageButtons</param>
        /// <param name="messageType">MessageType</param>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageButtons button, MessageType messageType)
        {
            string fdtUserMessageEvent = Serializer<FDTUserMessage>.Serialize(new FDTUserMessage()
            {
                Title = caption,
                TextLine = new List<TextLine>() { new TextLine() { String = messageBoxText } },
                MessageButtons = button,
                MessageType = messageType,
                ResultStatus = ResultStatus.IsDefault
            });
            if (string.IsNullOrEmpty(fdtUserMessageEvent))
            {
                _Log.Error("DeviceDtmSDD58FrameUi::ShowMessaageBox:Unable to show an user dialog, failed to serialize the fdtUserMessage");
                return MessageBoxResult.None;
            }
            string fdtUserMessageEventResponse = _UDtmUIConnector.ShowUserDialog(fdtUserMessageEvent);
            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), fdtUserMessageEventResponse);
        }

        /// <summary>
        /// interface method
        /// Notify user with a message dialog
        /// </summary>
        /// <param name="messageBoxText">string</param>
        /// <param name="caption">string</param>
        /// <param name="button">MessageButtons</param>
        /// <param name="messageType">MessageType</param>
        /// <param name="defaultResult">MessageBoxResult</param>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageButtons button, MessageType messageType, MessageBoxResult defaultResult)
        {
            // The caller's default is sent both as MessageDefault and as the initial
            // ResultMessage. It is also what this overload returns if serialization fails, where
            // the other overloads return None.
            string fdtUserMessageEvent = Serializer<FDTUserMessage>.Serialize(new FDTUserMessage()
            {
                Title = caption,
                TextLine = new List<TextLine>() { new TextLine() { String = messageBoxText } },
                MessageButtons = button,
                MessageType = messageType,
                MessageDefault = defaultResult,
                ResultMessage = defaultResult,
                ResultStatus = ResultStatus.IsDefault
            });
            if (string.IsNullOrEmpty(fdtUserMessageEvent))
            {
                _Log.Error("DeviceDtmSDD58FrameUi::ShowMessaageBox:Unable to show an user dialog, failed to serialize the fdtUserMessage");
                return defaultResult;
            }
            string fdtUserMessageEventResponse = _UDtmUIConnector.ShowUserDialog(fdtUserMessageEvent);
            return (MessageBoxResult)Enum.Parse(typeof(MessageBoxResult), fdtUserMessageEventResponse);
        }

        /// <summary>
        /// interface method
        /// This method sets the progress bar whhen operations could take more time. Eg; writing of parameters
        /// </summary>
        /// <param name="message">string</param>
        /// <param name="cancelCallback">CancelEventHandler</param>
        /// <returns>Guid</returns>
        public Guid ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            // The bar opens at 0 percent with the caller's text. The new id is stored before it is
            // returned, so only updates carrying this id are accepted until the next ShowProgress.
            _CancelCallback = cancelCallback;
            _ProgressMessage = message;
            _UDtmUIConnector.DisplayProgressBar(0, message, true);
            return _ProgressId = Guid.NewGuid();
        }

        /// <summary>
        /// interface method
        /// Update progress bar UI
        /// </summary>
        /// <param name="progressInfo">ProgressInfo</param>
        public void UpdateProgress(ProgressInfo progressInfo)
        {
            // A null ProgressInfo is logged and ignored, so the bar keeps its last displayed
            // state.
            if (progressInfo == null)
            {
                _Log.Error("DeviceDtmSDD58FrameUi::UpdateProgress:Failed to update progress, invalid input arguments");
                return;
            }
            // For example, if ShowProgress returned G1 and later G2, an update carrying G1 is
            // logged and dropped, and only G2 updates move the bar.
            if (_ProgressId != progressInfo.TransactionId)
            {
                _Log.Error("DeviceDtmSDD58FrameUi::UpdateProgress:Failed to update progress, TransactionId is mismatched");
                return;// This Transaction ID was not sent by DTM.
            }
            // The percentage is cast to short and passed on without being clamped to 0–100. The
            // third argument stays true, as in ShowProgress.
            _UDtmUIConnector.DisplayProgressBar((short)progressInfo.PercentComplete, progressInfo.Message, true);
        }

        /// <summary>
        /// interface method
        /// End progress bar UI
        /// </summary>
        /// <param name="progressInfo">ProgressInfo</param>
        public void EndShowProgress(ProgressInfo progressInfo)
        {
            // Ending follows the same checks and sends the same DisplayProgressBar call as
            // UpdateProgress. The stored id is not cleared, so updates with that id are still
            // accepted afterwards.
            if (progressInfo == null)
            {
                _Log.Error("DeviceDtmSDD58FrameUi::EndShowProgress:Failed to endShow progress, invalid input arguments");
                return;
            }
            if (_ProgressId != progressInfo.TransactionId)
            {
                _Log.Error("DeviceDtmSDD58FrameUi::EndShowProgress:Failed to update progress, TransactionId is mismatched");
                return;// This Transaction ID was not sent by DTM.
            }
            _UDtmUIConnector.DisplayProgressBar((short)progressInfo.PercentComplete, progressInfo.Message, true);
        }


        /// <summary>
        /// Interface method
        /// the event will be raised when a popup has to be noifty to the container i.e DTM
        /// </summary>
        /// <param name="popupName">string</param>
        public void LaunchPopup(string popupName)
        {
            // The subscriber check runs before the connector is queried, so nothing is fetched
            // when no one would receive the pop-up.
            if (_ShowPopup == null)
            {
                _Log.Error("DeviceDtmSDD58FrameUi::LaunchPopup: Failed to load ShowOverlay event.");
                return;
            }
            // The state is re-read from the connector on each launch rather than taken from the
            // constructor snapshot, so it reflects the DTM at the moment of the call.
            string connectorDtmInfo = _UDtmUIConnector.GetDtmInfo();
            if(connectorDtmInfo == null)
            {
                _Log.Error("DeviceDtmSDD58FrameUi::LaunchPopup:DtmInfo is null");
                return;
            }
            DtmInfo dtmInfo = Serializer<DtmInfo>.Deserialize(connectorDtmInfo);
            if (dtmInfo == null)
            {
                _Log.Error("DeviceDtmSDD58FrameUi::LaunchPopup:DtmInfo is null.Failed to get DTM State");
                return;
            }
            // Pop-ups are allowed in both Online and Offline; any other state is logged at Info
            // level and the event is not raised.
            if (dtmInfo.StateMachine == DTMState.Online || dtmInfo.StateMachine == DTMState.Offline)
            {
                _ShowPopup(popupName);
            }
            else
            {
                _Log.Info(string.Format("DeviceDtmSDD58FrameUi::LaunchPopup:current dtm state is {0}", dtmInfo.StateMachine));
            }
        }

        /// <summary>
        /// interface method
        /// the event will be raised to launch a method when the DTM is online
        /// </summary>
        /// <param name="methodName">string</param>
        public void LaunchMethod(string methodName)
        {
            // This mirrors LaunchPopup: a subscriber must exist before DTM info is fetched.
            if (_ShowMethod == null)
            {
                _Log.Error("DeviceDtmSDD58FrameUi::LaunchMethod: methodOverlay is null.failed to Launch method overlay.");
                return;
            }
            string connectorDtmInfo = _UDtmUIConnector.GetDtmInfo();
            if (connectorDtmInfo == null)
            {
                _Log.Error("DeviceDtmSDD58FrameUi::LaunchMethod:DtmInfo is null");
                return;
            }
            DtmInfo dtmInfo = Serializer<DtmInfo>.Deserialize(connectorDtmInfo);
            if (dtmInfo == null)
            {
                _Log.Error("DeviceDtmSDD58FrameUi::LaunchMethod:DtmInfo is null.Failed to get DTM State");
                return;
            }
            // Methods are stricter than pop-ups: Offline is refused as well, and only Online
            // raises ShowMethod.
            if (dtmInfo.StateMachine == DTMState.Online)
            {
                _ShowMethod(methodName);
            }
            else
            {
                _Log.Info(string.Format("DeviceDtmSDD58FrameUi::LaunchMethod:current dtm state is {0}", dtmInfo.StateMachine));
            }

        }

        /// <summary>
        /// Reads data through the UI connector
        /// </summary>
        /// <param name="context">OperationContext object</param>
        /// <param name="itemsToRead">read data specification request</param>
        /// <param name="readResults">Read data response</param>
        public void Read(OperationContext context, DpiList<ReadSpecifier> itemsToRead, out DpiList<ReadResult> readResults)
        {
            // The out value is null before any work starts, so every early return leaves
            // readResults null.
            readResults = null;
            string dataToRead = Serializer<DpiList<ReadSpecifier>>.Serialize(itemsToRead);
            string operationContext = Serializer<OperationContext>.Serialize(context);
            // Both serialized strings must be non-empty and the connector present; otherwise the
            // call is logged and the device is never contacted.
            if (string.IsNullOrEmpty(dataToRead) || string.IsNullOrEmpty(operationContext) || _UDtmUIConnector == null)
            {
                _Log?.Error("DeviceDtmSDD58FrameUi::Read: Serialization Failed, IUDtmUIConnector or dataList and operationContext pointers are NULL, Returning Bad StatusCode");
                return;
            }

            string readData = string.Empty;
            // The connector fills readData through the ref argument; if it leaves the string
            // empty, the deserialized list is null and the failure branch below is taken.
            _UDtmUIConnector.Read(operationContext, dataToRead, ref readData);
            DpiList<ReadResult> listResult = Serializer<DpiList<ReadResult>>.Deserialize(readData);
            // A non-null list is returned as it is, including an empty list; per-item status is
            // left for the caller to inspect.
            if (listResult != null)
            {
                readResults = listResult;
                return;
            }

            _Log?.Error("DeviceDtmSDD58FrameUi::Read: Failed to Deserialize the replyData, Values attribute Contains NULL data");
            readResults = null;
        }


        /// <summary>
        /// Writes data through the UI connector
        /// </summary>
        /// <param name="context">OperationContext object</param>
        /// <param name="itemsToWrite">write data specification request</param>
        /// <param name="resultCollection">response from write data</param>
        public void Write(OperationContext context, DpiList<WriteSpecifier> itemsToWrite, out DpiList<WriteResult> resultCollection)
        {
            resultCollection = null;
            string operationContext = Serializer<OperationContext>.Serialize(context);
            string dataToWrite = Serializer<DpiList<WriteSpecifier>>.Serialize(itemsToWrite);
            // Write fails quietly on serialization errors or a missing connector, returning a null
            // collection without a log entry, unlike Read.
            if (string.IsNullOrEmpty(operationContext) || string.IsNullOrEmpty(dataToWrite)) return;
            string writeData = string.Empty;
            if (_UDtmUIConnector == null) return;
            _UDtmUIConnector?.Write(operationContext, dataToWrite, ref writeData);
            // The reply text is filled through the ref argument. Only a successful deserialization
            // sets resultCollection; otherwise it stays null and the failure is logged.
            DpiList<WriteResult> listResult = Serializer<DpiList<WriteResult>>.Deserialize(writeData);
            if (listResult != null)
            {
                resultCollection = listResult;
                return;
            }
            _Log?.Error("DeviceDtmSDD58FrameUi::Write: Failed to Deserialize the writeResults");
        }

        /// <summary>
        /// This method check whether we are in observer mode or not
        /// </summary>
        public bool IsObserver()
        {
            // The check uses the constructor snapshot, so a change of user level after
            // construction is not seen. _DtmInfo, UserInfo and FDTUserInformation are dereferenced
            // without checks, so they must have been read successfully.
            if(_DtmInfo.UserInfo.FDTUserInformation.UserLevel == UserLevel.Observer)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
