/*
 * Tests the meter import in two stages. ParseFile turns a semicolon-separated .PAT dump into a
 * .val6 file, and ZalraNiaSettings.ImportVal6File turns .val6 files into tests grouped per device
 * for a given inspector. Bad input is checked at both stages: the parser raises an error event and
 * writes nothing, and an unreadable .val6 yields an empty result.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Reader5.OdczytZMiernika;
using Xunit;
using ZalraNia.Model;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;

namespace ZalraNia.Tests
{
    public class TelbetorReaderParserTests
    {
        /// <summary>Runs the meter reader's parser on a .PAT dump; returns the .val6 path or null, and the error.</summary>
        private static string ParseDump(string dir, string dump, out ParseFile.ErrorEnum? error)
        {
            // ParseFile reports only through events, and the captured values are read right after
            // StartParse, so this relies on the events being raised during that call.
            string pat = Path.Combine(dir, "meter.PAT");
            File.WriteAllText(pat, dump);
            string val6 = null;
            ParseFile.ErrorEnum? raised = null;
            var parser = new ParseFile(pat, "EN", Path.Combine(dir, "out"));
            parser.Val6FilePath += path => val6 = path;
            parser.ParseError += e => raised = e;
            parser.StartParse();
            error = raised;
            return val6;
        }

        [Fact]
        public void MeterDumpImportsAsTestsOfTheInspectorPerDevice()
        {
            string dir = DataFolder.Fresh();
            // Each STEP belongs to the TEST above it, and each RES line to the STEP above it; the
            // second test fails on its RISO step.
            string val6 = ParseDump(dir,
                "PAT;PAT3000A;12345\n" +
                "TEST;D001;Drill;2024-03-15 10:20:00;PASS;yearly\nSTEP;VisualInspection;PASS\nRES;Cable;PASS;\n" +
                "STEP;RPE;PASS\nRES;RPE;0.12;D\nRES;LIMIT;0.30;L\n" +
                "TEST;D002;Kettle;2024-03-15 10:30:00;FAIL;\nSTEP;RISO;FAIL\nRES;RISO;0.5;D\n", out var error);

            // The inspector's Id is written onto the imported test, as the check of InspectorId
            // shows.
            var data = ZalraNiaSettings.ImportVal6File(new List<string> { val6 }, new Inspector { Id = 3, Login = "jan" });

            Assert.Null(error);
            Assert.Equal(new[] { "D001", "D002" }, data.Keys.Select(k => k.Barcode));
            var drill = data.Keys.First();
            Assert.Equal(TreeType.Device, drill.DefaultDevice.Type);
            Assert.Equal("Drill", drill.DefaultDevice.Name);
            Test test = data[drill].Single();
            // The date and time text of the TEST line becomes the test's Date.
            Assert.Equal(new System.DateTime(2024, 3, 15, 10, 20, 0), test.Date);
            Assert.Equal(Evaluation.PASS, test.Evaluation);
            Assert.Equal(3, test.InspectorId);
            // The meter named in the file is taken from (or added to) the settings.
            Assert.Equal(ZalraNiaSettings.SettingsContext.Meters.Single(m => m.SerialNo == "12345").Id, test.MeterId);
            // Step names come out upper-cased and in file order.
            Assert.Equal(new[] { "VISUALINSPECTION", "RPE" }, test.ElectricalTests.Select(t => t.Type));
            // A step whose only result is a verdict gets a tick mark as its main result, while the
            // D result and the L limit fill MainResult and MainLimit.
            Assert.Equal("✔", test.ElectricalTests[0].MainResult);
            Assert.Equal("0.12", test.ElectricalTests[1].MainResult);
            Assert.Equal("0.30", test.ElectricalTests[1].MainLimit);
            Assert.Equal(Evaluation.FAIL, data[data.Keys.Last()].Single().Evaluation);
        }

        [Fact]
        public void MalformedDumpRaisesParseErrorAndWritesNoVal6()
        {
            string dir = Path.Combine(Path.GetTempPath(), "meter-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);

            // A step before any test.
            string val6 = ParseDump(dir, "PAT;PAT3000A;12345\nSTEP;RPE;PASS\n", out var error);

            Assert.Null(val6);
            Assert.Equal(ParseFile.ErrorEnum.WrongRecord, error);
            // When parsing fails, the output folder is not even created.
            Assert.False(Directory.Exists(Path.Combine(dir, "out")));
        }

        [Fact]
        public void MalformedVal6FileGivesNoTests()
        {
            string dir = DataFolder.Fresh();
            string val6 = Path.Combine(dir, "bad.val6");
            // The date field holds text that cannot be read as a date.
            File.WriteAllText(val6, "VAL6;PAT3000A;12345\nTEST;D001;Drill;yesterday;PASS;\n");

            Assert.Empty(ZalraNiaSettings.ImportVal6File(new List<string> { val6 }, new Inspector()));
        }
    }
}
