// Stand-in for the FDT 1.x interfaces (Jigfdt.Fdt100) between a frame application and a DTM.
namespace Jigfdt.Fdt100
{
    /// <summary>A DTM as the frame holds it.</summary>
    public interface IDtm { }

    /// <summary>The frame's container of a DTM's user interface.</summary>
    public interface IFdtContainer { }

    public interface IFdtActiveX
    {
        bool CloseActiveXControlRequest(string invokeId);
    }

    /// <summary>The frame's user dialogs: shows a DTM's FDT user message (XML text) and answers the name of the button pressed.</summary>
    public interface IFdtDialog
    {
        string UserDialog(string userMessage);
    }
}
