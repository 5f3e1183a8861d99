/*
 * Gives static access to the settings store and to the customer database files kept in the data
 * folder's CustomerFiles directory. Most calls first read the configured engine type and act only
 * for the Local engine, building file paths from GetDataLocalizationPath. The settings context
 * sits in a shared static field that CreateSettingsContext fills; until then SettingsContext
 * returns null, and GetPatPin and SetPatPin do nothing but return null or return. CheckNodesStatus
 * runs the retest-status pass: the current context first, then each other customer file on a
 * worker thread. CheckStatusForContext updates node states and passes the changed nodes to
 * PrepareEmailNotyfication, which builds HTML mails from the header, device-table and footer
 * helpers.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.DatabaseEngine;
using ZalraNia.Model.DatabaseEngine.TelbetorReaderParser;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;

#endregion

namespace ZalraNia.Model.SettingsProvider
{
    /// <summary>
    /// Every member except GetContextCount is static, so all callers share the settings context,
    /// the two lock objects and the two events.
    /// </summary>
    public class ZalraNiaSettings
    {
        /// <summary>
        /// Taken by the SettingsContext getter; CreateSettingsContext assigns _settingsContext
        /// without taking this lock.
        /// </summary>
        private static object SyncRoot = new Object();
        /// <summary>
        /// Only taken around the per-contact node filtering in PrepareEmailNotyfication.
        /// </summary>
        private static object _syncRoot = new Object();
        /// <summary>
        /// Assigned by CreateSettingsContext and read directly by the PIN methods, which return
        /// early while it is still null.
        /// </summary>
        private static SettingsDBContext _settingsContext;

        /// <summary>
        /// Opens a context for every customer file through GetCustomerContexts and returns how many
        /// opened with a customer. Returns -1 when that call gives null, which happens for every
        /// engine other than Local, and also when it throws, for example on a missing CustomerFiles
        /// directory.
        /// </summary>
        public int GetContextCount()
        {
            try
            {
                var tmpCustomerContexts = GetCustomerContexts();
                if (tmpCustomerContexts != null)
                {
                    return tmpCustomerContexts.Count;
                }
                return -1;
            }
            catch (Exception ex)
            {
                return -1;
            }
        }


        public static LangProvider Lang { get; set; }

        public static event EventHandler CurrentCustomerDeleted;

        /// <summary>
        /// Reads the static field under SyncRoot. It stays null until CreateSettingsContext has
        /// run.
        /// </summary>
        public static SettingsDBContext SettingsContext { get { lock (SyncRoot) { return _settingsContext; } } }

        /// <summary>
        /// A null context stores an empty string as the last database. For the Local engine the
        /// file path is cut out of the connection string, and for other engines nothing is stored.
        /// </summary>
        public static void SetLastCustomer(IDatabaseContext CustomerContext)
        {
            if (CustomerContext == null)
            {
                SetLastDatabase(string.Empty);
                return;
            }

            var engineType = EngineType();
            if (engineType == DatabaseType.Local)
            {
                // The cast assumes every Local-engine context is an ZalraNiaContext.
                DbConnection tmpCon = ((ZalraNiaContext)CustomerContext).Database.Connection;
                // The start is just past the first '=', and the length runs to the end of ".tdbf"
                // minus the 12 characters of "Data Source=". For "Data Source=C:\d\a_0.tdbf" the
                // start is 12 and the ".tdbf" index is 20, so the length is 20 + 5 - 12 = 13,
                // giving "C:\d\a_0.tdbf". The formula only lines up when the string begins with
                // exactly "Data Source=".
                SetLastDatabase(tmpCon.ConnectionString.Substring(tmpCon.ConnectionString.IndexOf('=') + 1,
                    tmpCon.ConnectionString.LastIndexOf(".tdbf") + ".tdbf".Length - "Data Source=".Length));
            }
        }

        /// <summary>
        /// Collects the ElectricalTest field names of every customer context without repeats,
        /// keeping them in the order first seen. The defaults are added only after that.
        /// </summary>
        public static List<string> GenerateTestTypes()
        {
            List<string> testTypes = new List<string>();
            var Contexts = GetCustomerContexts();
            foreach (var context in Contexts)
            {
                var contextTypes = context.GetDatabaseFiledsByType(typeof(ElectricalTest));
                foreach (var type in contextTypes)
                {
                    if (!testTypes.Contains(type))
                        testTypes.Add(type);
                }
            }
            //Add default values if fewer than 12 types were found
            List<string> defTypes = new List<string>()
                {"RPE", "RISO", "Iclamp", "Idelta", "Visual check", "Isub", "Ipe", "It", "Power test", "RCD", "IEC", "HV"};
            // Defaults are added only while fewer than 12 names were found, and each is skipped if
            // already present. With found names "RPE", "X" and "Y", eleven defaults are added,
            // giving 14. With 12 or more found, no default is added, even when some are missing.
            if (testTypes.Count < 12)
            {
                foreach (var t in defTypes)
                    if (!testTypes.Contains(t))
                    {
                        testTypes.Add(t);
                    }
            }

            return testTypes;
        }

        /// <summary>
        /// The given context is checked synchronously on the calling thread. Each other customer
        /// file is then checked on a new thread, and the method returns without waiting for it.
        /// </summary>
        public static void CheckNodesStatus(IDatabaseContext CurrentContext)
        {
            if (CurrentContext != null)
            {
                CheckStatusForContext(CurrentContext);
            }

            // The last-database path is read once, before the thread starts, so the skip test
            // below compares against the value at call time.
            var currentDb = LastDatabase();

            var statusCheckThread = new Thread(() =>
            {
                DatabaseType engineType = EngineType();
                if (engineType == DatabaseType.Local)
                {
                    //Check status for every available customer
                    string[] arr = Directory.GetFiles(GetDataLocalizationPath() + "CustomerFiles\\");
                    foreach (var customerPath in arr)
                    {
                        // The current database is skipped by exact string match, so it is not
                        // checked twice. Only paths ending in "tdbf" in any letter case are
                        // opened.
                        if (customerPath != currentDb && customerPath.ToLower().EndsWith("tdbf"))
                        {
                            CheckStatusForContext(ZalraNiaContext.CreateContext(customerPath, false));
                        }
                    }
                }
            });
            // A Thread created this way is a foreground thread, so it keeps the process alive
            // until every customer file has been checked.
            statusCheckThread.Start();
        }

        /// <summary>
        /// First stamps every passed node with the current time and saves it. CheckStatusForContext
        /// reads that stamp to hold back repeat mails for 7 days. Then, depending on three user
        /// settings, it mails the contact persons, the customer and the logged-in inspector. An
        /// empty or null list skips everything, including the stamping.
        /// </summary>
        private static void PrepareEmailNotyfication(IDatabaseContext Context, List<Tree> Nodes)
        {
            if (Nodes != null && Nodes.Count > 0)
            {
                foreach (var tree in Nodes)
                {
                    tree.NotificationDate = DateTime.Now;
                }

                Context.ApplyChanges();

                if (Properties.Settings.Default.SendNotyficationToContactPerson)
                {

                    // Distinct relies on ContactPerson's equality. A null contact can appear in
                    // the list, and the loop below skips it.
                    List<ContactPerson> Contacts =
                        Nodes.Select(t => t.ContactPerson).Distinct().ToList();

                    if (Contacts != null && Contacts.Count > 0)
                    {
                        foreach (ContactPerson contactPerson in Contacts)
                        {
                            if (contactPerson != null)
                            {
                                bool devicesAdded = false;
                                StringBuilder sb = new StringBuilder();
                                sb.Append(
                                    "<html><head><meta http-equiv='Content-Type' content='text/html;charset=utf-8'></head><body>");
                                sb.Append(PrepareMessangeHeader());
                                // The localized body template has literal "\n" sequences turned
                                // into HTML breaks. Placeholder {0} receives the bold customer
                                // name and {1} the bold short name.
                                sb.Append(
                                    string.Format(
                                        Lang.ReadValue("Notyfications", "Body").Replace("\\n", "<br/>"),
                                        "<b>" + Context.Customer.Name + "</b>", "<b>" + Context.Customer.ShortName + "</b>"));
                                List<Tree> contactNodes = new List<Tree>();
                                lock (_syncRoot)
                                {
                                     // Each contact only gets nodes that are both theirs and of
                                     // type Device. A contact with none of these gets no mail at
                                     // all.
                                     contactNodes = Nodes.Where(t => (t.ContactPerson == contactPerson) && (t.Type == TreeType.Device)).ToList();
                                }
                              
                                if (contactNodes != null && contactNodes.Count > 0)
                                {
                                    devicesAdded = true;
                                    // The table only lists Expired and Approaching nodes, so a
                                    // mail can be sent with no table rows when all of a contact's
                                    // devices are in another state.
                                    sb.Append(PrepareDeviceTable(contactNodes));
                                }

                                sb.Append(PrepareMessangeFooter());
                                sb.Append("</body></html>");
                                if (devicesAdded)
                                {
                                    Mailer.SendNotyfication(sb.ToString(),
                                                            contactPerson.Name,
                                                            contactPerson.Email);
                                }
                            }
                        }
                    }
                }

                if (Properties.Settings.Default.SendToCustomer)
                {
                    //Send message to Customer
                    string customerEmail =
                        Context.Customer.Values.Where(v => v.Key == "Email").Select(v => v.Value).FirstOrDefault();
                    if (!string.IsNullOrEmpty(customerEmail))
                    {
                        bool devicesAdded = false;
                        StringBuilder sb = new StringBuilder();
                        sb.Append("<html><head><meta http-equiv='Content-Type' content='text/html; charset=utf-8'></head><body>");
                        sb.Append(PrepareMessangeHeader());
                        sb.Append(
                            string.Format(
                                Lang.ReadValue("Notyfications", "Body").Replace("\\n", "<br/>"),
                                "<b>" + Context.Customer.Name + "</b>", "<b>" + Context.Customer.ShortName + "</b>"));

                        // Unlike the contact mails, the customer mail passes the whole node list,
                        // including non-Device nodes, to the table builder.
                        if (Nodes != null && Nodes.Count > 0)
                        {
                            devicesAdded = true;
                            sb.Append(PrepareDeviceTable(Nodes));
                        }

                        sb.Append(PrepareMessangeFooter());
                        sb.Append("</body></html>");
                        if (devicesAdded)
                        {
                            Mailer.SendNotyfication(sb.ToString(),
                                                    Context.Customer.Name,
                                                    customerEmail);
                        }
                    }
                }

                if (Properties.Settings.Default.SendToUser)
                {
                    //Send message to current user
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (App.PatMainWindow.DataContext != null && App.PatMainWindow.DataContext is ViewModel.MainWindowViewModel &&
                                (App.PatMainWindow.DataContext as ViewModel.MainWindowViewModel).CurrentUser != null)
                            {
                                Inspector usr = (App.PatMainWindow.DataContext as ViewModel.MainWindowViewModel).CurrentUser;
                                if (!string.IsNullOrEmpty((usr.Email)))
                                {
                                    bool devicesAdded = false;
                                    StringBuilder sb = new StringBuilder();
                                    sb.Append(
                                        "<html><head><meta http-equiv='Content-Type' content='text/html;charset=utf-8'></head><body>");
                                    sb.Append(PrepareMessangeHeader());
                                    sb.Append(
                                        string.Format(
                                            Lang.ReadValue("Notyfications", "Body").Replace("\\n", "<br/>"),
                                            "<b>" + Context.Customer.Name + "</b>", "<b>" + Context.Customer.ShortName + "</b>"));
                                    if (Nodes != null && Nodes.Count > 0)
                                    {
                                        devicesAdded = true;
                                        sb.Append(PrepareDeviceTable(Nodes));
                                    }

                                    sb.Append(PrepareMessangeFooter());
                                    sb.Append("</body></html>");
                                    if (devicesAdded)
                                    {
                                        Mailer.SendNotyfication(sb.ToString(),
                                                                usr.Name,
                                                                usr.Email);
                                    }
                                }
                            }
                        }));
                }
            }
        }

        /// <summary>
        /// Small bold localized footer text followed by a product logo image.
        /// </summary>
        private static string PrepareMessangeFooter()
        {
            return "<br/><br/><p style='font-size:10px'><b>" + Lang.ReadValue("Notyfications", "Footer") +
                   "</b></p><br/>" +
                   "<img src='http://www.vendor.example/download/Grafika/ZalraNiaLogo.png' alt='ZalraNia' height='42'/>";
        }

        /// <summary>
        /// Large bold localized heading placed at the top of every notification mail.
        /// </summary>
        private static string PrepareMessangeHeader()
        {
            return "<p style='font-size:20px'><b>" + Lang.ReadValue("Notyfications", "Header") + "</b></p>";
        }

        /// <summary>
        /// Builds an Expired section first and then an Approaching section, each with its own
        /// heading and four columns. Nodes in any other state are left out. When neither state has
        /// a node, the result is an empty string.
        /// </summary>
        private static string PrepareDeviceTable(List<Tree> Devices)
        {
            var approachingDevices = Devices.Where(d => d.State == State.Approaching).ToList();
            var expiredDevices = Devices.Where(d => d.State == State.Expired).ToList();
            StringBuilder sb = new StringBuilder();

            if (expiredDevices != null && expiredDevices.Count > 0)
            {
                sb.Append("<p style='font-size:15px;background-color:lightgrey'><b>" +
                          Lang.ReadValue("Notyfications", "Expired") + "</b></p><br/>");
                sb.Append(
                   @"<table>
                  <tr>
                    <th>" + Lang.ReadValue("MainReportGrid", "ApplienceID").ToUpper() + "</th>" +
                    "<th>" +
                    Lang.ReadValue("Notyfications", "LastTestResult").ToUpper() + "</th>" +
                    "<th>" + Lang.ReadValue("MainReportGrid", "TestDate").ToUpper() + "</th>" +
                    "<th>" + Lang.ReadValue("ReTestDate").ToUpper() + "</th></tr>");
                foreach (var tree in expiredDevices)
                {
                    sb.Append("<tr><td>");
                    sb.Append(tree.ShortName);
                    sb.Append("</td><td>");
                    // The result text is looked up under "DefaultValues" using the evaluation's
                    // enum name. When there is no last test the cell shows "---".
                    sb.Append(tree.LastTest != null ? (Lang.ReadValue("DefaultValues", tree.LastTest.Evaluation.ToString())) : "---");
                    sb.Append("</td><td>");
                    // The date is read through .Value, so any last test is expected to carry a
                    // date.
                    sb.Append(tree.LastTest != null ? tree.LastTest.Date.Value.ToShortDateString() : "---");
                    sb.Append("</td><td>"); 
                    // A missing retest date is shown as "---". A present date is shown in the
                    // current culture's short date format.
                    sb.Append(tree.ReTestDate.HasValue ? tree.ReTestDate.Value.ToShortDateString() : "---");
                    sb.Append("</td></tr>");
                }
                sb.Append("</table>");
            }

            // Same four columns and row layout as the expired section, under the localized
            // "Incoming" heading.
            if (approachingDevices != null && approachingDevices.Count > 0)
            {
                sb.Append("<p style='font-size:15px;background-color:lightgrey'><b>" +
                          Lang.ReadValue("Notyfications", "Incoming") + "</b></p><br/>");
                sb.Append(
                   @"<table>
                  <tr>
                    <th>" + Lang.ReadValue("MainReportGrid", "ApplienceID").ToUpper() + "</th>" +
                    "<th>" +
                    Lang.ReadValue("Notyfications", "LastTestResult").ToUpper() + "</th>" +
                    "<th>" + Lang.ReadValue("MainReportGrid", "TestDate").ToUpper() + "</th>" +
                    "<th>" + Lang.ReadValue("ReTestDate").ToUpper() + "</th></tr>");
                foreach (var tree in approachingDevices)
                {
                    sb.Append("<tr><td>");
                    sb.Append(tree.ShortName);
                    sb.Append("</td><td>");
                    sb.Append(tree.LastTest != null ? (Lang.ReadValue("DefaultValues", tree.LastTest.Evaluation.ToString())) : "---");
                    sb.Append("</td><td>");
                    sb.Append(tree.LastTest != null ? tree.LastTest.Date.Value.ToShortDateString() : "---");
                    sb.Append("</td><td>"); 
                    sb.Append(tree.ReTestDate.HasValue ? tree.ReTestDate.Value.ToShortDateString() : "---");
                    sb.Append("</td></tr>");
                }
                sb.Append("</table>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Runs three passes in order. First it resets nodes with a future retest date to Normal,
        /// except Approaching nodes due within RetestOffset days that the last pass would skip as
        /// notified in the last 7 days.
        /// Next it marks overdue nodes Expired. Last it marks nodes due within RetestOffset days as
        /// Approaching. The notified nodes are then mailed. Errors are logged and not rethrown, so
        /// one bad database does not stop the background loop.
        /// </summary>
        private static void CheckStatusForContext(IDatabaseContext Context)
        {
            try
            {
                List<Tree> FullNodeList = new List<Tree>();
                // RetestOffset is the number of days before a retest date at which a node counts
                // as Approaching.
                var daysOffset = Properties.Settings.Default.RetestOffset;

                List<Tree> tmpTreeToRestore;
                DateTime currentDate = DateTime.Now.Date;
                // With today at 10 March and an offset of 14, remindDate is 24 March. Both dates
                // are date-only, so the time of day plays no part in the comparisons.
                DateTime remindDate = DateTime.Now.Date.AddDays(daysOffset);
                tmpTreeToRestore = new List<Tree>();
                DateTime currentDate2 = DateTime.Now.Date;
                // A retest date equal to DateTime.MinValue is treated like having no retest date,
                // and all three passes skip it.
                DateTime minimumValueDate = DateTime.MinValue;

                // An ZalraNiaContext is queried through its Trees set; other contexts are queried
                // through Nodes.
                if (Context is ZalraNiaContext)
                {
                    tmpTreeToRestore =
                        (Context as ZalraNiaContext).Trees.Where(
                            n =>
                            n != null && n.Type != TreeType.Customer && n.ReTestDate.HasValue &&
                            n.ReTestDate != minimumValueDate && n.ReTestDate.Value >= currentDate2).ToList();
                }
                else
                {
                    tmpTreeToRestore =
                        Context.Nodes.Where(
                            n =>
                            n != null && n.Type != TreeType.Customer && n.ReTestDate.HasValue &&
                            n.ReTestDate != minimumValueDate && n.ReTestDate.Value >= currentDate2).ToList();
                }

                if (tmpTreeToRestore != null && tmpTreeToRestore.Count > 0)
                {
                    // Example with today at 10 March: an Approaching node due 20 March and
                    // notified 8 March stays Approaching, because 8 + 7 = 15 > 10. The same node
                    // notified 1 March gives 8 March, which is not after 10 March, so it is reset
                    // to Normal. Pass three then marks it Approaching again and mails it. Nodes
                    // due today are in this set too and can be reset here before pass two marks
                    // them Expired.
                    tmpTreeToRestore.Where(t => t.State != State.Normal && !(t.State == State.Approaching && t.ReTestDate.Value <= remindDate &&
                                    t.NotificationDate.HasValue && t.NotificationDate.Value.AddDays(7) > DateTime.Now.Date)).ToList()
                                    .ForEach(n => { n.State = State.Normal; });

                    Context.ApplyChanges();
                }

                // Passes two and three query Context.Nodes for every context type. A node is
                // overdue when its retest date is today or earlier and it has either no
                // notification date or one at least 7 days old.
                tmpTreeToRestore =
                    Context.Nodes.Where(
                        n =>
                        n.Type != TreeType.Customer && n.ReTestDate.HasValue && n.ReTestDate != minimumValueDate &&
                        n.ReTestDate.Value <= currentDate && (n.NotificationDate.HasValue ? n.NotificationDate.Value.AddDays(7) <= DateTime.Now.Date : true )).ToList();

                if (tmpTreeToRestore != null && tmpTreeToRestore.Count > 0)
                {
                    tmpTreeToRestore.Where(t => t.State != State.Expired).ToList().ForEach(n =>
                        {
                            n.State = State.Expired;
                        });

                    Context.ApplyChanges();

                    // The whole overdue set is queued for mail, including nodes that were already
                    // Expired. An expired node is therefore mailed again once each 7-day window
                    // has passed.
                    FullNodeList.AddRange(tmpTreeToRestore);
                }

                // Due by remindDate, not Expired, and not notified within the last 7 days.
                tmpTreeToRestore =
                    Context.Nodes.Where(
                        n =>
                        n.Type != TreeType.Customer && n.ReTestDate.HasValue && n.ReTestDate != minimumValueDate &&
                        n.ReTestDate.Value <= remindDate && n.State != State.Expired && (n.NotificationDate.HasValue ? n.NotificationDate.Value.AddDays(7) <= DateTime.Now.Date : true) ).ToList();
                if (tmpTreeToRestore != null && tmpTreeToRestore.Count > 0)
                {
                    // Only nodes that actually change to Approaching are queued for mail. Nodes
                    // that were already Approaching stay in the set but are not mailed again.
                    tmpTreeToRestore.Where(t => (t.State != State.Approaching && t.State != State.Expired)).ToList().
                        ForEach(n =>
                        {
                            n.State = State.Approaching;
                            if (!FullNodeList.Contains(n))
                                FullNodeList.Add(n);
                        });

                    Context.ApplyChanges();
                }

                // PrepareEmailNotyfication stamps every queued node's NotificationDate. That stamp
                // keeps these nodes out of passes two and three for the next 7 days.
                PrepareEmailNotyfication(Context, FullNodeList);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// For the Local engine, every file in CustomerFiles is opened, whatever its extension.
        /// Only contexts whose Customer is set are returned. A file that fails to open is logged
        /// and skipped, so one bad file does not drop the rest. Every other engine returns null.
        /// </summary>
        public static IList<IDatabaseContext> GetCustomerContexts()
        {
            var engineType = EngineType();
            switch (engineType)
            {
                case DatabaseType.Local:

                    // Directory.GetFiles throws when the directory does not exist, and that
                    // exception is not caught here.
                    var eligibleDatabases = Directory.GetFiles(GetDataLocalizationPath() + "CustomerFiles\\");
                    var returnList = new List<IDatabaseContext>();
                    if (eligibleDatabases != null)
                    {
                        foreach (var db in eligibleDatabases)
                        {
                            try
                            {
                                ZalraNiaContext newContext = ZalraNiaContext.CreateContext(db, false);
                                if (newContext != null && newContext.Customer != null)
                                {
                                    returnList.Add(newContext);
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.LogError(ex);
                            }
                        }
                        return returnList;
                    }
                    return null;
                case DatabaseType.External:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Raised with the customer's short name before a customer file is deleted, so that
        /// subscribers can close their handles on it.
        /// </summary>
        public static event EventHandler<CustomerEventArg> RequestFreeCustomerResources;
        /// <summary>
        /// Opens its own context on dbPath and closes its connection. Subscribers are asked to free
        /// the file, and if it is the current database the customer is dropped as current. The file
        /// is then deleted. For every engine other than Local nothing happens.
        /// </summary>
        public static void DeleteCustomer(string dbPath, Tree Customer)
        {
            var engineType = EngineType();
            if (engineType == DatabaseType.Local)
            {
                try
                {
                    ZalraNiaContext CurrentContext = ZalraNiaContext.CreateContext(dbPath, false);
                    DbConnection conn = CurrentContext.Database.Connection;
                    if (conn.State != ConnectionState.Closed)
                        conn.Close();
                    //Request Close db file
                    if (RequestFreeCustomerResources != null)
                        RequestFreeCustomerResources(null, new CustomerEventArg(Customer.ShortName));
                    // Only the current database raises CurrentCustomerDeleted, clears the stored
                    // last path to null and waits one second.
                    if (dbPath == LastDatabase())
                    {
                        CurrentCustomerDeleted(Customer, EventArgs.Empty);
                        SetLastDatabase(null);
                        Customer = null;

                        // Nulling the context in this branch means the Dispose below is skipped
                        // for the current database.
                        CurrentContext = null;
                        conn = null;

                        Thread.Sleep(1000);
                    }
                    if (CurrentContext != null)
                        CurrentContext.Dispose();
                    conn = null;
                    CurrentContext = null;

                    // A forced collection followed by WaitForPendingFinalizers lets finalizers of
                    // dropped connection objects run before File.Delete touches the file.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    File.Delete(dbPath);
                }
                catch (Exception ex)
                {
                    // Any failure in the steps above, including the delete itself, is logged under
                    // this same message and not rethrown.
                    Logger.LogInfo("Failed to get Db Connection");
                    Logger.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Does the same as the path overload, but takes the path from the given context's
        /// connection string using the same slicing as SetLastCustomer. The passed context is not
        /// disposed; only the local references are cleared.
        /// </summary>
        public static void DeleteCustomer(IDatabaseContext Context, Tree Customer)
        {
            var engineType = EngineType();
            if (engineType == DatabaseType.Local)
            {
                try
                {
                    DbConnection conn = ((ZalraNiaContext)Context).Database.Connection;
                    string dbPath = conn.ConnectionString.Substring(conn.ConnectionString.IndexOf('=') + 1, conn.ConnectionString.LastIndexOf(".tdbf") + ".tdbf".Length - "Data Source=".Length);
                    if (conn.State != ConnectionState.Closed)
                        conn.Close();
                    //Request Close db file
                    if (RequestFreeCustomerResources != null)
                        RequestFreeCustomerResources(null, new CustomerEventArg(Customer.ShortName));
                    if (dbPath == LastDatabase())
                    {
                        CurrentCustomerDeleted(Customer, EventArgs.Empty);
                        SetLastDatabase(null);
                        Customer = null;

                        Context = null;
                        conn = null;

                        Thread.Sleep(1000);
                    }

                    conn = null;
                    Context = null;

                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    File.Delete(dbPath);
                }
                catch (Exception ex)
                {
                    Logger.LogInfo("Failed to get Db Connection");
                    Logger.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Creates a Device node in Normal state with TemplateId 2 and fifteen keyed values. Every
        /// value is empty except "Cycle".
        /// </summary>
        public static Tree CreateDefaultDeviceNode()
        {
            Tree newNode = new Tree()
                {
                    Type = TreeType.Device,
                    State = State.Normal,
                    TemplateId = 2
                };
            newNode.Values.Add(new TreeValue() { Key = "Id", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Name", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Producer", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Serial No.", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Model", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Year of production", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Class of protection", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Cycle", Value = "" });
            // Finds the "Cycle" entry added on the line above and sets it to "12".
            newNode.Values.Where(v => v.Key == "Cycle").FirstOrDefault().Value = "12";
            newNode.Values.Add(new TreeValue() { Key = "Nominal current", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Voltage", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Power", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Description", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Description 1", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Description 2", Value = "" });
            newNode.Values.Add(new TreeValue() { Key = "Description 3", Value = "" });
            return newNode;
        }

        /// <summary>
        /// The directory is created, and its attributes set, only when it does not exist yet. The
        /// returned path always ends with a backslash.
        /// </summary>
        public static string GetDefaultMeterOutputDirectory()
        {
            if (!Directory.Exists(GetDataLocalizationPath() + "DefaultMeterOutputDirectory\\"))
            {
                Directory.CreateDirectory(GetDataLocalizationPath() + "DefaultMeterOutputDirectory\\");
                ApplicationDataAndAccesInSystem.SetDirectoryAttributes(GetDataLocalizationPath() + "DefaultMeterOutputDirectory\\");
            }
            return GetDataLocalizationPath() + "DefaultMeterOutputDirectory\\";
        }

        /// <summary>
        /// Picks the first unused name of the form short name + "_" + counter + ".tdbf", starting
        /// at 0. If "Acme_0.tdbf" and "Acme_1.tdbf" exist, the new file is "Acme_2.tdbf". The new
        /// context then receives the customer record.
        /// </summary>
        public static IDatabaseContext CreateCustomer(Tree NewCustomer, bool SetAsLast)
        {
            if (!Directory.Exists(GetDataLocalizationPath() + "CustomerFiles\\"))
            {
                Directory.CreateDirectory(GetDataLocalizationPath() + "CustomerFiles\\");
            }

            var fileName = string.Empty;
            int counter = 0;
            do
            {
                fileName = NewCustomer.ShortName.PreparePath() + "_" + counter.ToString() + ".tdbf";

                counter++;
            } while (File.Exists(GetDataLocalizationPath() + "CustomerFiles\\" + fileName));

            // The last-database setting is written before the file is created, so it already
            // points at the new path if the creation below throws.
            if (SetAsLast)
                SetLastDatabase(GetDataLocalizationPath() + "CustomerFiles\\" + fileName);

            // A true second argument is passed here, where the calls that open existing files pass
            // false.
            var context = ZalraNiaContext.CreateContext(GetDataLocalizationPath() + "CustomerFiles\\" + fileName, true);
            context.AddCustomer(NewCustomer);
            return context;
        }

        /// <summary>
        /// Counts only files matching "*.tdbf", while GetCustomerContexts counts every file that
        /// opens with a customer. Any error is logged and gives 0.
        /// </summary>
        public static int GetCurrentCustomerCount()
        {
            try
            {
                return Directory.GetFiles(GetDataLocalizationPath() + "CustomerFiles\\", "*.tdbf").Count();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return 0;
            }
        }

        /// <summary>
        /// The stored integer setting is cast to DatabaseType without a range check.
        /// </summary>
        public static DatabaseType EngineType()
        {
            return (DatabaseType)Properties.Settings.Default.DatabaseType;
        }

        /// <summary>
        /// For the Local engine, opens the database named by the last-database setting. Every other
        /// engine returns null.
        /// </summary>
        public static IDatabaseContext GetContext()
        {
            switch (EngineType())
            {
                case DatabaseType.Local:
                    return ZalraNiaContext.CreateContext(LastDatabase(), false);
                case DatabaseType.External:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Copies the file into the Images directory under a name that is not yet taken and returns
        /// the new path. If "photo.jpg" exists the copy is named "0_photo.jpg", and if that exists
        /// too, "1_photo.jpg". Every engine other than Local returns an empty string.
        /// </summary>
        public static string StoreFile(string FilePath)
        {
            string returnPath = string.Empty;
            DatabaseType engineType = EngineType();
            switch (engineType)
            {
                case DatabaseType.Local:
                    var counter = 0; string fileName = string.Empty;
                    fileName = FilePath;
                    while (File.Exists(GetDataLocalizationPath() + "Images\\" + Path.GetFileName(fileName)))
                    {
                        fileName = counter.ToString() + "_" + Path.GetFileName(FilePath);
                        counter++;
                    }

                    fileName = GetDataLocalizationPath() + "Images\\" + Path.GetFileName(fileName);
                    File.Copy(FilePath, fileName);

                    returnPath = fileName;
                    ApplicationDataAndAccesInSystem.SetFileAttributes(returnPath);
                    break;
                case DatabaseType.External:
                    break;
            }
            return returnPath;
        }

        /// <summary>
        /// A first start is detected by an empty or null language setting.
        /// </summary>
        public static bool IsFirstStart()
        {
            return String.IsNullOrEmpty(Properties.Settings.Default.Lang);
        }

        /// <summary>
        /// Adds the admin FullInspector when no FullInspector exists, and adds the report index
        /// keys that are missing. The column visibility settings are added when they
        /// are missing.
        /// </summary>
        public static void CreateSettingsContext()
        {
            _settingsContext = SettingsDBContext.GetSettingsContext();

            // Logins are stored in encoded form, so the encoded "admin" is needed to compare
            // against stored rows below.
            string _tmpLogin = "admin".Encode();
            // Both branches add the same record: the first covers an empty table, the second a
            // table with no FullInspector.
            if (_settingsContext.Inspectors.Count() < 1)
            {
                _settingsContext.Inspectors.Add(new Inspector()
                {
                    Type = InspectorType.FullInspector,
                    Login = "admin".Encode(),
                    Password = "admin".Encode(),
                    Name = "Admin"
                });
                _settingsContext.SaveChanges();
            }
            else if (_settingsContext.Inspectors.Where(i => i.Type == InspectorType.FullInspector).Count() < 1)
            {
                _settingsContext.Inspectors.Add(new Inspector()
                {
                    Type = InspectorType.FullInspector,
                    Login = "admin".Encode(),
                    Password = "admin".Encode(),
                    Name = "Admin"
                });
                _settingsContext.SaveChanges();
            }

            AddRaportIndexes(_settingsContext);
            // If an inspector with the encoded admin login exists but is not a FullInspector, the
            // first one with that login is promoted and only its Type is marked as changed.
            if (_settingsContext.Inspectors.Where(i => i.Login == _tmpLogin && i.Type != InspectorType.FullInspector).Count() > 0)
            {
                var inspector = _settingsContext.Inspectors.Where(i => i.Login == _tmpLogin).FirstOrDefault();
                inspector.Type = InspectorType.FullInspector;
                _settingsContext.Inspectors.Attach(inspector);
                _settingsContext.Entry<Inspector>(inspector).Property(i => i.Type).IsModified = true;
                _settingsContext.SaveChanges();
            }

            // The "IsCheckedFieldApproved" key stands for the whole column-visibility group. The
            // group is only added, and saved in one call, when that key is missing.
            if (_settingsContext.Settings.Where(x => x.Key == "IsCheckedFieldApproved").FirstOrDefault() == null)
            {
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedId",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedName",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedSerialNo",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedProducer",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedModel",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedYearOfProduction",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedClassOfProtection",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedCycle",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedNominalCurrent",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedNominalVoltage",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedNominalPower",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedDescription",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedDescription1",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedDescription2",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedDescription3",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedSequenceId",
                    Value = "true"
                });
            _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsCheckedFieldApproved",
                    Value = "true"
                });
            _settingsContext.SaveChanges();
            }
        }
       
        /// <summary>
        /// Each report index key is checked and saved on its own, so a key missing from an existing
        /// store is still added. The index keys start at "1" and numeration starts as "False".
        /// </summary>
        private static void AddRaportIndexes(SettingsDBContext _settingsContext)
        {
            if (_settingsContext.Settings.Where(x => x.Key == "RaportPatIndex").FirstOrDefault() == null)
            {
                _settingsContext.Settings.Add(new Setting()
                {
                    Key = "RaportPatIndex",
                    Value = "1"
                });
                _settingsContext.SaveChanges();
            }
            if (_settingsContext.Settings.Where(x => x.Key == "RaportOverallIndex").FirstOrDefault() == null)
            {
                _settingsContext.Settings.Add(new Setting()
                {
                    Key = "RaportOverallIndex",
                    Value = "1"
                });
                _settingsContext.SaveChanges();
            }
            if (_settingsContext.Settings.Where(x => x.Key == "RaportDetailedIndex").FirstOrDefault() == null)
            {
                _settingsContext.Settings.Add(new Setting()
                {
                    Key = "RaportDetailedIndex",
                    Value = "1"
                });
                _settingsContext.SaveChanges();
            }
            if (_settingsContext.Settings.Where(x => x.Key == "RaportSummaryIndex").FirstOrDefault() == null)
            {
                _settingsContext.Settings.Add(new Setting()
                {
                    Key = "RaportSummaryIndex",
                    Value = "1"
                });
                _settingsContext.SaveChanges();
            }
            if (_settingsContext.Settings.Where(x => x.Key == "IsNumerationEnabled").FirstOrDefault() == null)
            {
                _settingsContext.Settings.Add(new Setting()
                {
                    Key = "IsNumerationEnabled",
                    Value = false.ToString()
                });
                _settingsContext.SaveChanges();
            }
        }

        /// <summary>
        /// For the Local engine the conversion is handed to the converter. Every other engine
        /// returns null.
        /// </summary>
        public static List<IDatabaseContext> ImportClientFile(List<string> FilesToImport)
        {
            switch (EngineType())
            {
                case DatabaseType.Local:
                    return ConvertToPatContextConverter.ClientContext(FilesToImport);
                case DatabaseType.External:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Merges the parsed results of every file into one dictionary, skipping files that return
        /// null. Dictionary.Add throws on a key that is already present, so a TestInfo repeated
        /// across files aborts the whole import.
        /// </summary>
        public static Dictionary<TestInfo, List<Test>> ImportVal6File(List<string> FilesToImport, Inspector CurrentInspector)
        {
            Dictionary<TestInfo, List<Test>> returnValue = new Dictionary<TestInfo, List<Test>>();
            foreach (string file in FilesToImport)
            {
                var result = TelbetorReaderParser.ParseFile(file, CurrentInspector);
                if (result != null)
                {
                    foreach (var key in result.Keys)
                    {
                        returnValue.Add(key, result[key]);
                    }
                }
            }
            return returnValue;
        }

        public static List<IDatabaseContext> ImportFromOldPat(string Path)
        {
            return null;
        }


        /// <summary>
        /// PINs are stored as settings keyed by "SN_" plus the serial number. Returns null when the
        /// settings context is not set or no entry exists.
        /// </summary>
        public static string GetPatPin(string sn)
        {
            if (_settingsContext != null)
            {
                var setting = _settingsContext.Settings.Where(s => s.Key == ("SN_" + sn)).FirstOrDefault();
                if (setting != null)
                {
                    return setting.Value;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Updates the value of an existing key, or adds a new key, and saves right away. Nothing
        /// is stored while the settings context is null.
        /// </summary>
        public static void SetPatPin(string sn, string pin)
        {
            if (_settingsContext != null)
            {
                var setting = _settingsContext.Settings.Where(s => s.Key == ("SN_" + sn)).FirstOrDefault();
                if (setting != null)
                {
                    setting.Value = pin;
                    _settingsContext.SaveChanges();
                    return;
                }
                _settingsContext.Settings.Add(new Setting() { Key = "SN_" + sn, Value = pin });
                _settingsContext.SaveChanges();
            }
        }

        public static string LastDatabase()
        {
            return Properties.Settings.Default.LastUsedDatabase;
        }

        /// <summary>
        /// Save is called at once, so the value survives a restart even if the app later exits
        /// abruptly.
        /// </summary>
        public static void SetLastDatabase(string Database)
        {
            Properties.Settings.Default.LastUsedDatabase = Database;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Builds an unsaved Tree holding name, address, phone and email from the registration
        /// data. Each value's Parent points back to the new tree. No Type is set.
        /// </summary>
        public static Tree CreateUserFromRegistrationData()
        {
            Tree returnValue = new Tree();
            returnValue.Values.Add(new TreeValue() { Parent = returnValue, Key = "Name", Value = Registration.UserName });
            returnValue.Values.Add(new TreeValue() { Parent = returnValue, Key = "Address", Value = Registration.Address });
            returnValue.Values.Add(new TreeValue() { Parent = returnValue, Key = "Phone", Value = Registration.PhoneNumber });
            returnValue.Values.Add(new TreeValue() { Parent = returnValue, Key = "Email", Value = Registration.Mail });

            return returnValue;
        }

        /// <summary>
        /// On a first start the path is built from the CommonApplicationData folder, the entry
        /// assembly's company attribute and the assembly name. That path has no trailing backslash
        /// and is not created here. Otherwise the configured path gets a trailing backslash and is
        /// created if missing.
        /// </summary>
        public static String GetDataLocalizationPath()
        {
            if (ZalraNiaSettings.IsFirstStart())
            {
                //Prepare default path
                string defPath = string.Empty;
                var assembly = Assembly.GetEntryAssembly();
                var atr = typeof(AssemblyCompanyAttribute);
                // Index 0 requires the entry assembly to carry an AssemblyCompanyAttribute.
                var companyAttribute = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(atr, false)[0];
                defPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                defPath += "\\" + companyAttribute.Company + "\\" + assembly.GetName().Name;
                ApplicationDataAndAccesInSystem.SetDirectoryAttributes(defPath);
                return defPath;
            }
            String tmpPath = Properties.Settings.Default.DataLocalization;
            if (!tmpPath.EndsWith("\\"))
            {
                tmpPath = tmpPath + "\\";
            }
            if (!Directory.Exists(tmpPath))
                Directory.CreateDirectory(tmpPath);
            ApplicationDataAndAccesInSystem.SetDirectoryAttributes(tmpPath);
            return tmpPath;
        }

        /// <summary>
        /// Reads each ".tdbf" file directly through SQLite without building a full context. The
        /// first Customer-type row becomes a new Tree key holding only ShortName, Name and Type,
        /// mapped to its file path. Files with no such row are left out.
        /// </summary>
        public static Dictionary<Tree, string> GetCustomerList()
        {
            string[] arr = Directory.GetFiles(GetDataLocalizationPath() + "CustomerFiles\\", "*.tdbf");

            Dictionary<Tree, string> customers = new Dictionary<Tree, string>();
            try
            {
                foreach (string customerPath in arr)
                {
                    // An error opening a connection is not caught per file. It reaches the outer
                    // catch, which logs it and returns null for the whole list.
                    SQLiteConnection conn = new SQLiteConnection("Data Source=" + customerPath + ";");
                    conn.Open();
                    SQLiteCommand command = conn.CreateCommand();
                    try
                    {
                        // The only value placed into the query text is the integer of an enum
                        // constant.
                        command.CommandText = "SELECT * FROM `Tree` where `Type` = '" + ((int)TreeType.Customer) + "' LIMIT 1";
                        SQLiteDataAdapter adapter = new SQLiteDataAdapter(command);
                        DataTable dt = new DataTable();
                        adapter.Fill(dt);
                        if (dt.Rows.Count > 0)
                        {
                            DataRow row = dt.Rows[0];
                            customers.Add(new Tree()
                                {
                                    ShortName = row["ShortName"].ToString(),
                                    Name = row["Name"].ToString(),
                                    Type = TreeType.Customer
                                }, customerPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(ex);
                    }
                    conn.Close();
                    conn.Dispose();
                }
                return customers;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Clears NotificationDate in every customer file, so the next status check can mail those
        /// nodes again without waiting out the 7-day window.
        /// </summary>
        public static void ClearNotificationDate()
        {
            string[] arr = Directory.GetFiles(GetDataLocalizationPath() + "CustomerFiles\\", "*.tdbf");
            foreach (string customerPath in arr)
            {
                SQLiteConnection conn = null;
                try
                {
                    conn = new SQLiteConnection("Data Source=" + customerPath + ";");
                    conn.Open();
                    SQLiteCommand command = conn.CreateCommand();
                    // In SQLite, "is not" is a null-safe comparison, so rows whose ReTestDate is
                    // null also match. Only rows whose ReTestDate equals the MinValue parameter
                    // keep their date.
                    command.CommandText = "Update `Tree` SET `NotificationDate` = null where `ReTestDate` is not @retestDate and `NotificationDate` is not null ";
                    command.Parameters.AddWithValue("@retestDate", DateTime.MinValue);
                    command.ExecuteNonQuery();
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                }
                catch (Exception e)
                {
                    if (conn.State == System.Data.ConnectionState.Open)
                    {
                        conn.Close();
                        conn.Dispose();
                    }
                    Logger.LogError(e);
                }
            }
        }
    }
}
