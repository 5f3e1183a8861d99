/*
 * Writes a customer's tree of objects and devices into a new SQLite file with a .client extension
 * and returns its path, or null when creating the file fails. CreateClientDatabase picks the file
 * name and opens the connection. It then has PrepareDatabase create the Config, Tree and Tests
 * tables, and passes the customer root to ExportTreeElement, which inserts one Tree row per node
 * and recurses into the children, each node in its own transaction. Node values are mapped to Tree
 * columns through the DataLink XML held in the application settings, and user-defined nodes also
 * get an XML description. When tests are requested, device nodes pass each test to addTestValues,
 * whose per-measurement helpers create their Value tables on demand, insert one row per electrical
 * test and collect the table names for the Tests row.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using ZalraNia.Helpers;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.SettingsProvider;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;
using ZalraNia.Properties;
using System.Text;

namespace ZalraNia.Model.DatabaseEngine
{
	/// <summary>
	/// Holds only static members and keeps no state between calls; the connection, the parsed link
	/// document and the withTests flag travel as parameters.
	/// </summary>
	public class PatContextToClientConverter
	{
		/// <summary>
		/// Exports only the first customer returned by the context. withTests decides whether
		/// device test results are written; tree rows are written either way. A failure before the
		/// return, including opening the file or parsing the DataLink XML, yields null. Failures
		/// inside a single node's export are logged by ExportTreeElement and do not reach this
		/// method.
		/// </summary>
		public static string CreateClientDatabase(IDatabaseContext CustomerContext,bool withTests=false)
		{
			Tree customer = CustomerContext.GetCustomer()[0];
			// The default name is the output directory followed by an underscore and the prepared
			// short name, e.g. "_Site1.client". The directory string is concatenated as is, so it
			// has to end with a path separator.
			string filename = ZalraNiaSettings.GetDefaultMeterOutputDirectory() + "_" + customer.ShortName.PreparePath() + ".client";
            
		    // A context that carries its own client file name reuses that exact name, and any
		    // existing copy is deleted so the tables start empty.
		    if (CustomerContext is ZalraNiaContext && !String.IsNullOrEmpty((CustomerContext as ZalraNiaContext).GetClientFileName())) {
		        filename = ZalraNiaSettings.GetDefaultMeterOutputDirectory() + (CustomerContext as ZalraNiaContext).GetClientFileName();
		        if (File.Exists(filename)) File.Delete(filename);
		    } else {
		        var i = 0;
		        // Otherwise an existing file is never replaced; a counter is put in front until a
		        // free name turns up. If "_Site1.client" and "0_Site1.client" both exist, the loop
		        // tries 0, then 1, and stops at "1_Site1.client".
		        while (File.Exists(filename))
		        {
		            filename = ZalraNiaSettings.GetDefaultMeterOutputDirectory() + i + "_" + customer.ShortName.PreparePath() + ".client";
		            i++;
		        }
		    }
		    

			try
			{
                ApplicationDataAndAccesInSystem.SetFileAttributes(filename);

                using (var connection = new SQLiteConnection("Data Source=" + filename + ";Version=3;PRAGMA count_changes=OFF;PRAGMA temp_store=MEMORY;PRAGMA encoding = \"UTF-8\";PRAGMA locking_mode = EXCLUSIVE;"))
				{
					connection.Open();
					using (SQLiteCommand Command = connection.CreateCommand())
					{

						// The tables have to exist before any insert, so PrepareDatabase runs
						// first. The DataLink settings XML is then parsed once and shared by every
						// recursive call.
						PrepareDatabase(connection);
                        var doc = new XmlDocument();
                        doc.LoadXml(Settings.Default.DataLink);
                        ExportTreeElement(customer, connection, doc, withTests);

					}
					connection.Close();
				    connection.Dispose();
				}
				// The path is returned even when single nodes failed inside ExportTreeElement,
				// because those errors are only logged there.
				return filename;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Maps a node to the number stored in TRE_ElementType. A user-defined node takes the kind
		/// of its template: a device field-set template gives 2 and any other found template gives
		/// 1, as does an Object node. Every other case stores the enum value less one, so a member
		/// whose value is 4 is stored as 3.
		/// </summary>
		private static int ParseNodeType(Tree Node)
		{
			if (Node.Type == TreeType.UserDefined)
			{
				Template template = ZalraNiaSettings.SettingsContext.Templates.Where(t => t.Id == Node.TemplateId).FirstOrDefault();
				if (template != null)
				{
					if (template.Type == TemplateType.TreeFiledSetForDevice)
					{
						return 2;
					}

					return 1; // typ building
				}
				else
				{
					//// template not found

					return (int)Node.Type - 1;
				}

			}
			else
			{
				if (Node.Type == TreeType.Object)
				{
					return 1;
				}

				return (int)Node.Type - 1;
			}

		}

		/// <summary>
		/// Builds the XML stored in TRE_XMLData for user-defined nodes. It holds a Tree element
		/// with the node's Type, State, Name and ShortName attributes and one Value child per node
		/// value. When the template is found, it also holds a Template child with the template's
		/// own Value children.
		/// </summary>
		private static XmlDocument CreateXmlNodeDescription(Tree Node)
		{
			MemoryStream msDescription = new MemoryStream();
			var xmlDocDescription = new XmlDocument();

			XmlDeclaration xmldecl = xmlDocDescription.CreateXmlDeclaration("1.0", "UTF-8", null);
			var root = xmlDocDescription.DocumentElement;
			// The document has no root yet, so InsertBefore with a null reference appends the
			// declaration, and the Tree element appended later follows it.
			xmlDocDescription.InsertBefore(xmldecl, root);
			

			var xmlElement = xmlDocDescription.CreateElement(String.Empty, "Tree", String.Empty);

			XmlAttribute xmAttribute = xmlDocDescription.CreateAttribute("Type");
			xmAttribute.Value = Node.Type.ToString();
			xmlElement.Attributes.Append(xmAttribute);
			xmAttribute = xmlDocDescription.CreateAttribute("State");
			xmAttribute.Value = Node.State.ToString();
			xmlElement.Attributes.Append(xmAttribute);
			xmAttribute = xmlDocDescription.CreateAttribute("Name");
			xmAttribute.Value = Node.Name;
			xmlElement.Attributes.Append(xmAttribute);
			xmAttribute = xmlDocDescription.CreateAttribute("ShortName");
			xmAttribute.Value = Node.ShortName;
			xmlElement.Attributes.Append(xmAttribute);

			foreach (var value in Node.Values)
			{
				var xmlValue = xmlDocDescription.CreateElement(String.Empty, "Value", String.Empty);

				xmAttribute = xmlDocDescription.CreateAttribute("Key");
				xmAttribute.Value = value.Key;
				xmlValue.Attributes.Append(xmAttribute);

				xmAttribute = xmlDocDescription.CreateAttribute("Value");
				xmAttribute.Value = value.Value;
				xmlValue.Attributes.Append(xmAttribute);

				xmlElement.AppendChild(xmlValue);

			}

			// A node whose TemplateId matches no template still gets its own values, just no
			// Template element.
			Template template = ZalraNiaSettings.SettingsContext.Templates.Where(t => t.Id == Node.TemplateId).FirstOrDefault();
			if (template != null)
			{
				var xmlE = xmlDocDescription.CreateElement(String.Empty, "Template", String.Empty);

				xmAttribute = xmlDocDescription.CreateAttribute("Name");
				xmAttribute.Value = template.Name;
				xmlE.Attributes.Append(xmAttribute);

				xmAttribute = xmlDocDescription.CreateAttribute("Type");
				// The Type attribute here holds the template's ObjectType, not its Type.
				xmAttribute.Value = template.ObjectType.ToString(); ;
				xmlE.Attributes.Append(xmAttribute);

				xmAttribute = xmlDocDescription.CreateAttribute("Description");
				xmAttribute.Value = template.Description;
				xmlE.Attributes.Append(xmAttribute);

				xmAttribute = xmlDocDescription.CreateAttribute("Icon");
				xmAttribute.Value = template.IconId.ToString();
				xmlE.Attributes.Append(xmAttribute);

				foreach (var templateValue in template.Values)
				{
					var xmlTemplateValue = xmlDocDescription.CreateElement(String.Empty, "Value", String.Empty);

					xmAttribute = xmlDocDescription.CreateAttribute("Key");
					xmAttribute.Value = templateValue.Key;
					xmlTemplateValue.Attributes.Append(xmAttribute);

					xmAttribute = xmlDocDescription.CreateAttribute("Value");
					xmAttribute.Value = templateValue.Value;
					xmlTemplateValue.Attributes.Append(xmAttribute);

					xmlE.AppendChild(xmlTemplateValue);

				}

				xmlElement.AppendChild(xmlE);
			}

			 xmlDocDescription.AppendChild(xmlElement);
			 msDescription.Dispose();
		    return xmlDocDescription;
		}

		/// <summary>
		/// Writes one node and then its subtree. The node's Tree row and, for devices, its test
		/// rows share one transaction that is committed before the children are visited, so a
		/// child's row is always written after its parent's. Any exception is logged and rolls the
		/// node back. Because the child loop sits in the same try, the node's whole subtree is then
		/// skipped while its siblings still export.
		/// </summary>
		private static void ExportTreeElement(Tree Node, SQLiteConnection Connection, XmlDocument Links,bool withTests)
		{
			try
			{
				SQLiteCommand Command = Connection.CreateCommand();
				// BEGIN runs on the same command that later carries the node's parameters, so
				// every statement for this node falls inside this transaction.
				Command.CommandText = "BEGIN TRANSACTION;";
				Command.ExecuteNonQuery();

				StringBuilder sbCommand = new StringBuilder();
				StringBuilder sbValues = new StringBuilder();
				sbCommand.Append("Insert into `Tree` (`TRE_State`,`TRE_Index`,`TREk_1_ID`,`TRE_ParentID`,`TRE_ShortName`,`TRE_ElementType`,`TRE_Name`,`TRE_Value17` ");
				// Fixed numbers are written straight into the SQL text: state 0, index 1, the node
				// id, and the parent id or -1 for a node without Parent. Text fields go through
				// parameters. Both builders stay open so that mapped columns and their values can
				// be appended side by side.
				sbValues.Append("Values(0,1," + Node.Id + "," + (Node.Parent != null ? Node.Parent.Id.ToString() : "-1") + ",@shrotName," + ((int)ParseNodeType(Node)).ToString() + ",@name,@sequenceId ");
				Command.Parameters.AddWithValue("@shrotName", Node.ShortName);
				// An empty Name falls back to ShortName, and a missing SequenceId is stored as an
				// empty string in TRE_Value17.
				Command.Parameters.AddWithValue("@name", String.IsNullOrEmpty(Node.Name) ? Node.ShortName : Node.Name);
				Command.Parameters.AddWithValue("@sequenceId", String.IsNullOrEmpty(Node.SequenceId) ? "" : Node.SequenceId);


				XmlNode xmlLink = null;
				
				// Column mapping comes from the DataLink element named after the node type, e.g.
				// /Settings/Device for a device. User-defined nodes borrow the Device or Building
				// mapping from their template; without a template they get no mapped columns.
				if (Node.Type != TreeType.UserDefined)
				{
					xmlLink = Links.SelectSingleNode("/Settings/" + Node.Type.ToString());
				}
				else
				{
					Template template = ZalraNiaSettings.SettingsContext.Templates.Where(t => t.Id == Node.TemplateId).FirstOrDefault();

					if (template != null)
					{
						if (template.Type == TemplateType.TreeFiledSetForDevice)
						{
							xmlLink = Links.SelectSingleNode("/Settings/" + TreeType.Device.ToString());
						}
						else
						{
							xmlLink = Links.SelectSingleNode("/Settings/" + (TreeType.Building.ToString()));
						}
					}

					////description
					sbCommand.Append(",`TRE_XMLData`");
					// Only user-defined nodes get a TRE_XMLData value; for every other node that
					// column is left out of the insert.
					sbValues.Append(", @xmlData");
					var xmlDocDescription = CreateXmlNodeDescription(Node);
					Command.Parameters.Add("@xmlData", DbType.String).Value = xmlDocDescription.OuterXml;

				}

				if (xmlLink != null)
				{
					// Each non-empty node value is looked up by key in the mapping. The first
					// element whose first attribute equals the key gives the column name, and its
					// value is bound as @param0, @param1 and so on in order of matches. Keys that
					// match nothing are not written.
					var xDoc = XDocument.Parse(xmlLink.OuterXml);
					var paramValues = "param";
					int paramCounter = 0;
					foreach (var value in Node.Values)
					{
						if (value == null) continue;
						if (String.IsNullOrEmpty(value.Value)) continue;

						// Roman class numbers are stored as digits, so "II" becomes "2" and other
						// values stay as they are. The assignment changes the node's own value
						// object, so the digit form remains after the export.
						if (value.Key == "Class of protection") {
						    value.Value = value.Value == "I" ? "1" : value.Value;
						    value.Value = value.Value == "II" ? "2" : value.Value;
						    value.Value = value.Value == "III" ? "3" : value.Value;
						}

					    foreach (var item in xDoc.Descendants()) {
					        // Only descendants of each element are searched, so the root of the
					        // mapping is never matched itself. The matched element's name becomes
					        // a column name, so it has to be a Tree column or the INSERT fails and
					        // the node is rolled back.
					        var element = item.Descendants().Where(x => x.HasAttributes && x.FirstAttribute.Value == value.Key).FirstOrDefault();

					        if (element != null) {
					            sbCommand.Append(",`" + element.Name + "`");
					            sbValues.Append(", @" + paramValues + paramCounter);
					            Command.Parameters.AddWithValue("@" + paramValues + paramCounter, value.Value);
					            paramCounter++;
					            break;
					        }
					    }
					}
				}

				// Both parts are closed and joined; a node with one mapped value, e.g. an element
				// named TRE_Value3, ends with "`TRE_Value17` ,`TRE_Value3`)
				// Values(0,1,...,@sequenceId , @param0);".
				sbCommand.Append(") ");
				sbValues.Append(");");

				Command.CommandText = sbCommand.ToString() + " " + sbValues.ToString() + "";
				Command.ExecuteNonQuery();

                //// insert the test list only for device
				if (Node.Type == TreeType.Device && Node.Tests != null && Node.Tests.Count > 0)
				{

					// Test rows are written only for device nodes with a non-empty Tests list and
					// only when withTests is set. They reuse this command, so they run inside the
					// node's transaction.
					foreach (var t in Node.Tests)
					{
						var testList = "";
						var addTestsCommand = new StringBuilder();
					    if (withTests) {
					        addTestValues(t, testList, Command, addTestsCommand);
					    }
						

					}
				}

                // The commit comes before the recursion, so each child opens its own transaction
                // on the same connection.
                Command.CommandText = "COMMIT;";
				Command.ExecuteNonQuery();

				foreach (var node in Node.Childs)
				{
					ExportTreeElement(node, Connection, Links,withTests); ////recursive Add all Childs
				}


			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
				// ROLLBACK is sent only while a transaction is open, which is when AutoCommit is
				// false. If BEGIN itself failed, there is nothing to undo.
				if (!Connection.AutoCommit)
				{
					SQLiteCommand rollbackCommand = Connection.CreateCommand();
					rollbackCommand.CommandText = "ROLLBACK;";
					rollbackCommand.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Writes one row into ValueRISO when the electrical test has type RISO and otherwise does
		/// nothing, so addTestValues can offer every test to every helper. The table name is added
		/// to testList before the table is created, so it is listed even if the insert then fails.
		/// Errors are logged here and never reach the caller.
		/// </summary>
		private static void addRISOTests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "RISO")
				{
					testList += "ValueRISO;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueRISO` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_RISO_RISO` TEXT,`VAL_RISO_RISO_Limit` TEXT,`VAL_RISO_Un` TEXT,`VAL_RISO_UISO` TEXT,`VAL_RISO_IISO` TEXT,`VAL_DateTime` DateTime)";
					cmd.ExecuteNonQuery();

					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("Insert into `ValueRISO`(`TES_ID`,`VAL_Verdict`,`VAL_RISO_RISO`,`VAL_RISO_RISO_Limit` ,`VAL_RISO_Un`,`VAL_RISO_UISO`,`VAL_RISO_IISO`,`VAL_DateTime`) ");
					
					string riso = default(string), risoLimit = default(string), risoUn = default(string), risoUiso = default(string), risiIiso = default(string);

					// Results are matched by exact key; a key given twice keeps its last value,
					// and a missing key leaves its variable null.
					foreach (var v in et.ElectricalResults)
					{
						if(v.Key == "RISO_RISO")
						{
							riso = v.Value;
						}
						if (v.Key == "RISO_RISO_Limit")
						{
							risoLimit = v.Value;
						}
						if (v.Key == "RISO_Un")
						{
							risoUn = v.Value;
						}
						if (v.Key == "RISO_UISO")
						{
							risoUiso = v.Value;
						}
						if (v.Key == "RISO_IISO")
						{
							risiIiso = v.Value;
						}
					}

					// Test id, verdict and time are placed in the SQL text. The time is formatted
					// as yyyy-MM-dd HH:mm:ss inside double quotes, which SQLite reads as a string
					// literal because no column has that name.
					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation +
											", @riso_riso, @riso_limit, @riso_un, @riso_uiso, @riso_iiso, \"" +
												String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) +
                                            "\")");

					// The measured values are bound by name through parameters, so their text is
					// never spliced into the SQL.
					cmd.Parameters.AddWithValue("@riso_riso", riso);
					cmd.Parameters.AddWithValue("@riso_limit", risoLimit);
					cmd.Parameters.AddWithValue("@riso_un", risoUn);
					cmd.Parameters.AddWithValue("@riso_uiso", risoUiso);
					cmd.Parameters.AddWithValue("@riso_iiso", risiIiso);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// Follows the RISO pattern for RPE tests and writes resistance, limit, In and test method
		/// into ValueRPE.
		/// </summary>
		private static void addRPETests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "RPE")
				{
					testList += "ValueRPE;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueRPE` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_RPE_RPE` TEXT,`VAL_RPE_RPE_Limit` TEXT,`VAL_RPE_In` TEXT,`VAL_RPE_TestMetod` TEXT,`VAL_DateTime` DateTime)";
					cmd.ExecuteNonQuery();
					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValueRPE`(`TES_ID`,`VAL_Verdict`,`VAL_RPE_RPE`,`VAL_RPE_RPE_Limit`,`VAL_RPE_In`,`VAL_RPE_TestMetod`,`VAL_DateTime`) ");

					string rpe = default(string), rpeLimit = default(string), rpeIn = default(string), rpeTestMethod = default(string);

					foreach (var v in et.ElectricalResults)
					{
						if (v.Key == "RPE_RPE")
						{
							rpe = v.Value;
						}
						if (v.Key == "RPE_RPE_Limit")
						{
							rpeLimit = v.Value;
						}
						if (v.Key == "RPE_In")
						{
							rpeIn = v.Value;
						}
						if (v.Key == "RPE_TestMetod")
						{
							rpeTestMethod = v.Value;
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation + ",@rpe_rpe,@rpe_limit, @rpe_in, @rpe_TestMethod, \"" +
												String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) + "\")");

					cmd.Parameters.AddWithValue("@rpe_rpe", rpe);
					cmd.Parameters.AddWithValue("@rpe_limit", rpeLimit);
					cmd.Parameters.AddWithValue("@rpe_in", rpeIn);
					cmd.Parameters.AddWithValue("@rpe_TestMethod", rpeTestMethod);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// Follows the RISO pattern for ISUB tests and stores only the value and its limit.
		/// </summary>
		private static void addISUBTests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "ISUB")
				{
					testList += "ValueISUB;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueISUB` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_ISUB_ISUB` TEXT,`VAL_ISUB_ISUB_Limit` TEXT,`VAL_DateTime` DateTime) ";
					cmd.ExecuteNonQuery();
					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValueISUB`(`TES_ID` ,`VAL_Verdict`,`VAL_ISUB_ISUB` ,`VAL_ISUB_ISUB_Limit` ,`VAL_DateTime`) " +
											" ");

					string isub = default(string), isubLimit = default(string);

					foreach (var v in et.ElectricalResults)
					{
						if (v.Key == "ISUB_ISUB")
						{
							isub = v.Value;
						}
						if (v.Key == "ISUB_ISUB_Limit")
						{
							isubLimit = v.Value;
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation + ",@isub_isub,@isub_limit, \"" +
												String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) + "\")");

					cmd.Parameters.AddWithValue("@isub_isub", isub);
					cmd.Parameters.AddWithValue("@isub_limit", isubLimit);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// Follows the RISO pattern for IPE tests and adds a clamp flag that goes into the SQL text
		/// as 0 or 1.
		/// </summary>
		private static void addIPETests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "IPE")
				{
					testList += "ValueIPE;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueIPE` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_IPE_IPE` TEXT,`VAL_IPE_IPE_Limit` TEXT,`VAL_Clamp` BOOLEAN,`VAL_DateTime` DateTime) ";
					cmd.ExecuteNonQuery();
					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValueIPE` (`TES_ID` ,`VAL_Verdict` ,`VAL_IPE_IPE` ,`VAL_IPE_IPE_Limit` ,`VAL_Clamp` ,`VAL_DateTime` ) " +
											" ");

					string ipe = default(string), ipeLimit = default(string);
					int ipeClampYesNo = 0;

					foreach (var v in et.ElectricalResults)
					{
						if (v.Key == "IPE_IPE")
						{
							ipe = v.Value;
						}
						if (v.Key == "IPE_IPE_Limit")
						{
							ipeLimit = v.Value;
						}
						if (v.Key == "Clamp")
						{
							// Convert.ToBoolean accepts "True" or "False" in any case and gives
							// false for null. Any other text throws FormatException, and the row
							// is then skipped after logging.
							ipeClampYesNo = Convert.ToInt32(Convert.ToBoolean(v.Value));
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation + ",@IPE_IPE,@IPE_limit," + ipeClampYesNo + ", \"" +
												String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) + "\")");

					cmd.Parameters.AddWithValue("@IPE_IPE", ipe);
					cmd.Parameters.AddWithValue("@IPE_limit", ipeLimit);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// For IT tests the keys read are IT and LIM, and the name added to testList is ValueIt.
		/// </summary>
		private static void addITTests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "IT")
				{
					testList += "ValueIt;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueIt` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_It_It` TEXT,`VAL_It_It_Limit` TEXT,`VAL_DateTime` DateTime) ";
					cmd.ExecuteNonQuery();
					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValueIt` (`TES_ID` ,`VAL_Verdict`,`VAL_It_It` ,`VAL_It_It_Limit` ,`VAL_DateTime` ) " +
											" ");

					string isub = default(string), isubLimit = default(string);

					foreach (var v in et.ElectricalResults)
					{
						if (v.Key == "IT")
						{
							isub = v.Value;
						}
						if (v.Key == "LIM")
						{
							isubLimit = v.Value;
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation + ",@it_it,@it_limit, \"" +
												String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) + "\")");

					cmd.Parameters.AddWithValue("@it_it", isub);
					cmd.Parameters.AddWithValue("@it_limit", isubLimit);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// Visual inspection keeps all its results in one text column instead of a column per
		/// result.
		/// </summary>
		private static void addVisualInspectionTests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "VISUALINSPECTION")
				{
					testList += "ValueVisualInspection;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueVisualInspection` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VIS_Values` TEXT,`VAL_DateTime` DateTime)  ";
					cmd.ExecuteNonQuery();
					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValueVisualInspection` (`TES_ID` ,`VAL_Verdict`,`VIS_Values` ,`VAL_DateTime`)  " +
											" ");

					string vis = "";

					foreach (var v in et.ElectricalResults)
					{
						// Only a value exactly equal to PASS gets the pass marker after the key.
						// Any other value, null included, gets 0, so a FAIL result B adds "B0 ".
						// Every entry ends in a space.
						if (v.Value == "PASS")
						{
							vis += v.Key + "\u00011\u0002 ";
						}
						else
						{
							vis += v.Key + "0 ";
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation + ",@vis_values, \"" +
												String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) + "\")");

					cmd.Parameters.AddWithValue("@vis_values", vis);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// Power tests write six measured values plus the clamp flag into ValuePower; the name
		/// added to testList is ValuePOWER.
		/// </summary>
		private static void addPowerTests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "POWER")
				{
					testList += "ValuePOWER;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValuePower` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_P` TEXT,`VAL_S` TEXT,`VAL_I` TEXT,`VAL_U` TEXT,`VAL_PF` TEXT,`VAL_E` TEXT,`VAL_Clamp` BOOLEAN,`VAL_DateTime` DateTime)";
					cmd.ExecuteNonQuery();
					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValuePower` (`TES_ID`, `VAL_Verdict`, `VAL_P`,`VAL_S` ,`VAL_I` ,`VAL_U` ,`VAL_PF` ,`VAL_E` ,`VAL_Clamp`, `VAL_DateTime`) ");

					string p = default(string), s = default(string), i = default(string), u = default(string), pf = default(string), e = default(string);
					int clamp = 0;

					foreach (var v in et.ElectricalResults)
					{
						if (v.Key == "P")
						{
							p = v.Value;
						}
						if (v.Key == "S")
						{
							s = v.Value;
						}
						if (v.Key == "I")
						{
							i = v.Value;
						}
						if (v.Key == "U")
						{
							u = v.Value;
						}
						if (v.Key == "PF")
						{
							pf = v.Value;
						}
						if (v.Key == "E")
						{
							e = v.Value;
						}
						if (v.Key == "Clamp")
						{
							// The clamp flag is converted as in the IPE helper and spliced into
							// the SQL as 0 or 1.
							clamp = Convert.ToInt32(Convert.ToBoolean(v.Value));
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation +
												",@p,@s, @i, @u, @pf, @e," + clamp + ", \"" +
													String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) +
                                                "\")");

					cmd.Parameters.AddWithValue("@p", p);
					cmd.Parameters.AddWithValue("@s", s);
					cmd.Parameters.AddWithValue("@i", i);
					cmd.Parameters.AddWithValue("@u", u);
					cmd.Parameters.AddWithValue("@e", e);
					cmd.Parameters.AddWithValue("@pf", pf);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// Follows the IPE pattern for Idelta tests: value, limit and clamp flag go into
		/// ValueIdelta.
		/// </summary>
		private static void addIdeltaTests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "IDELTA")
				{
					testList += "ValueIdelta;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueIdelta` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_Idelta_Idelta` TEXT,`VAL_Idelta_Idelta_Limit` TEXT,`VAL_Clamp` BOOLEAN,`VAL_DateTime` DateTime)";
					cmd.ExecuteNonQuery();
					////
					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValueIdelta` (`TES_ID` ,`VAL_Verdict`,`VAL_Idelta_Idelta` ,`VAL_Idelta_Idelta_Limit` ,`VAL_Clamp` ,`VAL_DateTime` ) ");

					string idelta = default(string), idelta_limit = default(string);
					int clamp = 0;

					foreach (var v in et.ElectricalResults)
					{
						if (v.Key == "Idelta_Idelta")
						{
							idelta = v.Value;
						}
						if (v.Key == "Idelta_Idelta_Limit")
						{
							idelta_limit = v.Value;
						}
						if (v.Key == "Clamp")
						{
							clamp = Convert.ToInt32(Convert.ToBoolean(v.Value));
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation + ",@delta_delta,@delta_limit, " + clamp + ", \"" +
												String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) + "\")");

					cmd.Parameters.AddWithValue("@delta_delta", idelta);
					cmd.Parameters.AddWithValue("@delta_limit", idelta_limit);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// HV_Un and HV_UHV_Max go to VAL_HV_Un and VAL_HV_UHV_Max, and HV_IHV and its limit go to
		/// the current columns.
		/// </summary>
		private static void addHVTests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "HV")
				{
					testList += "ValueHV;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueHV` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_HV_IHV` TEXT, `VAL_HV_IHV_Limit` TEXT , `VAL_HV_Un` TEXT  , `VAL_HV_UHV_Max` TEXT ,`VAL_DateTime` DateTime) ";
					cmd.ExecuteNonQuery();
					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValueHV` (`TES_ID`,`VAL_Verdict`,`VAL_HV_IHV` , `VAL_HV_IHV_Limit`  , `VAL_HV_Un`   , `VAL_HV_UHV_Max`  ,`VAL_DateTime` ) ");

					string hv = default(string), uhv = default(string), ihv = default(string), ihvLimit = default(string);

					foreach (var v in et.ElectricalResults)
					{
						if (v.Key == "HV_Un")
						{
							hv = v.Value;
						}
						if (v.Key == "HV_UHV_Max")
						{
							uhv = v.Value;
						}
						if (v.Key == "HV_IHV_Limit")
						{
							ihvLimit = v.Value;
						}
						if (v.Key == "HV_IHV")
						{
							ihv = v.Value;
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation + ",@VAL_HV_IHV,@VAL_HV_IHV_Limit,@VAL_HV_Un, @VAL_HV_UHV_Max, \"" +
												String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) + "\")");

					cmd.Parameters.AddWithValue("@VAL_HV_IHV", ihv);
					cmd.Parameters.AddWithValue("@VAL_HV_IHV_Limit", ihvLimit);
					cmd.Parameters.AddWithValue("@VAL_HV_Un", hv);
					cmd.Parameters.AddWithValue("@VAL_HV_UHV_Max", uhv);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// Follows the RISO pattern for IClamp tests. For example, a key IClamp fills the
		/// measurement and IClamp_Limit fills the limit.
		/// </summary>
		private static void addIClampTests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "IClamp")
				{
					testList += "ValueIClamp;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueIClamp` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_Iclamp` TEXT, `VAL_Iclamp_Limit` TEXT ,`VAL_DateTime` DateTime) ";
					cmd.ExecuteNonQuery();
					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValueIClamp` (`TES_ID` ,`VAL_Verdict` ,`VAL_Iclamp` , `VAL_Iclamp_Limit`  ,`VAL_DateTime`) ");

					string iclamp = default(string), iclam_limit = default(string);

					foreach (var v in et.ElectricalResults)
					{
						// Matching is by substring here; a key that contains "Limit" fills only
						// the limit value.
						if (v.Key.Contains("lamp") && !v.Key.Contains("Limit"))
						{
							iclamp = v.Value;
						}
						if (v.Key.Contains("Limit"))
						{
							iclam_limit = v.Value;
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation + ",@VAL_Iclamp,@VAL_Iclamp_Limit, \"" +
												String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) + "\")");

					cmd.Parameters.AddWithValue("@VAL_Iclamp", iclamp);
					cmd.Parameters.AddWithValue("@VAL_Iclamp_Limit", iclam_limit);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// IEC tests store only the Status result next to verdict and time.
		/// </summary>
		private static void addIECTests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "IEC")
				{
					testList += "ValueIEC;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueIEC` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_Status` TEXT,`VAL_DateTime` DateTime) ";
					cmd.ExecuteNonQuery();
					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValueIEC` (`TES_ID` ,`VAL_Verdict`, `VAL_Status`, `VAL_DateTime`) ");

					string status = default(string);

					foreach (var v in et.ElectricalResults)
					{
						if (v.Key == "Status")
						{
							status = v.Value;
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation + ",@status, \"" +
												String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) + "\")");

					cmd.Parameters.AddWithValue("@status", status);


					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// IEC_COMPLETE puts the status together with RPE and RISO fields in one ValueIEC_Complete
		/// row. Its RPE limit key is RPE_Limit, not the RPE_RPE_Limit read by the RPE helper.
		/// </summary>
		private static void addIECCompleteTests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "IEC_COMPLETE")
				{
					testList += "ValueIEC_Complete;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueIEC_Complete` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_Status` TEXT,`VAL_RPE_RPE` TEXT,`VAL_RPE_Limit` TEXT,`VAL_RPE_In` TEXT,`VAL_RISO_RISO` TEXT,`VAL_RISO_RISO_Limit` TEXT,`VAL_RISO_Un` TEXT,`VAL_DateTime` DateTime) ";
					cmd.ExecuteNonQuery();
					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValueIEC_Complete` (`TES_ID`,`VAL_Verdict`, `VAL_Status` ,`VAL_RPE_RPE` ,`VAL_RPE_Limit` ,`VAL_RPE_In` ,`VAL_RISO_RISO` ,`VAL_RISO_RISO_Limit` ,`VAL_RISO_Un` ,`VAL_DateTime`) ");

					string status = default(string);
					string rpe = default(string), rpeLimit = default(string), rpeIn = default(string);
					string riso = default(string), risoLimit = default(string), risoUn = default(string);

					foreach (var v in et.ElectricalResults)
					{
						if (v.Key == "RPE_RPE")
						{
							rpe = v.Value;
						}
						if (v.Key == "RPE_Limit")
						{
							rpeLimit = v.Value;
						}
						if (v.Key == "RPE_In")
						{
							rpeIn = v.Value;
						}
						if (v.Key == "RISO_RISO")
						{
							riso = v.Value;
						}
						if (v.Key == "RISO_RISO_Limit")
						{
							risoLimit = v.Value;
						}
						if (v.Key == "RISO_Un")
						{
							risoUn = v.Value;
						}
						if (v.Key == "Status")
						{
							status = v.Value;
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation + ",@status,@rpe_rpe,@rpe_limit,@rpe_in,@riso_riso,@riso_limit,@riso_un, \"" +
													String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) + "\")");

					cmd.Parameters.AddWithValue("@status", status);
					cmd.Parameters.AddWithValue("@rpe_rpe", rpe);
					cmd.Parameters.AddWithValue("@rpe_limit", rpeLimit);
					cmd.Parameters.AddWithValue("@rpe_in", rpeIn);
					cmd.Parameters.AddWithValue("@riso_riso", riso);
					cmd.Parameters.AddWithValue("@riso_limit", risoLimit);
					cmd.Parameters.AddWithValue("@riso_un", risoUn);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// RCD tests read twelve RCD_ keys, and each goes into the column of the same name with a
		/// VAL_ prefix, e.g. RCD_Idn into VAL_RCD_Idn.
		/// </summary>
		private static void addRCDTests(SQLiteCommand cmd, StringBuilder addTestsCommand, Test t, ref string testList, ElectricalTest et)
		{
			try
			{
				if (et.Type == "RCD")
				{
					testList += "ValueRCD;";
					////create table
					cmd.CommandText = "CREATE TABLE IF NOT EXISTS `ValueRCD` (`VALk_1_ID` INTEGER PRIMARY KEY,`TES_ID` INTEGER,`VAL_Verdict` INT DEFAULT 0,`VAL_RCD_IaSinNegative` TEXT,`VAL_RCD_IaSinPositive` TEXT,`VAL_RCD_taSinPositive05x` TEXT,`VAL_RCD_taSinNegative05x` TEXT,`VAL_RCD_taSinPositive1x` TEXT,`VAL_RCD_taSinNegative1x` TEXT,`VAL_RCD_taSinPositive2x` TEXT,`VAL_RCD_taSinNegative2x` TEXT,`VAL_RCD_taSinPositive5x` TEXT,`VAL_RCD_taSinNegative5x` TEXT,`VAL_RCD_Metod` TEXT,`VAL_RCD_Idn` TEXT,`VAL_DateTime` DateTime) ";
					cmd.ExecuteNonQuery();
					////

					addTestsCommand = new StringBuilder();
					addTestsCommand.Append("insert into `ValueRCD` (`TES_ID` ,`VAL_Verdict`,`VAL_RCD_IaSinNegative` ,`VAL_RCD_IaSinPositive` ,`VAL_RCD_taSinPositive05x` ,`VAL_RCD_taSinNegative05x` ,`VAL_RCD_taSinPositive1x` ,`VAL_RCD_taSinNegative1x` ,`VAL_RCD_taSinPositive2x` ,`VAL_RCD_taSinNegative2x` ,`VAL_RCD_taSinPositive5x` ,`VAL_RCD_taSinNegative5x` ,`VAL_RCD_Metod` ,`VAL_RCD_Idn` ,`VAL_DateTime` ) ");

					string idn = default(string), method = default(string), taNegative5x = default(string), taPositive5x = default(string), taNegative2x = default(string), taPositive2x = default(string), taNegative1x = default(string);
					string taPositive1x = default(string), taNegative05x = default(string), taPositive05x = default(string), iaPositive = default(string), iaNegative = default(string);

					foreach (var v in et.ElectricalResults)
					{
						if (v.Key == "RCD_Idn")
						{
							idn = v.Value;
						}
						if (v.Key == "RCD_Metod")
						{
							method = v.Value;
						}
						if (v.Key == "RCD_taSinNegative5x")
						{
							taNegative5x = v.Value;
						}
						if (v.Key == "RCD_taSinPositive5x")
						{
							taPositive5x = v.Value;
						}
						if (v.Key == "RCD_taSinNegative2x")
						{
							taNegative2x = v.Value;
						}
						if (v.Key == "RCD_taSinPositive2x")
						{
							taPositive2x = v.Value;
						}
						if (v.Key == "RCD_taSinNegative1x")
						{
							taNegative1x = v.Value;
						}
						if (v.Key == "RCD_taSinPositive1x")
						{
							taPositive1x = v.Value;
						}
						if (v.Key == "RCD_taSinNegative05x")
						{
							taNegative05x = v.Value;
						}
						if (v.Key == "RCD_taSinPositive05x")
						{
							taPositive05x = v.Value;
						}
						if (v.Key == "RCD_IaSinPositive")
						{
							iaPositive = v.Value;
						}
						if (v.Key == "RCD_IaSinNegative")
						{
							iaNegative = v.Value;
						}
					}

					addTestsCommand.Append("Values(" + t.Id + "," + (int)et.Evaluation + ",@VAL_RCD_IaSinNegative,@VAL_RCD_IaSinPositive,@VAL_RCD_taSinPositive05x" +
																			",@VAL_RCD_taSinNegative05x,@VAL_RCD_taSinPositive1x,@VAL_RCD_taSinNegative1x,@VAL_RCD_taSinPositive2x" +
																			",@VAL_RCD_taSinNegative2x,@VAL_RCD_taSinPositive5x,@VAL_RCD_taSinNegative5x,@VAL_RCD_Metod" +
																			",@VAL_RCD_Idn, \"" +
																					String.Format("{0:yyyy-MM-dd HH:mm:ss}", et.Date) +
                                    "\")");

					cmd.Parameters.AddWithValue("@VAL_RCD_Idn", idn);
					cmd.Parameters.AddWithValue("@VAL_RCD_Metod", method);
					cmd.Parameters.AddWithValue("@VAL_RCD_taSinNegative5x", taNegative5x);
					cmd.Parameters.AddWithValue("@VAL_RCD_taSinPositive5x", taPositive5x);
					cmd.Parameters.AddWithValue("@VAL_RCD_taSinNegative2x", taNegative2x);
					cmd.Parameters.AddWithValue("@VAL_RCD_taSinPositive2x", taPositive2x);
					cmd.Parameters.AddWithValue("@VAL_RCD_taSinNegative1x", taNegative1x);
					cmd.Parameters.AddWithValue("@VAL_RCD_taSinPositive1x", taPositive1x);
					cmd.Parameters.AddWithValue("@VAL_RCD_taSinNegative05x", taNegative05x);
					cmd.Parameters.AddWithValue("@VAL_RCD_taSinPositive05x", taPositive05x);
					cmd.Parameters.AddWithValue("@VAL_RCD_IaSinPositive", iaPositive);
					cmd.Parameters.AddWithValue("@VAL_RCD_IaSinNegative", iaNegative);

					cmd.CommandText = addTestsCommand.ToString();
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.LogError(ex);
			}
		}

		/// <summary>
		/// Writes all results of one test and then its Tests row. Through the ref arguments,
		/// testList collects the Value table name of every electrical test that matched a helper,
		/// in order; a RISO test followed by an RPE test gives "ValueRISO;ValueRPE;". Each helper
		/// checks the type itself, so an electrical test of an unknown type passes through all of
		/// them and writes nothing.
		/// </summary>
		private static void addTestValues(Test t, string testList, SQLiteCommand cmd, StringBuilder addTestsCommand)
		{
			
			// Each helper has its own try, so this catch only sees errors raised outside them.
			foreach (ElectricalTest et in t.ElectricalTests)
			{
				try
				{
					////RIS0 ---------------------------------------------
					addRISOTests(cmd, addTestsCommand, t, ref testList, et);
					addRPETests(cmd, addTestsCommand, t, ref testList, et);

					addISUBTests(cmd, addTestsCommand, t, ref testList, et);

					addIPETests(cmd, addTestsCommand, t, ref testList, et);

					addITTests(cmd, addTestsCommand, t, ref testList, et);

					addVisualInspectionTests(cmd, addTestsCommand, t, ref testList, et);

					addPowerTests(cmd, addTestsCommand, t, ref testList, et);

					addIdeltaTests(cmd, addTestsCommand, t, ref testList, et);

					addHVTests(cmd, addTestsCommand, t, ref testList, et);

					addIClampTests(cmd, addTestsCommand, t, ref testList, et);

					addIECTests(cmd, addTestsCommand, t, ref testList, et);

					addIECCompleteTests(cmd, addTestsCommand, t, ref testList, et);

					addRCDTests(cmd, addTestsCommand, t, ref testList, et);
				}
				catch (Exception ex)
				{
					Logger.LogError(ex);
				}
			}

	    // The Tests row is written after its value rows. t.Id is both the Tests key and the TES_ID
	    // of each value row, and t.Parent.Id goes into TRE_ID. This insert has no try of its own,
	    // so a failure here reaches ExportTreeElement and rolls back the whole node.
	    addTestsCommand = new StringBuilder();

		    addTestsCommand.Append(" Insert into `Tests` (`TESk_1_ID`,`TRE_ID`,`TES_DateTime`,`TES_Evaluate`,`TES_Meter`,`TES_Inspector`,`TES_Description`,`TES_TestList`)");
			
	        addTestsCommand.Append(" Values(" + t.Id + "," + t.Parent.Id + ",\"" + String.Format("{0:yyyy-MM-dd HH:mm:ss}", t.Date) + "\"," + ((int)t.Evaluation) + ",@meter,@inspector,@description,@testList)");
	        // The meter is stored as a fixed prefix, its name and its serial number in
	        // parentheses; a missing meter or inspector is passed as null.
	        cmd.Parameters.AddWithValue("@meter", t.Meter != null ? "TELBETOR " + t.Meter.Name + "(" + t.Meter.SerialNo + ")" : null);
	        cmd.Parameters.AddWithValue("@inspector", t.Inspector != null ? t.Inspector.Name : null);
	        cmd.Parameters.AddWithValue("@description", t.Description != null ? t.Description : null);
	        cmd.Parameters.AddWithValue("@testList", testList);

	        cmd.CommandText = addTestsCommand.ToString();
			cmd.ExecuteNonQuery();

		}

		/// <summary>
		/// Creates the three base tables if they are absent and records the file format version.
		/// Tree offers TRE_Value1 to TRE_Value17 as targets for the DataLink mapping, with
		/// TRE_Value12 declared as DateTime.
		/// </summary>
		private static void PrepareDatabase(SQLiteConnection Connection)
		{
			SQLiteCommand command = Connection.CreateCommand();

			command.CommandText = "CREATE TABLE IF NOT EXISTS `Config` (CONk_1_ID INTEGER PRIMARY KEY,CON_Key TEXT(255) UNIQUE,CON_Value TEXT);";
			command.ExecuteNonQuery();
			command.CommandText = "CREATE TABLE IF NOT EXISTS `Tree` (`TREk_1_ID`  INTEGER PRIMARY KEY,`TRE_ParentID` INTEGER,`TRE_ShortName` TEXT,`TRE_ElementType` INT,`TRE_Index` INT,`TRE_Name` TEXT,`TRE_State` INT,`TRE_Value1` TEXT,`TRE_Value2` TEXT,`TRE_Value3` TEXT,`TRE_Value4` TEXT,`TRE_Value5` TEXT,`TRE_Value6` TEXT,`TRE_Value7` TEXT,`TRE_Value8` TEXT,`TRE_Value9` TEXT,`TRE_Value10` TEXT,`TRE_Value11` TEXT,`TRE_Value12` DateTime,`TRE_Value13` TEXT,`TRE_Value14` TEXT,`TRE_Value15` TEXT,`TRE_Value16` TEXT,`TRE_Value17` TEXT,`TRE_XMLData` TEXT);";
			command.ExecuteNonQuery();
			command.CommandText = "CREATE TABLE IF NOT EXISTS `Tests` (`TESk_1_ID` INTEGER PRIMARY KEY,`TRE_ID` INTEGER,`TES_DateTime` DateTime,`TES_Evaluate` INT DEFAULT 0,`TES_Meter` TEXT,`TES_Inspector` TEXT,`TES_Description` TEXT,`TES_TestList` TEXT);";
			command.ExecuteNonQuery();
			//// Adaugam template verssiune pentru a sti cu ce client suntem compatibili - ExportClient
			command.CommandText = "INSERT OR Replace INTO `Config` (`CON_Key`,`CON_Value`) VALUES ('FileVersion','2')";
			// CON_Key is UNIQUE, so INSERT OR REPLACE keeps a single FileVersion row holding 2,
			// even when this runs against an existing file.
			command.ExecuteNonQuery();

            command.Dispose();
		}
	}

}
