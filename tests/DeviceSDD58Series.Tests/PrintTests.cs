/*
 * Tests the DTM's parameter print-out by calling GetDocumentation with function ID 1 and checking
 * the document tree it returns. Each test builds its own DTM, most through OnlineDtm with the AC
 * device. Some tests first change a Device value or a Package definition, so those edits stay
 * within that test's DTM. The checks cover group and item order, displayed texts, units, limits,
 * status, progress, the picture chosen per model, and what happens with an unknown function ID or
 * an unknown unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceSDD58Series.DTMBO;
using uDTM.Common.DataContracts;
using Xunit;

namespace DeviceSDD58Series.Tests
{
    /// <summary>The parameter print-out, asked of the DTM as the frame asks for it (function 1 of Package/Print.xml).</summary>
    public class PrintTests
    {
        private static DeviceSDD58SeriesDtm OnlineDtm()
        {
            // Only the offline picture test skips this helper, because it needs the DC device and
            // must stay offline.
            var dtm = new DeviceSDD58SeriesDtm(DeviceSDD58SeriesDtm.AcDevice);
            dtm.GoOnline();
            return dtm;
        }

        private static string UnitOf(DocumentVariables group, string name)
        {
            // Single throws if the item is missing or appears twice, so a renamed item fails here
            // instead of giving a wrong unit. The chain reads the unit's enumerator entry name,
            // which is the text the tests compare.
            return group.DocumentVariable.Single(v => v.Name == name).Unit.EnumeratorVariable.Variable.EnumeratorEntry.Name;
        }

        [Fact]
        public void PrintOutListsEachGroupsItemsWithTextsUnitsAndLimits()
        {
            var progress = new List<short>();
            // The callback records each PercentComplete value, but only the last one is checked.
            var document = OnlineDtm().GetDocumentation(1, p => progress.Add(p.PercentComplete));

            Assert.Equal("SD-D58 parameters", document.Name);
            Assert.Equal(new[] { "Device", "Output", "Process" }, document.ChildDocumentVariables.Select(g => g.Name));
            var device = document.ChildDocumentVariables[0].DocumentVariable;
            Assert.Equal(new[] { "Model", "Installation date", "Display mode" }, device.Select(v => v.Name));
            // The expected date is formatted with ToShortDateString, so the assertion follows the
            // current culture just as the print-out does.
            Assert.Equal(new[] { "SD-D58", new DateTime(2024, 3, 15).ToShortDateString(), "Percent of range" }, device.Select(v => v.Display));
            Assert.Equal("Device model", device[0].Descriptor);
            var output = document.ChildDocumentVariables[1];
            Assert.Equal(new[] { "4-20 mA loop", "12.50" }, output.DocumentVariable.Select(v => v.Display));
            Assert.Equal("mA", UnitOf(output, "Loop current"));
            var process = document.ChildDocumentVariables[2];
            var pressure = process.DocumentVariable[0];
            Assert.Equal(new[] { "Pressure", "1.50", "bar" }, new[] { pressure.Name, pressure.Display, UnitOf(process, "Pressure") });
            Assert.Equal("0", pressure.Ranges.Range[0].LowerRange.NumberData.Number);
            Assert.Equal("10", pressure.Ranges.Range[0].UpperRange.NumberData.Number);
            Assert.Equal("°C", UnitOf(process, "Temperature"));
            // Every item in every group must be printed with Normal status.
            Assert.All(document.ChildDocumentVariables.SelectMany(g => g.DocumentVariable), v => Assert.Equal(StatusFlag.Normal, v.StatusFlag));
            Assert.Equal(100, progress.Last());
        }

        [Fact]
        public void UnknownFunctionIdEndsWithNoDocument()
        {
            var dtm = OnlineDtm();

            // Passing a null progress callback is accepted. An unknown ID gives no document and
            // writes an ERROR log line that names the ID.
            Assert.Null(dtm.GetDocumentation(99, null));
            Assert.Contains(dtm.Logger.Lines, l => l.StartsWith("ERROR") && l.Contains("function ID 99"));
        }

        [Fact]
        public void OfflineShowsTheDeviceDefinitionPicture()
        {
            var dtm = new DeviceSDD58SeriesDtm(DeviceSDD58SeriesDtm.DcDevice);
            // Setting the GH model here shows that an offline print-out ignores the model and
            // still uses the DC device's picture.
            dtm.Device.SetValue("Model_data", "SD-D58(GH)");

            var document = dtm.GetDocumentation(1, null);

            Assert.Equal("AppData/Resources/SD-D58_DC.png", document.GraphicReference.Single().Path);
        }

        [Theory]
        [InlineData("SD-D58(GH)", "AppData/Resources/SD-D58_GH.png")]
        [InlineData("SD-D58(NP)", "AppData/Resources/Device.png")]
        [InlineData("SD-D58(SP)", "AppData/Resources/SD-D58_SP.png")]
        [InlineData("SD-D58", "AppData/Resources/SD-D58_AC.png")]
        public void OnlinePicksThePictureForTheModel(string model, string picture)
        {
            var dtm = OnlineDtm();
            dtm.Device.SetValue("Model_data", model);

            Assert.Equal(picture, dtm.GetDocumentation(1, null).GraphicReference.Single().Path);
        }

        [Fact]
        public void UnitCode255ShowsSpecialOrWithASpecialUnitNameTheCodesText()
        {
            var process = OnlineDtm().GetDocumentation(1, null).ChildDocumentVariables[2];

            // Flow and Level give different unit texts, "Special" and "255".
            Assert.Equal("Special", UnitOf(process, "Flow"));
            Assert.Equal("255", UnitOf(process, "Level"));
        }

        [Fact]
        public void AUnitThatIsNotInThePackageLeavesTheItemWithoutAUnit()
        {
            var dtm = OnlineDtm();
            // Only the unit is changed, so the item keeps its name and value but is printed with
            // no unit.
            dtm.Package.Find<uDPI.Common.VariableDefinition>("Temperature").Unit = "No_such_unit";

            var temperature = dtm.GetDocumentation(1, null).ChildDocumentVariables[2].DocumentVariable[1];

            Assert.Equal(new[] { "Temperature", "21.4" }, new[] { temperature.Name, temperature.Display });
            Assert.Null(temperature.Unit);
        }
    }
}
