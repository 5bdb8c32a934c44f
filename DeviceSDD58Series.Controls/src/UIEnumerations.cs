using System;
namespace DeviceSDD58Series.Controls
{
    #region Enumerations

    /// <summary>
    /// Specifies the text alighnment.
    /// </summary>
    public struct Alignments
    {
        /// <summary>
        /// The text is centered to the left and right.
        /// </summary>
        public const string center = "center";
        /// <summary>
        /// The text is aligned to the left.
        /// </summary>
        public const string left = "left";
        /// <summary>
        /// The text is aligned to the right.
        /// </summary>
        public const string right = "right";
        /// <summary>
        /// The text is stretched to fill the whole line.
        /// </summary>
        public const string stretch = "stretch";
        /// <summary>
        /// The text is aligned to the bottom.
        /// </summary>
        public const string bottom = "bottom";
        /// <summary>
        /// The text is aligned to the top.
        /// </summary>
        public const string top = "top";
        /// <summary>
        /// The text is stretched to fill the whole line, except for the last one.
        /// </summary>
        public const string justify = "justify";
    }

    /// <summary>
    /// Specifies the style of a border.
    /// </summary>
    public enum ClassicBorderStyle
    {
      /// <summary>
      /// Values are implicit and start at 0 in declaration order, so inserting or reordering
      /// members changes their numeric values.
      /// </summary>
      None,
      Raised,
      RaisedPressed,
      RaisedFocused,
      Sunken,
      Etched,
      HorizontalLine,
      VerticalLine,
      TabRight,
      TabTop,
      TabLeft,
      TabBottom,
      ThinRaised,
      ThinPressed,
      AltRaised,
      AltPressed,
      RadioButton,
    }

    /// <summary>
    /// Control Style
    /// </summary>
    public enum ControlStyle
    {
        /// <summary>
        /// Default - Represents a control that follows a specific style as defined by the dtm.
        /// </summary>        
        Wave,

        /// <summary>
        /// Represents a line with tick-marks (like a meter) with an associated slider.
        /// </summary>        
        Line,

        /// <summary>
        /// Represents a bar with tick-marks and text below it along with an associated slider.
        /// </summary>
        TextUnit,

        /// <summary>
        /// Represents a control with all the DisplayValues in a single line.
        /// </summary>        
        Plain
    }

    /// <summary>
    /// Flags that specify the predefined formats that <see cref="DateTimeFormatter"/>
    /// object recognizes.
    /// </summary>
    public enum DateTimeFormat
    {
      /// <summary>
      /// The custom format for date/time string representation.
      /// </summary>
      Custom,
      /// <summary>
      /// Indicates a full date/time string representation.
      /// </summary>
      FullDateTime,
      /// <summary>
      /// Indicates a long date string representation.
      /// </summary>
      LongDate,
      /// <summary>
      /// Indicates a long time string representation.
      /// </summary>
      LongTime,
      /// <summary>
      /// Indicates a month-day date string representation.
      /// </summary>
      MonthDay,
      /// <summary>
      /// Indicates an RFC-1123 date string representation.
      /// </summary>
      Rfc1123,
      /// <summary>
      /// Indicates a short date string representation.
      /// </summary>
      ShortDate,
      /// <summary>
      /// Indicates a short time string representation.
      /// </summary>
      ShortTime,
      /// <summary>
      /// Indicates a sortable date/time string representation.
      /// </summary>
      SortableDateTime,
      /// <summary>
      /// Indicates a universal sortable string representation.
      /// </summary>
      UniversalSortableDateTime,
      /// <summary>
      /// Indicates a year-month date string representation.
      /// </summary>
      YearMonth,
    }

    /// <summary>
    /// Flags that specify the various parts of date/time string.
    /// </summary>
    public enum DateTimePart
    {
      /// <summary>
      /// Day of the month (dd).
      /// </summary>
      Day,
      /// <summary>
      /// Day of the week (dddd).
      /// </summary>
      DayName,
      /// <summary>
      /// AM/PM designator (tt).
      /// </summary>
      AmPmDesignator,
      /// <summary>
      /// Millisecond (fff)
      /// </summary>
      Millisecond,
      /// <summary>
      /// Hour (hh).
      /// </summary>
      Hour12,
      /// <summary>
      /// Hour (HH).
      /// </summary>
      Hour24,
      /// <summary>
      /// Time minute (mm).
      /// </summary>
      Minute,
      /// <summary>
      /// Month (MM).
      /// </summary>
      Month,
      /// <summary>
      /// Abbreviated month name (MMM).
      /// </summary>
      MonthName,
      /// <summary>
      /// Other string.
      /// </summary>
      Other,
      /// <summary>
      /// Time separator.
      /// </summary>
      Period,
      /// <summary>
      /// Time zone (z).
      /// </summary>
      TimeZone,
      /// <summary>
      /// Time second (ss).
      /// </summary>
      Second,
      /// <summary>
      /// Year (yyyy).
      /// </summary>
      Year,
    }

    /// <summary>
    /// Specifies the backgrounds usage of widgets.
    /// </summary>
    public enum BackgroundDrawingMode
    {
      /// <summary>
      /// The rendressing operation starts from the object background.</summary>
      FromObject,
      /// <summary>
      /// The rendering operation starts from the parent background.
      /// </summary>
      FromParent,
    }

