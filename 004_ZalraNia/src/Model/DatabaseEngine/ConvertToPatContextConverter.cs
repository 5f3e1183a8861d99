/*
 * Imports client SQLite files (".client") into per-customer ZalraNia contexts. ClientContext
 * resets the shared static state and loads the XML field mapping and the template-by-type table.
 * It then hands each client path to ProcessFilesWithClientExt, which opens the file, finds or
 * creates the customer context and runs BeginParse. BeginParse makes two passes over the client
 * TREE rows. First ParseNodes matches or creates a Tree for each row and records it in
 * ClientIdToPatParent; then ParseTests and ParseValues copy the tests and measurement tables. The
 * order matters because tests find their parent node only through that map, which is cleared after
 * every file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using ZalraNia.Model.Structure;
using System.Xml;
using ZalraNia.Model.Structure.Settings;
using System.IO;
using System.Windows;

namespace ZalraNia.Model.DatabaseEngine
{
    /// <summary>
    /// Stateless apart from the three static fields below, which one import run shares across all
    /// its calls, so two imports must not run at the same time.
    /// </summary>
    class ConvertToPatContextConverter
    {
        /// <summary>
        /// Field mapping loaded once per process from Properties.Settings.Default.DataLink.
        /// ParseValue reads /Settings/&lt;TreeType&gt;/&lt;ColumnName&gt; and takes that element's
        /// "value" and "IsSpecialField" attributes.
        /// </summary>
        private static XmlDocument XmlFieldLink = null;
        /// <summary>
        /// Maps a client row id (TREk_1_ID) to the Tree it was merged into or created as.
        /// ParseNodes and the customer creation fill it, it supplies parents for later rows and
        /// tests, and it is cleared at the start of ClientContext and after each file.
        /// </summary>
        static Dictionary<long, Tree> ClientIdToPatParent = new Dictionary<long, Tree>();
        /// <summary>
        /// Template id per TreeType, rebuilt on every ClientContext call; CreateNodeFromRow uses it
        /// before falling back to fixed ids.
        /// </summary>
        private static Dictionary<TreeType, long> TemplateIdByTypeSelector = new Dictionary<TreeType, long>();

        /// <summary>
        /// Client element types are one lower than TreeType values, so 2 becomes (TreeType)3.
        /// Building is folded into Object, so this never returns Building.
        /// </summary>
        private static TreeType ParseNodeType(int value)
        {
            value++;
            var res = ((TreeType)value);
            return res == TreeType.Building ? TreeType.Object : res;
        }
        /// <summary>
        /// Reverse shift only: Building is not restored from Object, so the two methods round-trip
        /// only for types other than Building.
        /// </summary>
        private static int ParseTreeTypeToClientType(TreeType type)
        {
            return (int)type - 1;
        }
        /// <summary>
        /// Both passes run on the same open client connection and DbContext. Errors in single rows
        /// are logged and skipped, and the outer catch swallows everything else.
        /// </summary>
        private static void BeginParse(ZalraNiaContext DbContext, SQLiteConnection Connection)
        {
            var IsDemo = Registration.IsDemo;
            SQLiteCommand cmd = Connection.CreateCommand();
            // Writes to the client file itself, turning empty TRE_Value12 strings into NULL before
            // the rows are read.
            cmd.CommandText = "UPDATE `TREE` SET TRE_Value12 = null Where TRE_Value12 = '' ";
            cmd.ExecuteNonQuery();

            cmd = Connection.CreateCommand();
            // Element type 0 is the customer row, which ProcessFilesWithClientExt already handled.
            // Ascending TRE_ParentID order decides which parents are already in
            // ClientIdToPatParent when a child row is parsed; a child whose parent is not yet
            // mapped falls back to the customer.
            cmd.CommandText = "Select * from `TREE` Where `TRE_ElementType` <> 0 order by `TRE_ParentID`";
            var data = new SQLiteDataAdapter(cmd);
            DataTable dataTable = new DataTable();
            data.Fill(dataTable);

            cmd.CommandText = "SELECT * FROM `CONFIG`";
            var config = new SQLiteDataAdapter(cmd);
            DataTable configTable = new DataTable();
            config.Fill(configTable);

            // Lists every table whose name begins with "Value" (LIKE is ASCII case-insensitive in
            // SQLite). ParseValues queries each of these tables for every imported test.
            cmd.CommandText = "SELECT name FROM main.sqlite_master WHERE type='table' and name like 'Value%'";
            var results = new SQLiteDataAdapter(cmd);
            DataTable resultsTable = new DataTable();
            results.Fill(resultsTable);

            try
            {
                // Snapshot of the trees taken once, so nodes created during this pass are not
                // candidates for matching later rows.
                var sourceNodes = DbContext.Trees.ToList();
                foreach (DataRow row in dataTable.Rows)
                {
                    try
                    {
                        int t = Environment.TickCount;
                        long NodeId = 0;
                        // A failing row is logged and skipped; its id is then missing from
                        // ClientIdToPatParent, so its tests and any children that rely on it lose
                        // their parent.
                        ParseNodes(row, DbContext, out NodeId, Connection, sourceNodes);
                        int t2 = Environment.TickCount;
                    }
                    catch (Exception ex)
                    {
                        Helpers.Tools.Logger.LogError(ex);

                    }
                }

                // Runs only after every node is parsed, so each test's parent can be looked up by
                // client id.
                foreach (DataRow row in dataTable.Rows)
                {
                    try
                    {
                        cmd.CommandText = "Select * from `Tests` where `TRE_ID` = @treId";
                        // The command object is reused across iterations, so old parameters must
                        // be cleared before adding @treId.
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@treId", row["TREk_1_ID"]);
                        var tData = new SQLiteDataAdapter(cmd);
                        DataTable testTable = new DataTable();
                        tData.Fill(testTable);

                        foreach (DataRow testRow in testTable.Rows)
                        {
                            ParseTests(Connection, DbContext, testRow, resultsTable);
                            // In demo mode only the first test of each node is imported.
                            if (IsDemo) break;
                        }
                    }
                    catch (Exception exe)
                    {
                        Helpers.Tools.Logger.LogError(exe);
                        // Detaches every entity still in the Added state so the next SaveChanges
                        // does not try to persist the half-built test, meter results or files from
                        // the failed row.
                        foreach (var entry in DbContext.ChangeTracker.Entries().Where(e => e.State == System.Data.Entity.EntityState.Added).ToList())
                            entry.State = System.Data.Entity.EntityState.Detached;
                    }
                }
            }
            catch (Exception ex)
            {

            }


        }


        /// <summary>
        /// Fills a node from its TRE_XMLData. The root must carry State and Type attributes, and
        /// the node is always marked UserDefined whatever Type says. Value children become
        /// TreeValues, and a Template child links the node to a settings template, which is reused
        /// when name, description and icon all match and created otherwise.
        /// </summary>
        private static void ParseXML(XmlDocument doc, Tree Node)
        {
            XmlElement root = doc.DocumentElement;
            var state = root.Attributes["State"].Value;
            var type = root.Attributes["Type"].Value;
            Node.Type = TreeType.UserDefined;
            State stateEnum;
            // State is set only when the attribute text names a State member; otherwise the node
            // keeps its default.
            if (Enum.TryParse(state, out stateEnum)) Node.State = stateEnum;
            foreach (XmlNode xmlNode in root.ChildNodes)
            {
                if (xmlNode.Name == "Value")
                {
                    TreeValue value = new TreeValue()
                    {
                        Key = (xmlNode as XmlElement).Attributes["Key"].Value,
                        Value = (xmlNode as XmlElement).Attributes["Value"].Value,
                        Parent = Node
                    };
                    Node.Values.Add(value);
                }
                else if (xmlNode.Name == "Template")
                {

                    var name = (xmlNode as XmlElement).Attributes["Name"].Value;
                    var desc = (xmlNode as XmlElement).Attributes["Description"].Value;
                    var icon = (xmlNode as XmlElement).Attributes["Icon"].Value;


                    string templateType = "Other";
                    // The Type attribute is read only when the element has more than three
                    // attributes; with just Name, Description and Icon the template type stays
                    // "Other".
                    if ((xmlNode as XmlElement).Attributes.Count > 3) templateType = (xmlNode as XmlElement).Attributes["Type"].Value;
                    ObjectType parsedType = ObjectType.Other;
                    Enum.TryParse(templateType, out parsedType);

                    Template newTemplate = null;
                    if (name != null && desc != null && icon != null)
                    {
                        // Icon must be integer text; int.Parse throws otherwise, and ParseNodes
                        // catches that and abandons the row.
                        var icon_id = int.Parse(icon);
                        newTemplate = SettingsProvider.ZalraNiaSettings.SettingsContext.Templates.Where(t => t.Name == name && t.Description == desc && t.IconId == icon_id).FirstOrDefault();
                        if (newTemplate == null)
                        {
                            newTemplate = new Template() { Name = name, IconId = int.Parse(icon), Description = desc, ObjectType = parsedType };

                            // Each child element of Template becomes a TemplateValue built from
                            // its Key and Value attributes; these are stored only when the
                            // template is new.
                            foreach (XmlNode node in xmlNode.ChildNodes)
                            {
                                newTemplate.Values.Add(new TemplateValue() { Key = node.Attributes["Key"].Value, Value = node.Attributes["Value"].Value, Template = newTemplate });
                            }
                            // Saved at once so the database assigns the Id that is copied to
                            // Node.TemplateId below.
                            newTemplate = SettingsProvider.ZalraNiaSettings.SettingsContext.Templates.Add(newTemplate);
                            SettingsProvider.ZalraNiaSettings.SettingsContext.SaveChanges();
                        }
                    }
                    Node.TemplateId = newTemplate.Id;


                }
            }

        }

        /// <summary>
        /// Turns a numeric protection class into a Roman numeral: "1" gives "I", "2" gives "II",
        /// "3" gives "III". "0", any other number, null or non-numeric text gives an empty string,
        /// so "5" gives "".
        /// </summary>
        private static string ParseProtectionClass(string Value)
        {
            int intRes = -1;
            if (int.TryParse(Value, out intRes))
            {
                string res = string.Empty;
                switch (intRes)
                {
                    case 0:
                        res = string.Empty;
                        break;
                    case 1:
                        res = "I";
                        break;

                    case 2:
                        res = "II";
                        break;

                    case 3:
                        res = "III";
                        break;

                }
                return res;
            }
            else return string.Empty;
        }
        /// <summary>
        /// Maps one client column to a TreeValue, or returns null when the mapping has no entry.
        /// UserDefined nodes use the Device section when their template is a device field set and
        /// the Object section otherwise; a UserDefined node without a found template gets null.
        /// Other nodes use the section named after their own type. Special fields may set node
        /// properties instead of returning a value.
        /// </summary>
        private static TreeValue ParseValue(string ColumnName, DataRow row, Tree ParentNode)
        {
            TreeValue value = null;
            XmlNode found = null;
            if (ParentNode.Type == TreeType.UserDefined)
            {
                var usedTemplate = SettingsProvider.ZalraNiaSettings.SettingsContext.Templates.Where(t => t.Id == ParentNode.TemplateId).FirstOrDefault();
                if (usedTemplate != null)
                {
                    if (usedTemplate.Type == TemplateType.TreeFiledSetForDevice)
                    {
                        found = XmlFieldLink.SelectSingleNode("/Settings/" + TreeType.Device.ToString());
                    }
                    else
                    {
                        found = XmlFieldLink.SelectSingleNode("/Settings/" + TreeType.Object.ToString());
                    }
                }
            }
            else
            {

                found = XmlFieldLink.SelectSingleNode("/Settings/" + ParentNode.Type.ToString());
            }

            if (found != null)
            {
                // XmlNode's string indexer returns the first child element with that name, or null
                // when the column is not mapped.
                var el = found[ColumnName];
                if (el != null)
                {
                    var key = el.Attributes["value"].Value;
                    bool IsSpecial = false;
                    // Every mapped element needs an IsSpecialField attribute, because reading
                    // .Value of a missing attribute throws. Only text that parses as true takes
                    // the special path.
                    if (bool.TryParse(el.Attributes["IsSpecialField"].Value, out IsSpecial) && IsSpecial)
                    {

                        switch (key)
                        {
                            case "Class of protection":
                                // Client NULL reaches ParseProtectionClass as null through the "as
                                // string" cast and yields an empty value.
                                value = new TreeValue() { Key = key, Value = ParseProtectionClass(row[ColumnName] as string), Parent = ParentNode };
                                break;
                            case "SequenceId":
                                // SequenceId is copied to the node property and also kept as an
                                // ordinary value.
                                ParentNode.SequenceId = row[ColumnName].ToString();
                                value = new TreeValue() { Key = key, Value = row[ColumnName].ToString(), Parent = ParentNode };
                                break;
                            case "ContactPerson":
                                // NULL or empty contact names add nothing; as with any unknown
                                // special key, the method then returns null.
                                if (string.IsNullOrEmpty(row[ColumnName] as string))
                                    break;
                                else
                                {
                                    var rowValue = row[ColumnName].ToString().ToLower();
                                    // Case-insensitive lookup by lowering both sides, so "ANNA"
                                    // matches a stored "Anna".
                                    var contact = SettingsProvider.ZalraNiaSettings.SettingsContext.ContactPersons.Where(p => p.Name.ToLower() == rowValue).FirstOrDefault();
                                    if (contact != null)
                                    {
                                        ParentNode.ContactPersonId = contact.Id;
                                        break;
                                    }
                                    else
                                    {
                                        // An unknown name creates a contact with every other field
                                        // empty. It is saved at once so its Id can be set on the
                                        // node, and no TreeValue is returned.
                                        contact = new ContactPerson() { Name = row[ColumnName].ToString(), Telephone = string.Empty, Address = string.Empty, Email = string.Empty, Description = string.Empty };
                                        contact = SettingsProvider.ZalraNiaSettings.SettingsContext.ContactPersons.Add(contact);
                                        SettingsProvider.ZalraNiaSettings.SettingsContext.SaveChanges();
                                        ParentNode.ContactPersonId = contact.Id;
                                        break;
                                    }
                                }
                            default: break;
                        }
                    }
                    else
                    {

                        // A DBNull cell turns into an empty string here through ToString.
                        value = new TreeValue() { Key = key, Value = row[ColumnName].ToString(), Parent = ParentNode };

                    }



                }

            }
            return value;

        }

        /// <summary>
        /// Finds or creates the Tree for one client row and records it in ClientIdToPatParent. Any
        /// exception sets NodeId to -1, and the node is then left unmapped.
        /// </summary>
        static void ParseNodes(DataRow row, ZalraNiaContext DbContext, out long NodeId, SQLiteConnection ClientConnection, List<Tree> SourceNodes)
        {
            try
            {
                Tree node = null;
                List<Tree> search = new List<Tree>();
                #region search
                // Rows with XML are matched by the Type attribute in their XML; plain rows by
                // their converted element type. Either way only candidates with the same short
                // name that have a parent are kept.
                if (
                    row.Table.Columns.Contains("TRE_XMLData") &&
                    row["TRE_XMLData"] != null &&
                    row["TRE_XMLData"].GetType() != typeof(DBNull) &&
                    !string.IsNullOrEmpty(row["TRE_XMLData"] as string)
                    )
                {
                    TreeType parsedType;
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(row["TRE_XMLData"].ToString());
                    if (Enum.TryParse((doc.DocumentElement as XmlElement).Attributes["Type"].Value, out parsedType))
                    {
                        string shortName = row["TRE_ShortName"] as string;
                        search = SourceNodes.Where(t => t.ShortName == shortName && t.Type == parsedType && t.Parent != null).ToList();
                    }
                }
                else
                {
                    TreeType type = ParseNodeType((int)row["TRE_ElementType"]);
                    string shortName = row["TRE_ShortName"] as string;
                    search = SourceNodes
                                .Where(t => t.ShortName == shortName && t.Type == type && t.Parent != null).ToList();
                }
                // A single UserDefined candidate is reused directly; with several candidates, or
                // one of another type, the match is narrowed through the parent.
                if (search != null && search.Count == 1 && search[0].Type == TreeType.UserDefined)
                {
                    node = search[0];
                }
                else
                if (search != null && search.Count > 0)
                {
                    SQLiteCommand cmd = ClientConnection.CreateCommand();
                    // Loads the client parent row so the candidate is accepted only under a source
                    // node whose type and short name match that parent.
                    cmd.CommandText = "Select * from `TREE` where `TREk_1_ID` = @parentId";
                    cmd.Parameters.AddWithValue("@parentId", row["TRE_ParentID"]);
                    var data = new SQLiteDataAdapter(cmd);
                    DataTable dataTable = new DataTable();
                    data.Fill(dataTable);
                    foreach (DataRow parentRow in dataTable.Rows)
                    {
                        var parsedType = ParseNodeType((int)parentRow["TRE_ElementType"]);

                        if (parentRow["TRE_XMLData"] != null &&
                            parentRow["TRE_XMLData"].GetType() != typeof(DBNull) &&
                            !string.IsNullOrEmpty(parentRow["TRE_XMLData"].ToString()))
                        {
                            // A parent with XML data was imported as UserDefined, so it is looked
                            // up under that type instead of its element type.
                            parsedType = TreeType.UserDefined;
                        }
                        var parentShortName = (string)parentRow["TRE_ShortName"];

                        var parentNodes = SourceNodes.Where(p => p.Type == parsedType && p.ShortName == parentShortName).ToList();
                        if (parentNodes != null)
                        {
                            foreach (var pNode in parentNodes)
                            {
                                var parsedType2 = ParseNodeType((int)row["TRE_ElementType"]);

                                // The first child with the row's short name and converted type
                                // under any matching parent wins.
                                node = pNode.Childs.Where(c => c.ShortName == (row["TRE_ShortName"] as string) && c.Type == parsedType2).FirstOrDefault();
                                if (node != null) break;
                            }
                        }
                        if (node != null) break;
                    }
                }
                #endregion
                bool didNodeMerged = false;

                if (node == null)
                {
                    int createTick = Environment.TickCount;
                    node = CreateNodeFromRow(row);
                    // The parent comes from an already parsed client row when possible, otherwise
                    // from the context's customer.
                    if (ClientIdToPatParent.ContainsKey((long)row["TRE_ParentID"]))
                    {
                        node.Parent = ClientIdToPatParent[(long)row["TRE_ParentID"]];

                    }
                    else
                        node.Parent = DbContext.Customer;

                    if (node.Parent != null)
                    {
                        // Looks for a stored node with the same short name and type whose parent
                        // has the same short name, which counts as a duplicate.
                        var nodeExistedInDatabase = DbContext.Trees.Where(n => n.ShortName == node.ShortName && n.Type == node.Type && n.Parent.ShortName == node.Parent.ShortName).FirstOrDefault();
                        SQLiteCommand cmd = ClientConnection.CreateCommand();
                        if (nodeExistedInDatabase != null)
                        {
                            didNodeMerged = true;
                            // Dispatcher.Invoke blocks this worker until the modal dialog closes,
                            // so the user's merge or rename choice is applied before the code
                            // below runs.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                View.ChangeNameImportedItem modalWin = new View.ChangeNameImportedItem();
                                ViewModel.ChangeNameImportedItemViewModel viewModel = new ViewModel.ChangeNameImportedItemViewModel();
                                viewModel.Message = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("MergeOrChangeNameFile", "Information") + node.Localization + SettingsProvider.ZalraNiaSettings.Lang.ReadValue("MergeOrChangeNameFile", "And") + nodeExistedInDatabase.Localization + SettingsProvider.ZalraNiaSettings.Lang.ReadValue("MergeOrChangeNameFile", "Question");
                                viewModel.Merge = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("MergeOrChangeNameFile", "Merge");
                                viewModel.Rename = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("MergeOrChangeNameFile", "ChangeName");
                                viewModel.Title = SettingsProvider.ZalraNiaSettings.Lang.ReadValue("MergeOrChangeNameFile", "ChangeName");
                                viewModel.OnConfirmRequest = new ViewModel.RelayCommand<object>((y) =>
                                {
                                    // The merge edits the client file inside its own transaction,
                                    // so a failing statement is rolled back as a whole.
                                    cmd = ClientConnection.CreateCommand();
                                    cmd.CommandText = "BEGIN TRANSACTION";
                                    cmd.ExecuteNonQuery();
                                    try
                                    {
                                        if ((int)row["TRE_ElementType"] == 1)
                                        {
                                            // For element type 1, every client row under this row
                                            // is re-pointed to the stored node's Id, written into
                                            // the client file's TRE_ParentID.
                                            cmd.CommandText = "UPDATE `TREE` set `TRE_ParentID` = @newParentId  where `TRE_ParentID` = @oldParentId";
                                            cmd.Parameters.Clear();
                                            cmd.Parameters.AddWithValue("@newParentId", nodeExistedInDatabase.Id);
                                            cmd.Parameters.AddWithValue("@oldParentId", row["TREk_1_ID"]);
                                            cmd.ExecuteNonQuery();
                                        }
                                        if ((int)row["TRE_ElementType"] == 2)
                                        {
                                            // For element type 2, the first client row with the
                                            // stored node's short name is loaded. When nothing
                                            // matches, Rows[0] throws and the catch rolls back,
                                            // leaving node unchanged and the dialog open.
                                            cmd.CommandText = "SELECT * from `Tree` where `TRE_ShortName` = @shortName LIMIT 1";
                                            cmd.Parameters.Clear();
                                            cmd.Parameters.AddWithValue("@shortName", nodeExistedInDatabase.ShortName.ToString());
                                            cmd.ExecuteNonQuery();
                                            var data_sql = new SQLiteDataAdapter(cmd);
                                            DataTable dataTable = new DataTable();
                                            data_sql.Fill(dataTable);
                                            DataRow resultRow = dataTable.Rows[0];
                                            var n = DbContext.Trees.Where(t => t.ShortName == node.Parent.ShortName && t.Type != TreeType.Customer).FirstOrDefault();
                                            if (n != null)
                                            {
                                                // Moves this row's client tests onto that matched
                                                // client row, but only when a non-customer tree with
                                                // the parent's short name exists.
                                                cmd.CommandText = "UPDATE `TESTS`set `TRE_ID` = @newTreId where `TRE_ID` = @oldTreId";
                                                cmd.Parameters.Clear();
                                                cmd.Parameters.AddWithValue("@newTreId", resultRow["TREk_1_ID"].ToString());
                                                cmd.Parameters.AddWithValue("@oldTreId", row["TREk_1_ID"]);
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                        cmd.Parameters.Clear();
                                        cmd.CommandText = "COMMIT";
                                        cmd.ExecuteNonQuery();
                                        // node is captured by the lambda, so after the dialog
                                        // returns ParseNodes continues with the stored node, and
                                        // that node is what gets mapped below.
                                        node = nodeExistedInDatabase;
                                        modalWin.Close();
                                    }
                                    catch (Exception e)
                                    {
                                        cmd.Parameters.Clear();
                                        cmd.CommandText = "ROLLBACK";
                                        cmd.ExecuteNonQuery();
                                    }
                                });
                                viewModel.OnCancelRequest = new ViewModel.RelayCommand<object>((y) =>
                                {
                                    // Rename appends "(1)" once, so "A1" becomes "A1(1)". The new
                                    // name is not checked again, and the node joins the graph
                                    // through its parent's Childs instead of Trees.Add.
                                    node.ShortName = node.ShortName + "(1)";
                                    node.Parent.Childs.Add(node);
                                    modalWin.Close();
                                });
                                modalWin.DataContext = viewModel;
                                modalWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                                modalWin.Cursor = System.Windows.Input.Cursors.Arrow;
                                modalWin.ShowDialog();
                            }));

                            // Set whichever button was used, so a duplicate is never added through
                            // the block below.
                            didNodeMerged = true;
                        }
                    }
                    if (!didNodeMerged)
                    {
                        // Re-parents the node to a stored non-customer tree carrying the parent's
                        // short name, but only when both have the same Localization.
                        var parentNode = DbContext.Trees.Where(t => t.ShortName == node.Parent.ShortName && t.Type != TreeType.Customer).FirstOrDefault();
                        if (parentNode != null
                            && parentNode.Localization == node.Localization)
                            node.Parent = parentNode;
                        DbContext.Trees.Add(node);
                        DbContext.SaveChanges();
                    }
                    int endCreateTick = Environment.TickCount;
                }
                else
                {
                    // A matched node is moved under the parent mapped for this row, when there is
                    // one, before its values are refreshed.
                    if (ClientIdToPatParent.ContainsKey((long)row["TRE_ParentID"]))
                    {
                        node.Parent = ClientIdToPatParent[(long)row["TRE_ParentID"]];

                    }

                    UpdateNodeValues(row, ref node);
                    DbContext.SaveChanges();
                }
                try
                {
                    // Dictionary.Add throws on a repeated client id; that is logged and the first
                    // mapping is kept.
                    ClientIdToPatParent.Add((long)row["TREk_1_ID"], node);
                }
                catch (Exception ex)
                {
                    Helpers.Tools.Logger.LogError(ex);
                }
                NodeId = node.Id;

            }
            catch (Exception ex)
            {
                NodeId = -1;

            }
        }
        /// <summary>
        /// Refreshes a matched node from its row. Identity and structure columns are skipped. A
        /// mapped key that already exists has its value overwritten, and a new key is appended, so
        /// re-importing the same row does not duplicate values.
        /// </summary>
        private static void UpdateNodeValues(DataRow row, ref Tree NodeToUpdate)
        {
            foreach (DataColumn col in row.Table.Columns)
            {
                if (col.ColumnName == "TREk_1_ID") continue;
                if (col.ColumnName == "TRE_State") continue;
                if (col.ColumnName == "TRE_ParentID") continue;
                if (col.ColumnName == "TRE_Index") continue;
                if (col.ColumnName == "TRE_ShortName") continue;
                if (col.ColumnName == "TRE_Name") continue;
                if (col.ColumnName == "TRE_ElementType") continue;
                var value = ParseValue(col.ColumnName, row, NodeToUpdate);
                TreeValue found = null;
                if (value != null)
                {
                    if ((found = NodeToUpdate.Values.Where(v => v.Key == value.Key).FirstOrDefault()) != null)
                    {
                        found.Value = value.Value;
                        continue;
                    }
                }
                if (value != null)
                    NodeToUpdate.Values.Add(value);
            }
        }
        /// <summary>
        /// Builds an unsaved Tree from a client row. "Id" and "Name" values are always added first.
        /// XML rows are configured by ParseXML; others take a template from
        /// TemplateIdByTypeSelector or a fixed fallback id by type.
        /// </summary>
        private static Tree CreateNodeFromRow(DataRow row)
        {
            var newNode = new Tree()
            {
                Type = ParseNodeType((int)row["TRE_ElementType"]),
                Name = row["TRE_Name"] != null && row["TRE_Name"].GetType() != typeof(DBNull) ? row["TRE_Name"].ToString() : "",
                ShortName = row["TRE_ShortName"].ToString(),
            };
            newNode.Values.Add(new TreeValue() { Key = "Id", Parent = newNode, Value = newNode.ShortName });
            newNode.Values.Add(new TreeValue() { Key = "Name", Parent = newNode, Value = newNode.Name });
            if (row.Table.Columns.Contains("TRE_XMLData") && row["TRE_XMLData"] != null && !((row["TRE_XMLData"]) is DBNull) && !string.IsNullOrEmpty(row["TRE_XMLData"].ToString()))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(row["TRE_XMLData"].ToString());
                ParseXML(doc, newNode);
            }
            else
            {
                if (TemplateIdByTypeSelector.ContainsKey(newNode.Type))
                {
                    newNode.TemplateId = TemplateIdByTypeSelector[newNode.Type];
                }
                else
                {
                    if (newNode.Type == TreeType.Customer)
                    {
                        newNode.TemplateId = 1;
                    }
                    else if (newNode.Type == TreeType.Device)
                    {
                        newNode.TemplateId = 2;
                    }
                    else if (newNode.Type == TreeType.Building)
                    {
                        newNode.TemplateId = 3;
                    }
                    else
                    {
                        newNode.TemplateId = 4;
                    }
                }
            }

            // Every other column goes through ParseValue, and columns without a mapping (null
            // result) are dropped.
            foreach (DataColumn col in row.Table.Columns)
            {
                if (col.ColumnName == "TREk_1_ID") continue;
                if (col.ColumnName == "TRE_XMLData") continue;
                if (col.ColumnName == "TRE_ParentID") continue;
                if (col.ColumnName == "TRE_Index") continue;
                if (col.ColumnName == "TRE_ShortName") continue;
                if (col.ColumnName == "TRE_Name") continue;
                var res = ParseValue(col.ColumnName, row, newNode);
                if (res != null)
                    newNode.Values.Add(res);

            }
            return newNode;
        }

        /// <summary>
        /// Reads MeterCalibrationDate from the client Config table. The exact pattern has literal
        /// slashes and 24-hour time, day first; anything else falls back to the culture-dependent
        /// DateTime.TryParse. Missing or unparseable text, or a failing query, yields null.
        /// </summary>
        private static DateTime? TryGetCallibrationDate(SQLiteConnection Connection)
        {
            try
            {
                SQLiteCommand cmd = Connection.CreateCommand();
                cmd.CommandText = "Select `CON_Value` from `Config` where `CON_Key` ='MeterCalibrationDate'";
                var res = cmd.ExecuteScalar();
                DateTime result;
                if (res != null)
                    if (DateTime.TryParseExact(res.ToString(), "dd'/'MM'/'yyyy HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out result)
                        || DateTime.TryParse(res.ToString(), out result)
                        ) return result;
                return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        /// <summary>
        /// Copies one client test under the node mapped for its TRE_ID. The inspector and meter are
        /// resolved or created in the settings context, and the test's measurement rows are then
        /// added through ParseValues.
        /// </summary>
        private static void ParseTests(SQLiteConnection ClientConnection, ZalraNiaContext DbContext, DataRow TestRow, DataTable resultsTable)
        {
            var dt = (DateTime)TestRow["TES_DateTime"];
            var TRE_ID = (long)TestRow["TRE_ID"];
            Tree parent = null;
            if (ClientIdToPatParent.ContainsKey((long)TestRow["TRE_ID"]))
            {
                parent = ClientIdToPatParent[(long)TestRow["TRE_ID"]];
            }

            // Skips tests whose node was never mapped and tests already stored with the same
            // timestamp under the same node, so importing a file twice adds no second copy.
            if (parent == null || DbContext.Tests.Where(t => t.Date.HasValue && t.Date.Value == dt && t.Parent != null && t.Parent.Id == parent.Id).FirstOrDefault() != null)
            {
                return;
            }
            string inspectorName = TestRow["TES_Inspector"] as string;
            SettingsProvider.SettingsDBContext context = SettingsProvider.ZalraNiaSettings.SettingsContext;
            Inspector inspector = context.Inspectors.Where(i => i.Login == inspectorName).FirstOrDefault();
            long inspectorId = -1;
            // An unknown, non-empty inspector login creates a TesterOnlyInspector; an empty login
            // leaves InspectorId at -1.
            if (inspector == null && !string.IsNullOrEmpty(inspectorName))
            {
                inspector = new Inspector { Type = InspectorType.TesterOnlyInspector, Login = inspectorName, Name = inspectorName };
                inspector = context.Inspectors.Add(inspector);
                context.SaveChanges();

            }
            if (inspector != null)
            {
                inspectorId = inspector.Id;
            }
            string meter = TestRow["TES_Meter"] as string;
            long meterId = -1;
            if (!string.IsNullOrEmpty(meter))
            {
                // Meter text must look like a name, one separator character, then a bracketed
                // part. "M1 (SN:42)" gives name "M1" and serial "42". Text without "(" makes
                // Substring throw, and BeginParse logs that and drops the test.
                string meterName = meter.Substring(0, meter.IndexOf("(") - 1);
                string meterSn = meter.Substring(meter.IndexOf("(")).Replace(")", "").Replace("(", "").Replace("SN", "").Replace(":", "");
                var meterValue = context.Meters.Where(m => m.Name == meterName && m.SerialNo == meterSn).FirstOrDefault();
                DateTime? calibrationDate = TryGetCallibrationDate(ClientConnection);
                if (!string.IsNullOrEmpty(meter) && meterValue == null)
                {
                    // A meter not yet known is created with a 12 cycle and type "PAT", dated from
                    // the client's calibration date.
                    meterValue = context.Meters.Add(new Meter() { Cycle = 12, Name = meterName, SerialNo = meterSn, Type = "PAT", TestDate = calibrationDate });
                    context.SaveChanges();
                }
                if (meterValue != null)
                {
                    meterId = meterValue.Id;
                }
                if (calibrationDate.HasValue)
                {
                    // The client's calibration date overrides a different stored TestDate for a
                    // known meter.
                    if (meterValue.TestDate != calibrationDate)
                    {
                        meterValue.TestDate = calibrationDate;
                        context.SaveChanges();
                    }
                }
            }
            // Evaluation is cast straight from the stored integer, so client codes must line up
            // with the Evaluation values.
            Test newTest = new Test
            {
                Evaluation = (Evaluation)TestRow["TES_Evaluate"],
                Date = (DateTime)TestRow["TES_DateTime"],
                InspectorId = inspectorId,
                Parent = ClientIdToPatParent[(long)TestRow["TRE_ID"]],
                MeterId = meterId,
                Description = TestRow["TES_Description"] != null && !(TestRow["TES_Description"] is DBNull) ? TestRow["TES_Description"].ToString() : string.Empty
            };
            newTest = DbContext.Tests.Add(newTest);
            // The measurement rows join the test before the single SaveChanges, so they are stored
            // together with it.
            ParseValues(ClientConnection, DbContext, (long)TestRow["TESk_1_ID"], newTest, resultsTable);
            DbContext.SaveChanges();
        }

        /// <summary>
        /// Copies every row of every Value* table that belongs to a client test. Each row becomes
        /// an ElectricalTest named after its table: "ValueRiso" gives type "RISO", because every
        /// "Value" substring is removed and the rest upper-cased.
        /// </summary>
        private static void ParseValues(SQLiteConnection ClientConnection, ZalraNiaContext DbContext, long ClientTestId, Test Parent, DataTable resultsTable)
        {
            SQLiteCommand cmd = ClientConnection.CreateCommand();
            foreach (DataRow tableType in resultsTable.Rows)
            {
                // A table name cannot be a parameter, so it is quoted with backticks, and any
                // backtick in the name is doubled.
                cmd.CommandText = "Select * from `" + tableType[0].ToString().Replace("`", "``") + "` where `TES_ID`=@tesId";
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@tesId", ClientTestId);
                var data = new SQLiteDataAdapter(cmd);
                DataTable dataTable = new DataTable();
                data.Fill(dataTable);
                foreach (DataRow row in dataTable.Rows)
                {
                    ElectricalTest electroTest = new ElectricalTest
                    {
                        Evaluation = (Evaluation)row["VAL_Verdict"],
                        Type = tableType[0].ToString().Replace("Value", "").ToUpper(),
                        Date = (DateTime)row["VAL_DateTime"],
                    };
                    electroTest.Parent = Parent;
                    electroTest = DbContext.ElectricalTests.Add(electroTest);
                    if (electroTest.Type == ("VisualInspection".ToUpper()))
                    {
                        // VIS_Values holds entries separated by the 0x02 character; each entry is
                        // split on 0x01 into a key and a numeric result. A result of 1 gives PASS
                        // and any other number FAIL; entries without both parts are skipped.
                        foreach (var visValue in row["VIS_Values"].ToString().Split('\x0002'))
                        {
                            var res = visValue.ToString().Split('\x0001');
                            if (res != null && res.Length > 1)
                            {
                                // A non-numeric result makes int.Parse throw, and BeginParse then
                                // drops the whole test.
                                var result = int.Parse(res[1]);
                                DbContext.ElectricalResults.Add(new ElectricalResult() { Key = res[0], Parent = electroTest, Value = result == 1 ? Evaluation.PASS.ToString() : Evaluation.FAIL.ToString() });
                            }
                        }

                        try
                        {
                            // Attachments are found by the visual row's id; each blob is read
                            // separately, and empty blobs are skipped.
                            cmd.CommandText = "Select `ADDk_1_ID` from `Additions` where `VIS_ID`=@visId";
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddWithValue("@visId", row["VALk_1_ID"]);
                            var addTable = new DataTable();
                            new SQLiteDataAdapter(cmd).Fill(addTable);
                            foreach (DataRow addRow in addTable.Rows)
                            {
                                cmd.CommandText = "Select `ADD_Value` from `Additions` where `ADDk_1_ID`=@addId";
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@addId", addRow["ADDk_1_ID"]);
                                var res = cmd.ExecuteScalar() as byte[];
                                if (res != null && res.Length != 0)
                                {
                                    // Image names start with three random characters. Each
                                    // collision draws a new name and then lengthens later tries by
                                    // one, so a clash only makes the next names longer.
                                    var len = 3;
                                    string destination = SettingsProvider.ZalraNiaSettings.GetDataLocalizationPath() + "Images" + "\\" + Helpers.Tools.PatTools.RandomString(len) + ".jpg";
                                    while (File.Exists(destination))
                                    {
                                        destination = SettingsProvider.ZalraNiaSettings.GetDataLocalizationPath() + "Images" + "\\" + Helpers.Tools.PatTools.RandomString(len) + ".jpg";
                                        len++;
                                    }
                                    // The image is written to disk before the database save, so a
                                    // later failure can leave the file on disk without a database
                                    // entry.
                                    File.WriteAllBytes(destination, res);
                                    TestFile file = new TestFile() { Localization = destination, Parent = electroTest };
                                    file = DbContext.ElectricalTestFiles.Add(file);
                                    electroTest.Files.Add(file);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Helpers.Tools.Logger.LogError(ex);
                        }

                    }
                    else
                    {
                        // Every other column becomes a result, keyed without its "VAL_" prefix.
                        // IsLimit marks columns containing "Limit". IsDefault marks non-limit
                        // columns containing the upper-case test type, a case-sensitive check:
                        // "VAL_RISO" matches type RISO but "VAL_Riso" does not.
                        foreach (DataColumn col in row.Table.Columns)
                        {
                            if (col.ColumnName == "VALk_1_ID") continue;
                            if (col.ColumnName == "TES_ID") continue;
                            if (col.ColumnName == "VAL_Verdict") continue;
                            if (col.ColumnName == "VALk_1_ID") continue;
                            if (col.ColumnName == "VAL_DateTime") continue;
                            DbContext.ElectricalResults.Add(new ElectricalResult()
                            {
                                Key = col.ColumnName.Replace("VAL_", ""),
                                Parent = electroTest,
                                Value = row[col].ToString(),
                                IsDefault = (col.ColumnName.Contains(electroTest.Type) && !col.ColumnName.Contains("Limit")),
                                IsLimit = col.ColumnName.Contains("Limit")
                            });
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Entry point: imports each ".client" path and returns the contexts that received data. A
        /// file that fails is logged and skipped, so the list can be shorter than the input.
        /// </summary>
        public static List<IDatabaseContext> ClientContext(List<string> ClientPaths)
        {
            TemplateIdByTypeSelector = new Dictionary<TreeType, long>();
            // The mapping is parsed only once; a changed DataLink setting takes effect only in a
            // new process.
            if (XmlFieldLink == null)
            {
                XmlFieldLink = new XmlDocument();

                XmlFieldLink.LoadXml(Properties.Settings.Default.DataLink);
            }
            // Clears mappings left over from a run that ended with an exception before its own
            // per-file clear.
            ClientIdToPatParent.Clear();
            IList<IDatabaseContext> customerContexts = SettingsProvider.ZalraNiaSettings.GetCustomerContexts();
            List<IDatabaseContext> contextList = new List<IDatabaseContext>();
            // Keeps the first template of each ObjectType whose name is also a TreeType name.
            foreach (ZalraNia.Model.Structure.Settings.ObjectType objType in Enum.GetValues(typeof(ZalraNia.Model.Structure.Settings.ObjectType)))
            {
                var tmpl = SettingsProvider.ZalraNiaSettings.SettingsContext.Templates.Where(t => t.ObjectType == objType).FirstOrDefault();
                TreeType type = TreeType.Unknown;
                if (tmpl != null && Enum.TryParse<TreeType>(objType.ToString(), out type))
                {
                    TemplateIdByTypeSelector.Add(type, tmpl.Id);
                }
            }

            foreach (string ClientPath in ClientPaths)
            {
                try
                {
                    // The extension check ignores case, and other paths are skipped silently.
                    if (ClientPath.ToLower().EndsWith(".client"))
                    {
                        ProcessFilesWithClientExt(ClientPath, customerContexts, contextList);
                    }
                }
                catch (Exception ex)
                {
                    Helpers.Tools.Logger.LogError(ex);
                }
            }
            return contextList;
        }

        /// <summary>
        /// Imports one client file. The customer row's short name selects an existing customer
        /// context, or a new customer is created from that row. BeginParse then fills the context,
        /// and the context is added to contextList. A file without a customer row is closed and
        /// nothing is added.
        /// </summary>
        private static void ProcessFilesWithClientExt(string path, IList<IDatabaseContext> customerContexts, List<IDatabaseContext> contextList)
        {
            SQLiteCommand cmd = null;
            object CustomerId = null;
            SQLiteConnection clientConnection = null;
            try
            {
            try
            {
                clientConnection = new SQLiteConnection
                                       (
                                        "Data Source=" + path + ";Version=3;" + "PRAGMA count_changes=OFF;" + "PRAGMA temp_store=MEMORY;" + "PRAGMA encoding = \"UTF-8\";" + "PRAGMA locking_mode = EXCLUSIVE;"
                                       );
                clientConnection.Open();
                cmd = clientConnection.CreateCommand();
                cmd.CommandText = "Select `TRE_ShortName` from `TREE` Where `TRE_ElementType` = 0";
                CustomerId = cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                // Any failure of the first open or query, not only a password error, leads to one
                // retry with the password connection string; a failure there escapes to
                // ClientContext.
                Helpers.Tools.Logger.LogInfo("Attempt to open password protected database");
                if (clientConnection != null) clientConnection.Dispose();
                clientConnection = new SQLiteConnection
                                        (
                                        "Data Source=" + path + ";Version=3;" + "PRAGMA count_changes=OFF;" + "PRAGMA temp_store=MEMORY;" + "PRAGMA encoding = \"UTF-8\";" + "Password=CLIENT_DB_PASSWORD;" + "PRAGMA locking_mode = EXCLUSIVE;"
                                        );
                clientConnection.Open();
                cmd = clientConnection.CreateCommand();
                cmd.CommandText = "Select `TRE_ShortName` from `TREE` Where `TRE_ElementType` = 0";
                CustomerId = cmd.ExecuteScalar();
            }


            var CustomerShortName = CustomerId != null ? CustomerId.ToString() : string.Empty;
            // An empty customer short name, or no customer contexts at all, skips the import for
            // this file.
            if (!string.IsNullOrEmpty(CustomerShortName) && (customerContexts != null))
            {
                IDatabaseContext context = customerContexts.Where(c => c.Customer != null && c.Customer.ShortName == CustomerShortName).FirstOrDefault();
                ZalraNiaContext DbContext = null;
                if (context != null)
                {
                    DbContext = context as ZalraNiaContext;
                }
                else
                {
                    cmd.CommandText = "Select * from `TREE` Where `TRE_ElementType` = 0";
                    var data = new SQLiteDataAdapter(cmd);
                    DataTable dataTable = new DataTable();
                    data.Fill(dataTable);
                    // Builds the customer node from the first type-0 row, creates its context and
                    // maps its client id so top-level rows attach to it.
                    var createdTier = CreateNodeFromRow(dataTable.Rows[0]);
                    DbContext = SettingsProvider.ZalraNiaSettings.CreateCustomer(createdTier, false) as ZalraNiaContext;
                    ClientIdToPatParent.Add((long)dataTable.Rows[0]["TREk_1_ID"], createdTier);
                    DbContext.SaveChanges();
                }
                DbContext.SetClientFileName(Path.GetFileName(path));
                // Change detection and validation are off during the bulk import and turned back
                // on before the final SaveChanges, which then picks up changes made to tracked
                // entities.
                DbContext.Configuration.AutoDetectChangesEnabled = false;
                DbContext.Configuration.ValidateOnSaveEnabled = false;
                BeginParse(DbContext, clientConnection);
                DbContext.Configuration.AutoDetectChangesEnabled = true;
                DbContext.Configuration.ValidateOnSaveEnabled = true;
                DbContext.SaveChanges();
                clientConnection.Close();
                clientConnection.Dispose();
                // Clearing here keeps client ids from one file from being read as parents in the
                // next.
                ClientIdToPatParent.Clear();
                contextList.Add(DbContext);
            }
            else
            {
                clientConnection.Close();
                clientConnection.Dispose();
            }
            }
            finally
            {
                // Also disposes the connection when an exception leaves the try block early.
                if (clientConnection != null) clientConnection.Dispose();
            }
        }
    }
}
