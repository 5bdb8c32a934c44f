// Stand-in for the maker's framework: uDPI.Interfaces (the frame UI: what the UI asks of the frame through the DTM).
using System;
using uDPI.Common;
using uDPI.DataTypes;
using uDPI.Delegates;

namespace uDPI.Interfaces
{
    /// <summary>
    /// The frame as the UI sees it: messages, progress, audit trail, reads and writes of the
    /// device, and the popups and methods that the frame asks the UI to show.
    /// </summary>
    public interface IFrameUi : IDisposable
    {
        event ShowPopupDelegate ShowPopup;
        event ShowMethodDelegate ShowMethod;

        void NotifyAuditTrailEvents(DpiList<AuditTrailNotification> auditTrailNotifications, string additionalDescription, bool isOnlineNotification);
        MessageBoxResult ShowMessageBox(string messageBoxText);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageButtons button);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageButtons button, MessageType messageType);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageButtons button, MessageType messageType, MessageBoxResult defaultResult);
        Guid ShowProgress(string message, CancelEventHandler cancelCallback);
        void UpdateProgress(ProgressInfo progressInfo);
        void EndShowProgress(ProgressInfo progressInfo);
        void LaunchPopup(string popupName);
        void LaunchMethod(string methodName);
        void Read(OperationContext context, DpiList<ReadSpecifier> itemsToRead, out DpiList<ReadResult> readResults);
        void Write(OperationContext context, DpiList<WriteSpecifier> itemsToWrite, out DpiList<WriteResult> resultCollection);
        bool IsObserver();
    }
}