    /// <summary>
    /// Trend Status
    /// </summary>
    public enum TrendStatus
    {
        /// <summary>
        /// To check failure error is occured
        /// </summary>
        IsFailureError = 1,
        /// <summary>
        /// To check alarm error is occured
        /// </summary>
        IsAlarmError = 2,
        /// <summary>
        /// To check Maitenance error is occurred
        /// </summary>
        IsMaitenanceError = 3,
        /// <summary>
        /// To check Inhabit error is occurred
        /// </summary>
        IsInhabitError = 4,
        /// <summary>
        /// To check initial error is occurred
        /// </summary>
        IsInitialError = 5,
        /// <summary>
        /// To check there is no error and all is normal
        /// </summary>
        IsNormal = 6
    }

    /// <summary>
    /// Flags that specify on which directions a <see cref="Spin"/> object
    /// can spin.
    /// </summary>
    [Flags()]
    public enum ValidSpinDirections
    {
      /// <summary>
      /// No direction.
      /// </summary>
      None = 0,
      /// <summary>
      /// Increase direction.
      /// </summary>
      Increase = 0x00000001,
      /// <summary>
      /// Decrease direction.
      /// </summary>
      Decrease = 0x00000002,
    }

    /// <summary>
    /// Enumerates the possible spin directions.
    /// </summary>
    public enum SpinDirection
    {
      /// <summary>
      /// Increase direction.
      /// </summary>
      Increase,
      /// <summary>
      /// Decrease direction.
      /// </summary>
      Decrease,
    }

    #endregion

    #region common imagepath from enum 03.30.09

    /// <summary>
    /// Specifies the image property of the Good image.
    /// </summary>
    public struct Images
    {
        /// <summary>
        /// Image file names, looked up by exact name including the extension.
        /// </summary>
        public const string bad = "Bad.gif";
        public const string degraded = "Degraded.gif";
        public const string simulated = "Simulated.gif";
        public const string good = "Good.gif";
    }

    /// <summary>
    /// Specifies the image state constants.
    /// </summary>
    public struct ImageStateConstants
    {
        /// <summary>
        /// These values are case-sensitive text. "method" is lower case while the others are
        /// capitalized.
        /// </summary>
        public const string good = "Good";
        public const string polled = "Polled";
        public const string burst = "Burst";
        public const string method = "method";
    }
    /// <summary>
    /// Specifies the device image.
    /// </summary>
    public struct DeviceImage
    {
        /// <summary>
        /// Device names kept as exact text, including the parenthesized suffix.
        /// </summary>
        public const string sdd58GH = "SD-D58(GH)";
        public const string sdd58NP = "SD-D58(NP)";
        public const string sdd58SP = "SD-D58(SP)";
        public const string sdd58 = "SD-D58";
    }

    /// <summary>
    /// Specifies Device Ac and Dc constants.
    /// </summary>
    public struct DeviceSeries
    {
        /// <summary>
        /// Stored as strings, so they are compared as text, not as numbers.
        /// </summary>
        public const string DcDevice = "226";
        public const string AcDevice = "227";
        public const string VendorCode = "24667";
    }

    /// <summary>
    /// These must match the device definition names exactly. LoadHeaderSection chooses the AC
    /// header only on an exact match with HartAcDevice.
    /// </summary>
    public struct DeviceSd58Series
    {
        public const string HartDcDevice = "SD-D58-DC HART DTM";
        public const string HartAcDevice = "SD-D58-AC HART DTM";
    }
    /// <summary>
    /// Specifies OrientationType
    /// </summary>
    public struct OrientationType
    {
        /// <summary>
        /// Capitalized values, unlike the lower-case ones in Alignments.
        /// </summary>
        public const string vertical = "Vertical";
        public const string horizontal = "Horizontal";
    }

    /// <summary>
    /// Specifies TextAlighnment.
    /// </summary>
    public struct TextAlignments
    {
        /// <summary>
        /// The text is aligned to the left.
        /// </summary>
        public const string left = "Left";

        /// <summary>
        /// The text is aligned to the right.
        /// </summary>
        public const string right = "Right";
    }

    /// <summary>
    /// Specifies the storageTypeStatic.
    /// </summary>
    public struct StorageType
    {
        /// <summary>
        /// StorageType and VariableLimitsType use the same two strings, so a value from one matches
        /// the other.
        /// </summary>
        public const string Static = "Static";
        public const string dynamic = "Dynamic";
    }

    /// <summary>
    /// Specifies the variableLimitsTypeDynamic.
    /// </summary>
    public struct VariableLimitsType
    {
        public const string dynamic = "Dynamic";
        public const string Static = "Static";
    }

    /// <summary>
    /// Specifies maintenanceMode.
    /// </summary>
    public struct MaintenanceMode
    {
        /// <summary>
        /// Integer flag value for the "on" state. No "off" constant is defined here.
        /// </summary>
        public const int on = 1;
    }

    /// <summary>
    /// Specifies the font weight.
    /// </summary>
    public struct FontWeights
    {
        /// <summary>
        /// Text names for font weights, kept separate from the WPF FontWeights class of the same
        /// name, which needs its namespace to tell them apart.
        /// </summary>
        public const string normal = "Normal";
        public const string semiBold = "SemiBold";
        public const string bold = "Bold";
    }
    #endregion
}
