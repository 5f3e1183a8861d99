/*
 * Opens an Entity Framework context over a SQLite settings file, and creates or upgrades that file
 * first. GetSettingsContext is the entry point. It makes sure the data folders exist. For a new
 * file it runs CreateStructure, which writes the tables and a version row with raw SQL and then
 * adds default templates through a short-lived context. For an existing file it runs Update, which
 * reads the 'db_version' row and applies each upgrade step in turn. Contexts built from a
 * connection string also answer Test.RequestValues by loading a Test's Meter or Inspector, and
 * they stop answering when disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using ZalraNia.Helpers.Tools;
using ZalraNia.Model.Structure;
using ZalraNia.Model.Structure.Settings;
using Template = ZalraNia.Model.Structure.Settings.Template;


namespace ZalraNia.Model.SettingsProvider
{
 

    /// <summary>
    /// The attribute makes Entity Framework take its provider setup from the named
    /// SQLiteConfiguration class rather than from application config.
    /// </summary>
    [DbConfigurationType(typeof(DatabaseEngine.SQLiteConfiguration))]
    public class SettingsDBContext : DbContext
    {

        /// <summary>
        /// Schema version that CreateStructure writes to new files and that Update upgrades toward.
        /// Update has steps only for versions 1 and 2, so raising this value also needs a matching
        /// step there.
        /// </summary>
        private static Int32 DatabaseVersion = 3; 


        #region Tables

        /// <summary>
        /// The tables behind these sets are created by the raw SQL in CreateStructure and altered
        /// in Update. A column added to an entity therefore needs matching SQL there, or an Ignore
        /// in OnModelCreating.
        /// </summary>
        public DbSet<Template> Templates { get; set; }
        public DbSet<TemplateValue> TemplateValues { get; set; }
        public DbSet<Setting> Settings { get; set; }

        public DbSet<Inspector> Inspectors { get; set;   }
        public DbSet<Meter> Meters { get; set; }
        public DbSet<ContactPerson> ContactPersons { get; set; } 

        #endregion

        /// <summary>
        /// The caller owns the returned context. Disposing it matters, because disposal is what
        /// removes its Test.RequestValues handler.
        /// </summary>
        public static SettingsDBContext GetSettingsContext()
        {

            // Runs before the file check. Directory.CreateDirectory also creates missing parent
            // folders, so the data folder exists by the time the database file is created.
            CheckForDataDirectories();

            // The file name is appended by plain string concatenation, so the data path must
            // already end with a separator.
            var DbPath = ZalraNiaSettings.GetDataLocalizationPath() + "Settings.spps";


            //IF database doesn't exists
            if (!File.Exists(DbPath))
            {
                //Create new database file and set proper attributes
                SQLiteConnection.CreateFile(DbPath);
                // Attributes are set once on the new empty file and again after the schema work
                // below, whichever branch ran.
                ApplicationDataAndAccesInSystem.SetFileAttributes(DbPath);
 

                // A brand-new file gets the full current schema, the version row and the default
                // templates in one pass.
                CreateStructure(DbPath); //Create default structure (initial)
            }
            else
            {
                // An existing file is brought up to DatabaseVersion before the context below opens
                // it.
                Update(DbPath);  //Check if there is a need to update database

            }


            ApplicationDataAndAccesInSystem.SetFileAttributes(DbPath);

            // In System.Data.SQLite, Version=3 selects the SQLite file format; it is unrelated to
            // DatabaseVersion. synchronous OFF and an in-memory journal favour speed over
            // durability if the process or machine stops mid-write. The string constructor gives
            // the context ownership of the connection.
            return new SettingsDBContext("Data Source=" + DbPath + ";Version=3;PRAGMA count_changes=OFF;PRAGMA temp_store=memory;PRAGMA synchronous = OFF;PRAGMA journal_mode = MEMORY;PRAGMA encoding=\"UTF-8\";");
        }

        /// <summary>
        /// Creates three subfolders and an empty log file, each only when missing. Attributes are
        /// applied only to items created here, not to ones that already existed.
        /// </summary>
        private static void CheckForDataDirectories()
        {
            if (!Directory.Exists(ZalraNiaSettings.GetDataLocalizationPath() + @"CustomerFiles"))
            {
                Directory.CreateDirectory(ZalraNiaSettings.GetDataLocalizationPath() + @"CustomerFiles");
                ApplicationDataAndAccesInSystem.SetDirectoryAttributes(ZalraNiaSettings.GetDataLocalizationPath() + @"CustomerFiles");
            }


            if (!Directory.Exists(ZalraNiaSettings.GetDataLocalizationPath() + @"Images"))
            {
                Directory.CreateDirectory(ZalraNiaSettings.GetDataLocalizationPath() + @"Images");
                ApplicationDataAndAccesInSystem.SetDirectoryAttributes(ZalraNiaSettings.GetDataLocalizationPath() + @"Images");
            }

            if (!Directory.Exists(ZalraNiaSettings.GetDataLocalizationPath() + @"DefaultMeterOutputDirectory"))
            {
                Directory.CreateDirectory(ZalraNiaSettings.GetDataLocalizationPath() + @"DefaultMeterOutputDirectory");
                ApplicationDataAndAccesInSystem.SetDirectoryAttributes(ZalraNiaSettings.GetDataLocalizationPath() + @"DefaultMeterOutputDirectory");
            }

            if (!File.Exists(ZalraNiaSettings.GetDataLocalizationPath() + @"zalraNia.log"))
            {
                // File.Create returns an open stream; disposing it at once releases the handle so
                // the log file is not left locked.
                File.Create(ZalraNiaSettings.GetDataLocalizationPath() + @"zalraNia.log").Dispose();
                ApplicationDataAndAccesInSystem.SetFileAttributes(ZalraNiaSettings.GetDataLocalizationPath() + @"zalraNia.log");
            }


        }

        /// <summary>
        /// Builds the six tables with raw SQL on a temporary connection. The
        /// TemplateValue.TemplateId column is the key that OnModelCreating maps through MapKey.
        /// </summary>
        private static void CreateStructure(string Path)
        {
            

            var TempConnection = new SQLiteConnection("Data Source=" + Path);
            TempConnection.Open();

            var Command = TempConnection.CreateCommand();
            Command.CommandText = "Create table `Template` (`Id` INTEGER PRIMARY KEY AUTOINCREMENT, `Type` INT, `Name` TEXT, `Description` TEXT, `IconId` INT, `IsDefault` BOOLEAN, `ObjectType` INT, `IsHidden` BOOLEAN);";
            Command.ExecuteNonQuery();

            Command.CommandText = "Create table `TemplateValue` (`Id` INTEGER PRIMARY KEY AUTOINCREMENT,`Key` TEXT, `Value` TEXT,`IsRequired` BOOLEAN, `TemplateId` INTEGER);";
            Command.ExecuteNonQuery();

            Command.CommandText = "Create table `Settings` (`Id` INTEGER PRIMARY KEY AUTOINCREMENT,`Key` TEXT, `Value` TEXT);";
            Command.ExecuteNonQuery();

            Command.CommandText = "Create table `Inspectors` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT, `Name` TEXT, `Email` TEXT, `Surrname` TEXT, `DocumentNo` TEXT,`Password` TEXT,`Login` TEXT, `Type` INT);";
            Command.ExecuteNonQuery();

            Command.CommandText = "Create table `Meters` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT, `SerialNo` TEXT, `Type` TEXT, `Name` TEXT, `Cycle` INT, `TestDate` DATETIME);";
            Command.ExecuteNonQuery();

            Command.CommandText = "Create table `ContactPersons` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT, `Name` TEXT, `Email` TEXT, `Telephone` TEXT,`Address` TEXT,`Description` TEXT);";
            Command.ExecuteNonQuery();

            // The Settings table was just created empty, so GetDatabaseVersion reads -1 and
            // SetDatabaseVersion takes its insert path.
            SetDatabaseVersion(TempConnection, DatabaseVersion);

            TempConnection.Close();
            
            // The raw connection is closed and disposed before the templates are written, so the
            // EF context below opens its own connection to the file.
            Command.Dispose();
            TempConnection.Dispose();
           
            
            // Passes ownership of this context to CreateDataTemplates, which disposes it after
            // saving.
            CreateDataTemplates(new SettingsDBContext("Data Source=" + Path));    
        }

        /// <summary>
        /// Adds four default templates (Customer, Device, Building, Object), each with Id and Name
        /// marked required. Errors are logged and not rethrown. The version row is already written
        /// by then, so Update will not add the templates on a later start.
        /// </summary>
        private static void CreateDataTemplates(SettingsDBContext context)
        {
            try
            {

                var DeviceTemplate = new Template
                {
                    IsDefault = true,
                    ObjectType = ObjectType.Device
                };

                var CustomerTemplate = new Template
                {
                    IsDefault = true,
                    ObjectType = ObjectType.Customer
                };

                // Building is the only template hidden through its initializer; the setup below
                // does not change that flag.
                var BuildingTemplate = new Template
                {
                    IsDefault = true,
                    IsHidden = true,
                    ObjectType = ObjectType.Building
                };

                var ObjectTemplate = new Template
                {
                    IsDefault = true,
                    ObjectType = ObjectType.Object
                };


                // Device is the only default template that also marks Cycle as required.
                DeviceTemplate.Name = "Device";
                DeviceTemplate.Type = TemplateType.TreeFieldSet;
                DeviceTemplate.Description = "Standard device field set";
                DeviceTemplate.IconId = 3;
                DeviceTemplate.IsHidden = false;

                DeviceTemplate.Values.Add(new TemplateValue { Key = "Id", Value = "Id", IsRequired = true });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Name", Value = "Name", IsRequired = true });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Producer", Value = "Producer" });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Serial No.", Value = "Serial No." });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Model", Value = "Model" });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Year of production", Value = "Year of ptoduction" });
                DeviceTemplate.Values.Add(new TemplateValue {  Key = "Class of protection", Value = "Class of protection" });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Cycle", Value = "Cycle", IsRequired = true });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Nominal current", Value = "Nominal current" });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Voltage", Value = "Voltage" });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Power", Value = "Power" });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Description", Value = "Description" });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Description 1", Value = "Description 1" });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Description 2", Value = "Description 2" });
                DeviceTemplate.Values.Add(new TemplateValue { Key = "Description 3", Value = "Description 3" });


                CustomerTemplate.Description = "Standard customer field set";
                CustomerTemplate.Name = "Customer";
                CustomerTemplate.IconId = 1;
                CustomerTemplate.Type = TemplateType.TreeFieldSet;
                // Customer is hidden here even though its initializer left IsHidden unset.
                CustomerTemplate.IsHidden = true;

                CustomerTemplate.Values.Add(new TemplateValue { Key = "Id", Value = "Id", IsRequired = true });
                CustomerTemplate.Values.Add(new TemplateValue { Key = "Name", Value = "Name", IsRequired = true });
                CustomerTemplate.Values.Add(new TemplateValue { Key = "Address", Value = "Address" });
                CustomerTemplate.Values.Add(new TemplateValue { Key = "City", Value = "City" });
                CustomerTemplate.Values.Add(new TemplateValue { Key = "Zip code", Value = "Zip code" });
                CustomerTemplate.Values.Add(new TemplateValue { Key = "Phone", Value = "Phone" });
                CustomerTemplate.Values.Add(new TemplateValue { Key = "Email", Value = "Email" });
                CustomerTemplate.Values.Add(new TemplateValue { Key = "Description", Value = "Description" });

                BuildingTemplate.Description = "Standard building field set";
                BuildingTemplate.Name = "Building";
                BuildingTemplate.IconId = 2;
                BuildingTemplate.Type = TemplateType.TreeFieldSet;

                // Building and Object get the same eight keys, which is also what Update's
                // version-1 step copies from Building into Object.
                BuildingTemplate.Values.Add(new TemplateValue { Key = "Id", Value = "Id", IsRequired = true });
                BuildingTemplate.Values.Add(new TemplateValue { Key = "Name", Value = "Name", IsRequired = true });
                BuildingTemplate.Values.Add(new TemplateValue { Key = "Address", Value = "Address" });
                BuildingTemplate.Values.Add(new TemplateValue { Key = "City", Value = "City" });
                BuildingTemplate.Values.Add(new TemplateValue { Key = "Zip code", Value = "Zip code" });
                BuildingTemplate.Values.Add(new TemplateValue { Key = "Phone", Value = "Phone" });
                BuildingTemplate.Values.Add(new TemplateValue { Key = "Email", Value = "Email" });
                BuildingTemplate.Values.Add(new TemplateValue { Key = "Description", Value = "Description" });

                ObjectTemplate.Description = "Standard object field set";
                ObjectTemplate.Name = "Object";
                ObjectTemplate.IconId = 15;
                ObjectTemplate.Type = TemplateType.TreeFieldSet;
                ObjectTemplate.IsHidden = false;

                ObjectTemplate.Values.Add(new TemplateValue { Key = "Id", Value = "Id", IsRequired = true });
                ObjectTemplate.Values.Add(new TemplateValue { Key = "Name", Value = "Name", IsRequired = true });
                ObjectTemplate.Values.Add(new TemplateValue { Key = "Address", Value = "Address" });
                ObjectTemplate.Values.Add(new TemplateValue { Key = "City", Value = "City" });
                ObjectTemplate.Values.Add(new TemplateValue { Key = "Zip code", Value = "Zip code" });
                ObjectTemplate.Values.Add(new TemplateValue { Key = "Phone", Value = "Phone" });
                ObjectTemplate.Values.Add(new TemplateValue { Key = "Email", Value = "Email" });
                ObjectTemplate.Values.Add(new TemplateValue { Key = "Description", Value = "Description" });


                // Update's legacy step links ids 1 to 3 to Customer, Device and Building, the same
                // order in which they are added here.
                context.Templates.Add(CustomerTemplate);
                context.Templates.Add(DeviceTemplate);
                context.Templates.Add(BuildingTemplate);
                context.Templates.Add(ObjectTemplate);

                // One save inserts the templates and their values. The required Template relation
                // fills each value's TemplateId.
                context.SaveChanges();
                context.Dispose();

            }
            catch (Exception exc)
            {
                Logger.LogError(exc);
            }
        }

        /// <summary>
        /// Reverts only what the change tracker holds; nothing is sent to the database. Entries is
        /// a fixed list, but each Where reads State when its loop runs. Entries already set to
        /// Unchanged by an earlier loop therefore do not show up in a later one.
        /// </summary>
        public void CancelChanges()
        {
            //http://stackoverflow.com/questions/6144992/how-to-undo-all-changes-made-to-entity-framework-context-entities

            var Entries = ChangeTracker.Entries().Where(x => x.State != EntityState.Unchanged).ToList();

            // Revert modified and deleted entities.
            foreach (var entry in Entries.Where(x => x.State == EntityState.Modified))
            {
                // Setting Unchanged alone would accept the current values as the new originals, so
                // the originals are copied back first.
                entry.CurrentValues.SetValues(entry.OriginalValues);
                entry.State = EntityState.Unchanged;
            }
            // Detaching a new entity drops it from the context, so a later SaveChanges will not
            // insert it.
            foreach (var entry in Entries.Where(x => x.State == EntityState.Added))
                entry.State = EntityState.Detached;

            // Setting a deleted entity back to Unchanged cancels the pending delete.
            foreach (var entry in Entries.Where(x => x.State == EntityState.Deleted))
                entry.State = EntityState.Unchanged;


        }


        /// <summary>
        /// Returns the integer stored under 'db_version', or -1 when the row is missing, the value
        /// is null or the text is not an integer. For example, '2' gives 2 and 'abc' gives -1. The
        /// Settings table must exist, or the query throws.
        /// </summary>
        private static Int32 GetDatabaseVersion(SQLiteConnection Connection)
        {
            var Command = Connection.CreateCommand();
            Command.CommandText = "Select `Value` from `Settings` where `Key`= 'db_version'";
            var DbEntry= Command.ExecuteScalar();

            Int32 DatabaseNewVersion = -1;

            if (DbEntry != null && Int32.TryParse(DbEntry.ToString(), out DatabaseNewVersion))
                return DatabaseNewVersion;

            return -1;
        }

        /// <summary>
        /// Any reading below 1 (no row, a non-number, or 0) leads to an insert, so a row holding
        /// such a value gets a second 'db_version' row beside it.
        /// </summary>
        private static void SetDatabaseVersion(SQLiteConnection Connection, Int32 Version)
        {
            var Command = Connection.CreateCommand();
            if (GetDatabaseVersion(Connection) >= 1)
            {
                // The update writes the number unquoted and the insert writes it quoted.
                // GetDatabaseVersion reads both back through ToString and TryParse.
                Command.CommandText = "Update `Settings` Set `Value` = " + Version + " Where `Key` = 'db_version'";
                Command.ExecuteNonQuery();
            }
            else
            {
                Command.CommandText = "Insert into `Settings` (`Key`,`Value`) Values ('db_version','" + Version + "');";
                Command.ExecuteNonQuery();
            }


        }

        /// <summary>
        /// Checks sqlite_master for a table with exactly this name, and opens the connection first
        /// if needed. A non-null scalar means the table exists.
        /// </summary>
        static bool HasTable(String TableName, SQLiteConnection Connection)
        {


            if (Connection.State != ConnectionState.Open)
                Connection.Open();


            var CommandUpdateTablesCheck = Connection.CreateCommand();
            CommandUpdateTablesCheck.CommandText = "SELECT name FROM sqlite_master WHERE type='table' AND name=@tableName;";
            CommandUpdateTablesCheck.Parameters.AddWithValue("@tableName", TableName);

            var Result = CommandUpdateTablesCheck.ExecuteScalar();

            CommandUpdateTablesCheck.Dispose();

            return Result != null;
        }

        /// <summary>
        /// Looks for the column name as a substring of the table's stored CREATE statement. Any
        /// text containing it counts; for example, 'Email' also matches a column named 'Emails'.
        /// SQLite rewrites that stored statement on ALTER TABLE ADD COLUMN, so columns added by
        /// Update are found by later checks. A missing table returns false.
        /// </summary>
        private static bool HasColumn(string tableName, string fieldName, SQLiteCommand cmd)
        {
            cmd.CommandText = "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @tableName";
            cmd.Parameters.AddWithValue("@tableName", tableName);
            var reader = cmd.ExecuteReader();
            // Parameters are cleared as soon as the reader starts, because the caller reuses this
            // command for plain statements.
            cmd.Parameters.Clear();
            if (reader.Read())
            {
                var createTableSql = reader.GetString(0);

                var outcome = createTableSql.Contains(string.Format("{0}", fieldName));
                // The reader is closed on both paths before the caller runs its next statement on
                // the same command.
                reader.Close();

                return outcome;
            }

            reader.Close();
            return false;
        }

        /// <summary>
        /// A file with no readable version (-1) is treated as a legacy file. It gets additive
        /// schema fixes and is raised to version 1. Each later block then sets CurrentVersion to
        /// the next number, so one call walks the whole chain. For example, a file at version 1
        /// runs the copy step, becomes 2, runs the hide step and ends at 3.
        /// </summary>
        static void Update(string Path)
        {

            SQLiteConnection TempConnection = new SQLiteConnection("Data Source=" + Path);
            TempConnection.Open();

            var CurrentVersion = GetDatabaseVersion(TempConnection);

            if (CurrentVersion == -1)
            {
                var Command = TempConnection.CreateCommand();
                if (!HasTable("ContactPersons", TempConnection))
                {
                    //Added ContactPersons table
                    Command.CommandText = "Create table `ContactPersons` (`Id` INTEGER PRIMARY KEY   AUTOINCREMENT, `Name` TEXT, `Email` TEXT, `Telephone` TEXT,`Address` TEXT,`Description` TEXT);";
                    Command.ExecuteNonQuery();
                }

                if (!HasColumn("Inspectors", "Email", Command))
                {
                    //Added Emails to Inspectors
                    Command.CommandText = "ALTER TABLE `Inspectors` ADD COLUMN `Email` TEXT;";
                    Command.ExecuteNonQuery();
                }

                // IsDefault and ObjectType are added together under the IsDefault check alone. Ids
                // below 4 (ids 1 to 3) become the default templates.
                if (!HasColumn("Template","IsDefault", Command))
                {
                    Command.CommandText = "ALTER TABLE `Template` ADD COLUMN `IsDefault` BOOLEAN;";
                    Command.ExecuteNonQuery();

                    Command.CommandText = "ALTER TABLE `Template` ADD COLUMN `ObjectType` INT;";
                    Command.ExecuteNonQuery();


                    Command.CommandText = "Update `Template` SET IsDefault = 1 WHERE Id < 4";
                    Command.ExecuteNonQuery();
                }

                // The new column is filled with 0 for every row, so no existing template becomes
                // hidden.
                if (!HasColumn("Template", "IsHidden", Command))
                {
                    Command.CommandText = "ALTER TABLE `Template` ADD COLUMN `IsHidden` BOOLEAN;";
                    Command.ExecuteNonQuery();

                    Command.CommandText = "Update `Template` SET IsHidden = 0;";
                    Command.ExecuteNonQuery();
                }

                //Update ObjectType attribute for existing defaultt object 
                try
                {

                    // These statements run on every legacy upgrade, whether or not the columns
                    // above were just added.
                    Command.CommandText = "Update `Template` SET IsDefault = 0 WHERE `IsDefault` Is Null";
                    Command.ExecuteNonQuery();

                    Command.CommandText = "Update `Template` SET ObjectType = 0 WHERE `Id` = 1"; //Customer
                    Command.ExecuteNonQuery();

                    Command.CommandText = "Update `Template` SET ObjectType = 2 WHERE `Id` = 2"; //Device
                    Command.ExecuteNonQuery();

                    Command.CommandText = "Update `Template` SET ObjectType = 1 WHERE `Id` = 3"; //Building
                    Command.ExecuteNonQuery();

                    //New additional template
                    Command.CommandText = "Insert into `Template` (`Type`,`Name`,`Description`,`IconId`,`IsDefault`,`ObjectType`,`IsHidden`) Values (1, 'Object', 'Standard object field set',15,1,3,0);";
                    Command.ExecuteNonQuery();

                    // Templates that match none of the ids above end up with ObjectType 4.
                    Command.CommandText = "Update `Template` SET `ObjectType` = 4 WHERE `ObjectType` Is Null"; //Unknow object becomes object objecttype
                    Command.ExecuteNonQuery();

                    

                    // No version row exists yet, so this inserts one with value 1.
                    SetDatabaseVersion(TempConnection, 1);
                }
                catch (Exception)
                {
                }

                Command.Dispose();
                // Set even when the try block failed. In that case the version row is missing, the
                // next start reads -1 again and this whole block repeats.
                CurrentVersion = 1;

            }

            if (CurrentVersion < DatabaseVersion)
            {
                //If Version 1  copy building template fields to object template

                if (CurrentVersion == 1)
                {
                   
                    // Uses the constructor that does not own the connection, so disposing the
                    // context leaves TempConnection open for SetDatabaseVersion and the next step.
                    // This constructor does not subscribe to Test.RequestValues.
                    using (var Context = new SettingsDBContext(TempConnection))
                    {
                        var ObjectTemplate = Context.Templates.Where(t => t.ObjectType == ObjectType.Object).FirstOrDefault();
                        var BuildingTemplate = Context.Templates.Where(t => t.ObjectType == ObjectType.Building).FirstOrDefault();

                        if (ObjectTemplate != null)
                        {

                            // ToList takes a snapshot first, because removing a value also removes
                            // it from ObjectTemplate.Values while the loop runs.
                            foreach (var value in ObjectTemplate.Values.ToList())
                            {
                                Context.TemplateValues.Remove(value);
                            }

                            ObjectTemplate.Values.Clear();

                            // Building keeps its own rows. Object gets new rows with the same Key,
                            // Value and IsRequired.
                            foreach (var value in BuildingTemplate.Values)
                            {
                                var item = new TemplateValue
                                {
                                    IsRequired = value.IsRequired,
                                    Key = value.Key,
                                    Template = ObjectTemplate,
                                    Value = value.Value
                                };
                                ObjectTemplate.Values.Add(item); 
                                   
                      
                            }
                            
                            // One save deletes Object's old values and inserts the copies.
                            Context.SaveChanges(); 
                        }

                    }
                    // The version advances even when no Object template was found and nothing was
                    // copied.
                    CurrentVersion = 2;
                    SetDatabaseVersion(TempConnection, 2);

                }

                //If Version 2  Change building template to hidden
                if (CurrentVersion == 2)
                {
                    using (var Context = new SettingsDBContext(TempConnection))
                    {
                        var BuildingTemplate = Context.Templates.Where(t => t.ObjectType == ObjectType.Building).FirstOrDefault();

                        if (BuildingTemplate != null)
                        {
                            // Only the first Building template found is hidden.
                            BuildingTemplate.IsHidden = true;
                            Context.SaveChanges();
                        }

                    }

                    // As with the previous step, the version moves to 3 even if no Building
                    // template exists.
                    CurrentVersion = 3;
                    SetDatabaseVersion(TempConnection, 3);

                }

            }

            // Closed only after every step; each context above borrowed this connection without
            // owning it.
            TempConnection.Close();
            TempConnection.Dispose();

        }




        /// <summary>
        /// Used by Update so the upgrade steps can share one open connection. The base call's false
        /// leaves that connection open when the context is disposed.
        /// </summary>
        private SettingsDBContext(SQLiteConnection connection) : base(connection, false)
        {
            Database.SetInitializer(new CreateDatabaseIfNotExists<SettingsDBContext>());
        }
 
        /// <summary>
        /// Owns its connection. Subscribing to the static Test.RequestValues event keeps this
        /// context reachable, and answering, until Dispose removes the handler.
        /// </summary>
        private SettingsDBContext(string ConnectionString)
            : base(new SQLiteConnection(ConnectionString), true)
        {
            Database.SetInitializer(new CreateDatabaseIfNotExists<SettingsDBContext>());


            Test.RequestValues += OnTestRequestValue;
        }

        /// <summary>
        /// Fills a Test's Meter or Inspector from this context when the event asks for that type. A
        /// missing id becomes -1, which matches no AUTOINCREMENT row, so the property is set to
        /// null. Every live context built from a connection string handles the event, so the last
        /// handler to run sets the value. Errors are dropped and leave the property as it was.
        /// </summary>
        private void OnTestRequestValue(object sender, PatEventArg e)
        {
            try
            {
                if (sender != null && sender is Test && e != null && e.ValueType != null && e.ValueType == typeof(Meter))
                {
                    // AUTOINCREMENT ids start at 1, so -1 finds no row and FirstOrDefault returns
                    // null.
                    var MeterId = (sender as Test).MeterId.HasValue ? (sender as Test).MeterId.Value : -1L;
                    (sender as Test).Meter = Meters.Where(m => m.Id == MeterId).FirstOrDefault();
                }
                else if (sender != null && sender is Test && e != null && e.ValueType != null && e.ValueType == typeof(Inspector))
                {
                    var InspectorId = (sender as Test).InspectorId.HasValue ? (sender as Test).InspectorId.Value : -1L;
                    (sender as Test).Inspector = Inspectors.Where(m => m.Id == InspectorId).FirstOrDefault();
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// The handler is removed before base disposal so the static event no longer points at a
        /// disposed context.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Test.RequestValues -= OnTestRequestValue;
            base.Dispose(disposing);
        }

        /// <summary>
        /// TemplateValue must belong to a Template, and the link is stored in the TemplateId column
        /// with no key property on the entity. Ignored properties have no column in the CREATE
        /// statements above; Meters, for example, stores only TestDate and Cycle, not RetestDate.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            //Structure.Settings.Template -> TemplateValue RELATION
            modelBuilder.Entity<TemplateValue>()
                        .HasRequired(v => v.Template)
                        .WithMany(t => t.Values)
                        .Map(m => m.MapKey("TemplateId"));
             
            modelBuilder.Entity<Template>()
                        .Ignore(t => t.IsNew);

            modelBuilder.Entity<Meter>()
                .Ignore(m => m.RetestDate);

            modelBuilder.Entity<ContactPerson>()
                .Ignore(cp => cp.IsNew);

            modelBuilder.Entity<Inspector>()
                .Ignore(i => i.IsNew);

        }

         

    }


}
