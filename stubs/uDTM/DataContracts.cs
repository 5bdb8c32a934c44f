// Stand-in for the maker's DTM engine: uDTM.Common.DataContracts (FDT documentation data) and uDTM.DataTypes.
using System.Collections.Generic;

namespace uDTM.DataTypes
{
    public enum OperationMode { Online, Offline }
}

namespace uDTM.Common.DataContracts
{
    public enum StatusFlag { Normal, NotAvailable }

    public class DocumentVariables
    {
        public string Name { get; set; }
        public List<DocumentVariables> ChildDocumentVariables { get; set; }
        public List<DocumentVariable> DocumentVariable { get; set; }
        public List<GraphicReference> GraphicReference { get; set; }
    }

    public class DocumentVariable
    {
        public string Name { get; set; }
        public string Descriptor { get; set; }
        public string Display { get; set; }
        public StatusFlag StatusFlag { get; set; }
        public Ranges Ranges { get; set; }
        public Unit Unit { get; set; }
    }

    public class GraphicReference { public string Path { get; set; } }
    public class Ranges { public List<Range> Range { get; set; } }
    public class Range { public RangeType LowerRange { get; set; } public RangeType UpperRange { get; set; } }
    public class RangeType { public NumberData NumberData { get; set; } }
    public class NumberData { public string Number { get; set; } }
    public class Unit { public EnumeratorVariable EnumeratorVariable { get; set; } }
    public class EnumeratorVariable { public FdtVariable Variable { get; set; } }
    public class FdtVariable { public EnumeratorEntry EnumeratorEntry { get; set; } }
    public class EnumeratorEntry { public string Name { get; set; } public uint Index { get; set; } }
}
