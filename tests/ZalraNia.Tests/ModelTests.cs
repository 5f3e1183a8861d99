/*
 * Exercises the model end to end against real files. The DataFolder helper points the program at a
 * new temporary data folder, loads the shipped English language file and recreates the settings
 * database. It then builds customers, nodes and tests in memory. Each test calls Fresh first,
 * writes through ApplyChanges, and usually disposes and reopens the customer file with
 * CreateContext, so the assertions see what was stored rather than what is cached.
 * Settings.Default and ZalraNiaSettings are static and shared, so a test depends on Fresh having
 * just reset them. Under Mono, the static constructor also patches EF's type scan.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.Properties;

// The model keeps its state in statics (settings, language, settings context): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalraNia.Tests
{
    /// <summary>Points the program's data folder at a new temporary folder, as the first start does.</summary>
    internal static class DataFolder
    {
        /// <summary>
        /// Runs once, before the first use of any DataFolder member, so the environment variables
        /// are set before any test touches Settings.
        /// </summary>
        static DataFolder()
        {
            // Settings.Default.Save and the backup's user settings path stay under the temp folder too.
            string home = Path.Combine(Path.GetTempPath(), "zalrania-home");
            // This home folder is fixed and shared by every run, unlike the per-call GUID folder
            // from Fresh.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            // Under Mono EF6 reads every type of ZalraNia.exe while it builds its model, and Mono's
            // Assembly.DefinedTypes throws for the WPF types (there is no WPF) outside EF's own catch:
            // EF is handed the types that load, as .NET Framework does.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // The helper is internal to EF, so it is found by its full type name and method
                // name through reflection.
                var accessibleTypes = typeof(System.Data.Entity.DbContext).Assembly
                    .GetType("System.Data.Entity.Utilities.AssemblyExtensions").GetMethod("GetAccessibleTypes");
                // LoadableTypes becomes a Harmony prefix: when it returns false, EF's own method
                // is skipped and the value left in __result is returned in its place.
                new HarmonyLib.Harmony("ZalraNia.Tests").Patch(accessibleTypes,
                    new HarmonyLib.HarmonyMethod(typeof(DataFolder).GetMethod(nameof(LoadableTypes), BindingFlags.Static | BindingFlags.NonPublic)));
            }
        }

        /// <summary>
        /// Harmony binds assembly to the patched method's argument of that name, and __result to
        /// its return value.
        /// </summary>
        private static bool LoadableTypes(Assembly assembly, ref IEnumerable<Type> __result)
        {
            try
            {
                // When every type loads, this is the whole list, as EF would get it.
                __result = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Types holds null for each type that failed to load. ToArray filters now, so any
                // throwing probe happens inside this catch rather than later inside EF.
                __result = e.Types.Where(t => t != null && Loads(t)).ToArray();
            }
            return false;
        }

        /// <summary>
        /// Probes a type returned by the partial load. A type that resolves passes, and one whose
        /// load fails throws and is dropped.
        /// </summary>
        private static bool Loads(Type type)
        {
            try
            {
                // The result is only a probe; what matters is whether touching the type throws.
                return typeof(object).IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// This is the EN language folder copied next to the test assembly. Fresh and LanguageTests
        /// both read Lang.xml from it.
        /// </summary>
        internal static string LangFolder => Path.Combine(Path.GetDirectoryName(typeof(DataFolder).Assembly.Location), "Data", "EN");

        /// <summary>
        /// Order matters: the data folder and language are set before CreateSettingsContext. The
        /// tests then expect a settings database seeded with one admin each time, for example the
        /// single inspector checked at 320.
        /// </summary>
        internal static string Fresh()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets a folder no
            // other test shares.
            string dir = Path.Combine(Path.GetTempPath(), "zalrania-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The log exists before the first start, so the logger thread (Mono's failing ACL calls
            // are logged) and the start's File.Create of the log don't meet.
            File.WriteAllText(Path.Combine(dir, "zalraNia.log"), string.Empty);
            Settings.Default.DataLocalization = dir;
            Settings.Default.Lang = LangFolder;
            // Replaces the static language provider, so labels and report text come from the
            // shipped EN file.
            ZalraNiaSettings.Lang = new LangProvider(Path.Combine(LangFolder, "Lang.xml"));
            ZalraNiaSettings.CreateSettingsContext();
            return dir;
        }

        /// <summary>
        /// Name becomes the label GetCustomerList reports (for example "ACME Ltd" at 190). The
        /// result is cast to ZalraNiaContext, the type the tests save, dispose and search on.
        /// </summary>
        internal static ZalraNiaContext Customer(string id)
        {
            var customer = new Tree { Type = TreeType.Customer, ShortName = id, Name = id + " Ltd", TemplateId = 1 };
            customer.Values.Add(new TreeValue { Parent = customer, Key = "Email", Value = id + "@example.com" });
            return (ZalraNiaContext)ZalraNiaSettings.CreateCustomer(customer, false);
        }

        /// <summary>
        /// Links the node both ways, through Parent and the parent's Childs, and gives it a Cycle
        /// in months. Example: a cycle of "6" and a test on 2020-03-15 give a retest date of
        /// 2020-09-15 (237). Nothing is stored until ApplyChanges.
        /// </summary>
        internal static Tree Node(Tree parent, TreeType type, string id, string cycle = "12")
        {
            var node = new Tree { Type = type, ShortName = id, Name = "Name " + id, Parent = parent };
            node.Values.Add(new TreeValue { Parent = node, Key = "Cycle", Value = cycle });
            parent.Childs.Add(node);
            return node;
        }

        /// <summary>
        /// Adds one Test holding a single RPE measurement: default result 0.12 against limit 0.30.
        /// InspectorId 1 is the seeded admin (checked as "Admin" at 367), and tests that need a
        /// meter pass meterId (364).
        /// </summary>
        internal static Test AddTest(Tree device, DateTime date, Evaluation evaluation, long meterId = -1)
        {
            var test = new Test { Parent = device, Date = date, Evaluation = evaluation, MeterId = meterId, InspectorId = 1 };
            var rpe = new ElectricalTest { Parent = test, Type = "RPE", Date = date, Evaluation = evaluation };
            rpe.ElectricalResults.Add(new ElectricalResult { Parent = rpe, Key = "RPE_RPE", Value = "0.12", IsDefault = true });
            rpe.ElectricalResults.Add(new ElectricalResult { Parent = rpe, Key = "RPE_RPE_Limit", Value = "0.30", IsLimit = true });
            test.ElectricalTests.Add(rpe);
            device.Tests.Add(test);
            return test;
        }

        /// <summary>
        /// Single both locates the file by its id_*.tdbf pattern and fails the test unless exactly
        /// one customer file matches.
        /// </summary>
        internal static string FileOf(string id) =>
            Directory.GetFiles(Path.Combine(Settings.Default.DataLocalization, "CustomerFiles"), id + "_*.tdbf").Single();
    }

    public class CustomerFileTests
    {
        [Fact]
        public void NewCustomerFileIsCompleteAndKeepsItsNodesOnReopen()
        {
            DataFolder.Fresh();
            var context = DataFolder.Customer("ACME");
            // A new file has the grid tables and its DbVersion at once.
            Assert.Equal("8", context.GetSetting("DbVersion"));
            // A new file holds the grid tables, but no MainGrid row has been saved yet.
            Assert.Null(context.GetGridWithColumns("MainGrid"));
            DataFolder.Node(context.Customer, TreeType.Building, "B1");
            context.ApplyChanges();
            // Disposing before the reopen means the reopened context reads from the file, not from
            // this context's memory.
            context.Dispose();

            // Keys are the customer trees and values the file paths that CreateContext opens.
            var listed = ZalraNiaSettings.GetCustomerList();
            Assert.Equal("ACME Ltd", listed.Keys.Single().Name);
            var reopened = ZalraNiaContext.CreateContext(listed.Values.Single(), false);
            Assert.Equal(TreeType.Building, reopened.Trees.Single(t => t.ShortName == "B1").Type);
            Assert.Equal("ACME", ZalraNiaSettings.GetCustomerContexts().Single().Customer.ShortName);
        }

        [Fact]
        public void NodesAreAddedEditedMovedAndDeletedWithTheirChildren()
        {
            DataFolder.Fresh();
            var context = DataFolder.Customer("C1");
            var roomA = DataFolder.Node(context.Customer, TreeType.Object, "RoomA");
            var roomB = DataFolder.Node(context.Customer, TreeType.Object, "RoomB");
            var drill = DataFolder.Node(roomA, TreeType.Device, "Drill");
            DataFolder.AddTest(drill, DateTime.Today, Evaluation.PASS);
            context.ApplyChanges();

            // The move updates both sides: removed from RoomA's Childs, then Parent set and added
            // to RoomB's Childs.
            drill.Name = "Hammer drill";
            roomA.Childs.Remove(drill);
            drill.Parent = roomB;
            roomB.Childs.Add(drill);
            context.ApplyChanges();
            // Removing RoomB must take the moved Drill, its test and the electrical results along
            // with it, as 217-219 check.
            context.Remove(roomB);
            context.ApplyChanges();
            context.Dispose();

            var reopened = ZalraNiaContext.CreateContext(DataFolder.FileOf("C1"), false);
            Assert.Equal(new[] { "C1", "RoomA" }, reopened.Trees.Select(t => t.ShortName).OrderBy(s => s).ToArray());
            Assert.Empty(reopened.Tests);
            Assert.Empty(reopened.ElectricalResults);
        }

        [Fact]
        public void TestsKeepTheirElectricalResultsAndSetTheRetestDate()
        {
            DataFolder.Fresh();
            var context = DataFolder.Customer("C2");
            var device = DataFolder.Node(context.Customer, TreeType.Device, "D1", cycle: "6");
            DataFolder.AddTest(device, new DateTime(2020, 3, 15), Evaluation.PASS);
            context.ApplyChanges();
            context.Dispose();

            var reopened = ZalraNiaContext.CreateContext(DataFolder.FileOf("C2"), false);
            var node = reopened.Devices.Single();
            var rpe = node.LastTest.ElectricalTests.Single();
            Assert.Equal("0.12", rpe.MainResult);
            Assert.Equal("0.30", rpe.MainLimit);
            // 2020-03-15 plus the 6-month cycle gives 2020-09-15.
            Assert.Equal(new DateTime(2020, 9, 15), node.ReTestDate);
            // The shipped Lang.xml gives the label with its subscript.
            var result = rpe.ElectricalResults.First(r => r.IsDefault);
            Assert.Equal("R", result.Basis);
            Assert.Equal("PE", result.Subscript);
            Assert.Contains("RPE", ZalraNiaSettings.GenerateTestTypes());
        }

        [Fact]
        public void NodeIdsAreGeneratedFromTheLastIdAndCheckedForDuplicates()
        {
            DataFolder.Fresh();
            var context = DataFolder.Customer("C3");
            // With no devices yet, numbering starts at 1.
            Assert.Equal("Device1", context.GenerateUniqueIdForNode(TreeType.Device));
            var d7 = DataFolder.Node(context.Customer, TreeType.Device, "Device7");
            context.ApplyChanges();
            // Backdating Device8's AddDate leaves Device7 as the newest device by add date.
            DataFolder.Node(context.Customer, TreeType.Device, "Device8").AddDate = DateTime.Now.AddDays(-1);
            context.ApplyChanges();
            // "Device7" is the newest: 8 is taken, so 9.
            Assert.Equal("Device9", context.GenerateUniqueIdForNode(TreeType.Device));
            // A node may keep its own id, another device may not reuse it, and a node of another
            // type may (259), so ids are checked per type.
            Assert.True(context.IsIdValid("Device7", d7));
            Assert.False(context.IsIdValid("Device7", new Tree { Type = TreeType.Device }));
            Assert.True(context.IsIdValid("Device7", new Tree { Type = TreeType.Object }));
        }

        [Fact]
        public void SearchFindsNodesByIdNameValueAndTestDate()
        {
            DataFolder.Fresh();
            var context = DataFolder.Customer("C4");
            var kettle = DataFolder.Node(context.Customer, TreeType.Device, "K-1");
            kettle.Name = "Kettle";
            kettle.Values.Add(new TreeValue { Parent = kettle, Key = "Producer", Value = "Braun" });
            DataFolder.Node(context.Customer, TreeType.Device, "L-1");
            DataFolder.AddTest(kettle, new DateTime(2021, 5, 1), Evaluation.FAIL);
            context.ApplyChanges();

            // Matching ignores case: "k-" finds K-1.
            Assert.Equal("K-1", context.SearchOnly(new SearchSettings { Phrase = "k-", IncludeId = true }).Single().ShortName);
            Assert.Equal("K-1", context.SearchOnly(new SearchSettings { Phrase = "kett", IncludeName = true }).Single().ShortName);
            Assert.Equal("K-1", context.SearchOnly(new SearchSettings { Phrase = "braun", IncludeRestValues = true }).Single().ShortName);
            // Kettle's only test is dated 2021-05-01, inside April 1 to June 1. L-1 has no test,
            // so it is not found.
            var byDate = context.SearchOnly(new SearchSettings
            {
                IncludeSearchDate = true, IncludeSearchPrevious = true,
                DateFrom = new DateTime(2021, 4, 1), DateTo = new DateTime(2021, 6, 1)
            });
            Assert.Equal("K-1", byDate.Single().ShortName);
            // "-1" matches both ids (K-1, L-1) and L-1's default name "Name L-1", giving two
            // distinct nodes.
            Assert.Equal(2, context.SearchOnly(new SearchSettings { Phrase = "-1", IncludeId = true, IncludeName = true }).Count);
            // Search returns a task, and Result blocks until it finishes.
            Assert.Equal("K-1", context.Search(new SearchSettings { Phrase = "kett", IncludeName = true }).Result.Single().ShortName);
        }

        [Fact]
        public void StatusCheckMarksExpiredAndApproachingDevices()
        {
            DataFolder.Fresh();
            var context = DataFolder.Customer("C5");
            var expired = DataFolder.Node(context.Customer, TreeType.Device, "Old");
            var approaching = DataFolder.Node(context.Customer, TreeType.Device, "Soon");
            var normal = DataFolder.Node(context.Customer, TreeType.Device, "New");
            // Cycle 12: tested 13 months ago is overdue, a retest due in 2 days counts as
            // approaching, and tested today is normal.
            DataFolder.AddTest(expired, DateTime.Today.AddMonths(-13), Evaluation.PASS);
            DataFolder.AddTest(approaching, DateTime.Today.AddMonths(-12).AddDays(2), Evaluation.PASS);
            DataFolder.AddTest(normal, DateTime.Today, Evaluation.PASS);
            context.ApplyChanges();

            ZalraNiaSettings.CheckNodesStatus(context);
            // Noticed today (the mail step stamps this): the next round, within the 7 quiet days,
            // keeps the device approaching.
            approaching.NotificationDate = DateTime.Now;
            ZalraNiaSettings.CheckNodesStatus(context);

            // The states are read from the file, so CheckNodesStatus must have stored them.
            var reopened = ZalraNiaContext.CreateContext(DataFolder.FileOf("C5"), false);
            Assert.Equal(State.Expired, reopened.Trees.Single(t => t.ShortName == "Old").State);
            Assert.Equal(State.Approaching, reopened.Trees.Single(t => t.ShortName == "Soon").State);
            Assert.Equal(State.Normal, reopened.Trees.Single(t => t.ShortName == "New").State);
        }
    }

    public class SettingsDatabaseTests
    {
        [Fact]
        public void SettingsDatabaseSeedsAdminAndTemplatesAndKeepsWhatIsAdded()
        {
            DataFolder.Fresh();
            var settings = ZalraNiaSettings.SettingsContext;
            // Fresh left one seeded inspector, the full-rights admin.
            var admin = settings.Inspectors.Single();
            Assert.Equal(InspectorType.FullInspector, admin.Type);
            // Logins are stored encoded, so comparisons go through Decode.
            Assert.Equal("admin", admin.Login.Decode());
            Assert.Equal(new[] { "Customer", "Device", "Building", "Object" },
                settings.Templates.OrderBy(t => t.Id).Select(t => t.Name).ToArray());

            settings.Inspectors.Add(new Inspector { Name = "Ann", Surrname = "Lee", Login = "ann".Encode(), Password = "x".Encode(), Type = InspectorType.TesterOnlyInspector });
            settings.Meters.Add(new Meter { Name = "PAT 805", SerialNo = "SN-1", Type = "PAT", Cycle = 12, TestDate = new DateTime(2024, 1, 1) });
            settings.ContactPersons.Add(new ContactPerson { Name = "Bob", Email = "bob@example.com" });
            var template = new Template { Name = "Lamp", Type = TemplateType.TreeFiledSetForDevice, ObjectType = ObjectType.Device };
            template.Values.Add(new TemplateValue { Template = template, Key = "Bulb", Value = "Bulb" });
            settings.Templates.Add(template);
            // One SaveChanges stores the inspector, meter, contact person and template with its
            // value.
            settings.SaveChanges();

            // A second, separate context proves the rows reached the database.
            using (var again = SettingsDBContext.GetSettingsContext())
            {
                // 2 is the seeded admin plus Ann.
                Assert.Equal(2, again.Inspectors.Count());
                Assert.Equal("SN-1", again.Meters.Single().SerialNo);
                Assert.Equal("Bob", again.ContactPersons.Single().Name);
                Assert.Equal("Bulb", again.Templates.Single(t => t.Name == "Lamp").Values.Single().Key);
            }

            // A renamed admin gets no second default account on the next start.
            admin.Login = "boss".Encode();
            settings.SaveChanges();
            // Recreating the context repeats the start-up seeding over the existing database.
            ZalraNiaSettings.CreateSettingsContext();
            Assert.DoesNotContain(ZalraNiaSettings.SettingsContext.Inspectors.ToList(), i => i.Login.Decode() == "admin");
        }

        [Fact]
        public void PatPinIsKeptPerMeterAndATestFindsItsMeter()
        {
            DataFolder.Fresh();
            var settings = ZalraNiaSettings.SettingsContext;
            // DbSet.Add returns the entity itself; SaveChanges then assigns the Id passed to
            // AddTest at 364.
            var meter = settings.Meters.Add(new Meter { Name = "PAT 805", SerialNo = "SN-7", Type = "PAT", Cycle = 12 });
            settings.SaveChanges();
            // The second call for SN-7 replaces the first, and each serial keeps its own pin: 4321
            // and 1111. An unset serial gives null.
            ZalraNiaSettings.SetPatPin("SN-7", "1234");
            ZalraNiaSettings.SetPatPin("SN-7", "4321");
            ZalraNiaSettings.SetPatPin("SN-8", "1111");
            Assert.Equal("4321", ZalraNiaSettings.GetPatPin("SN-7"));
            Assert.Equal("1111", ZalraNiaSettings.GetPatPin("SN-8"));
            Assert.Null(ZalraNiaSettings.GetPatPin("SN-9"));

            var context = DataFolder.Customer("C6");
            var test = DataFolder.AddTest(DataFolder.Node(context.Customer, TreeType.Device, "D"), DateTime.Today, Evaluation.PASS, meter.Id);
            context.ApplyChanges();
            // The test's Meter is resolved from MeterId against the settings database.
            Assert.Equal("SN-7", test.Meter.SerialNo);
            Assert.Equal("Admin", test.Inspector.Name);
        }
    }

    public class ExchangeTests
    {
        [Fact]
        public void CustomerGoesToAClientFileAndComesBack()
        {
            DataFolder.Fresh();
            var context = DataFolder.Customer("C7");
            var device = DataFolder.Node(context.Customer, TreeType.Device, "D1");
            DataFolder.AddTest(device, DateTime.Today.AddDays(-1), Evaluation.PASS);
            // Only this second, failed test carries an IClamp measurement: 4.2 over the 3.5 limit.
            var failed = DataFolder.AddTest(device, DateTime.Today, Evaluation.FAIL);
            var clamp = new ElectricalTest { Parent = failed, Type = "IClamp", Date = DateTime.Today, Evaluation = Evaluation.FAIL };
            clamp.ElectricalResults.Add(new ElectricalResult { Parent = clamp, Key = "Iclamp", Value = "4.2", IsDefault = true });
            clamp.ElectricalResults.Add(new ElectricalResult { Parent = clamp, Key = "Iclamp_Limit", Value = "3.5", IsLimit = true });
            failed.ElectricalTests.Add(clamp);
            context.ApplyChanges();

            // Returns the path of the SQLite client file that is opened directly below.
            string client = PatContextToClientConverter.CreateClientDatabase(context, true);
            Assert.True(File.Exists(client));
            using (var conn = new SQLiteConnection("Data Source=" + client))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                // Ordering by element type puts the customer row before the device row.
                cmd.CommandText = "Select `TRE_ShortName` from `TREE` order by `TRE_ElementType`";
                using (var rd = cmd.ExecuteReader())
                {
                    Assert.True(rd.Read()); Assert.Equal("C7", rd.GetString(0));
                    Assert.True(rd.Read()); Assert.Equal("D1", rd.GetString(0));
                }
                // TES_TestList names the value tables of a test with a trailing ';'. Only the
                // failed test has an IClamp row, so the join yields "ValueRPE;ValueIClamp;" plus a
                // space and 4.2.
                cmd.CommandText = "Select `TES_TestList` || ' ' || `VAL_Iclamp` from `Tests` join `ValueIClamp` on `TES_ID` = `TESk_1_ID`";
                Assert.Equal("ValueRPE;ValueIClamp; 4.2", cmd.ExecuteScalar());
            }

            // The path is taken while the file still exists, because DeleteCustomer needs it.
            string file = DataFolder.FileOf("C7");
            context.Dispose();
            ZalraNiaSettings.DeleteCustomer(file, new Tree { ShortName = "C7" });
            Assert.False(File.Exists(file));

            // Importing the client file creates a customer file again, so the list holds the one
            // customer anew.
            var imported = ZalraNiaSettings.ImportClientFile(new[] { client }.ToList()).Single();
            Assert.Equal("C7", imported.Customer.ShortName);
            Assert.Equal("C7", ZalraNiaSettings.GetCustomerList().Keys.Single().ShortName);
        }

        [Fact]
        public void SearchResultsGoToAnXlsSheet()
        {
            string dir = DataFolder.Fresh();
            var context = DataFolder.Customer("C9");
            DataFolder.Node(context.Customer, TreeType.Device, "X1").Values.Add(new TreeValue { Key = "Producer", Value = "Bosch" });
            DataFolder.Node(context.Customer, TreeType.Device, "X2");
            context.ApplyChanges();
            // "x" matches both X1 and X2 by id, and found keeps the order the sheet rows are
            // written in.
            var found = context.SearchOnly(new SearchSettings { Phrase = "x", IncludeId = true }).ToList();

            string xls = Path.Combine(dir, "search.xls");
            // The exporter opens the saved file with the desktop's program last; there is none here.
            try { new Model.DatabaseEngine.Export.ExcellExporter().ExportToExcell(found, xls).Wait(); } catch (AggregateException) { }

            using (var stream = File.OpenRead(xls))
            {
                // Row 0 is the header, and data rows follow in the order of found, hence the index
                // + 1 at 432.
                var sheet = new NPOI.HSSF.UserModel.HSSFWorkbook(stream).GetSheet("ZalraNia");
                Assert.Equal("Cycle", sheet.GetRow(0).GetCell(1).StringCellValue);
                Assert.Equal("Producer", sheet.GetRow(0).GetCell(2).StringCellValue);
                Assert.Equal("Bosch", sheet.GetRow(found.FindIndex(t => t.ShortName == "X1") + 1).GetCell(2).StringCellValue);
            }
        }
    }

    public class LanguageTests
    {
        [Fact]
        public void ShippedLangXmlAnswersTheKeysTheModelReads()
        {
            // No Fresh here: the provider is built straight from the shipped file and touches no
            // static state.
            var lang = new LangProvider(Path.Combine(DataFolder.LangFolder, "Lang.xml"));
            Assert.Equal("EN", lang.CurrentLang);
            Assert.Equal("Serial No.", lang.ReadValue("Serial No."));
            Assert.Equal("Device", lang.ReadValue("Translations", "Device"));
            Assert.Equal("FAIL", lang.ReadValue("DefaultValues", Evaluation.FAIL.ToString()));
            // The notification body is a format string with at least a {1} placeholder.
            Assert.Contains("{1}", lang.ReadValue("Notyfications", "Body"));
            // A missing key inside a section answers with an empty string.
            Assert.Equal(string.Empty, lang.ReadValue("Dialogs", "NoSuchKey"));
            Assert.Equal("1 x", lang.ReadValue("1 x"));
        }
    }
}
