namespace ZalraNia.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Lang {
            get {
                return ((string)(this["Lang"]));
            }
            set {
                this["Lang"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DataLocalization {
            get {
                return ((string)(this["DataLocalization"]));
            }
            set {
                this["DataLocalization"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastUsedDatabase {
            get {
                return ((string)(this["LastUsedDatabase"]));
            }
            set {
                this["LastUsedDatabase"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DatabaseType {
            get {
                return ((int)(this["DatabaseType"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n<Settings>\r" +
            "\n<Customer>\r\n<TRE_Value1 value =\"Address\" IsSpecialField =\"False\"/>\r\n<TRE_" +
            "Value2 value =\"ZipCode\" IsSpecialField =\"False\"/>\r\n<TRE_Value3 value =\"City" +
            "\" IsSpecialField =\"False\"/>\r\n<TRE_Value4 value =\"PhoneNumber\" IsSpecialField =" +
            "\"False\"/>\r\n<TRE_Value5 value =\"EmailAddress\" IsSpecialField =\"False\"/>\r\n<TRE_" +
            "Value6 value =\"ContactPerson\" IsSpecialField =\"True\"/>\r\n</Customer>\r\n<Buildin" +
            "g>\r\n<TRE_Value1 value =\"Address\" IsSpecialField =\"False\"/>\r\n<TRE_Value2 value " +
            "=\"ZipCode\" IsSpecialField =\"False\"/>\r\n<TRE_Value3 value =\"City\" IsSpecialField =" +
            "\"False\"/>\r\n<TRE_Value4 value =\"PhoneNumber\" IsSpecialField =\"False\"/>\r\n<TRE_Va" +
            "lue5 value =\"EmailAddress\" IsSpecialField =\"False\"/>\r\n<TRE_Value6 value =\"Contac" +
            "tPerson\" IsSpecialField =\"True\"/>\r\n</Building>\r\n<Object>\r\n<TRE_Value1 value =\"Ad" +
            "dress\" IsSpecialField =\"False\"/>\r\n<TRE_Value2 value =\"ZipCode\" IsSpecialField =\"Fals" +
            "e\"/>\r\n<TRE_Value3 value =\"City\" IsSpecialField =\"False\"/>\r\n<TRE_Value4 value =\"Ph" +
            "oneNumber\" IsSpecialField =\"False\"/>\r\n<TRE_Value5 value =\"EmailAddress\" IsSpecialFi" +
            "eld =\"False\"/>\r\n<TRE_Value6 value =\"ContactPerson\" IsSpecialField =\"True\"/>\r\n</Obj" +
            "ect>\r\n<Device>\r\n<TRE_Value2 value =\"Serial No.\" IsSpecialField =\"False\"/>\r\n<TRE" +
            "_Value3 value =\"Producer\" IsSpecialField =\"False\"/>\r\n<TRE_Value4 value =\"Model\" Is" +
            "SpecialField =\"False\"/>\r\n<TRE_Value5 value =\"Year of production\" IsSpecialField =\"F" +
            "alse\"/>\r\n<TRE_Value6 value =\"Class of protection\" IsSpecialField =\"True\"/>\r\n<TRE_" +
            "Value8 value =\"Cycle\" IsSpecialField =\"False\"/>\r\n<TRE_Value9 value =\"Nominal curre" +
            "nt\" IsSpecialField =\"False\"/>\r\n<TRE_Value10 value =\"Nominal voltage\" IsSpecialFiel" +
            "d =\"False\"/>\r\n<TRE_Value11 value =\"Nominal power\" IsSpecialField =\"False\"/>\r\n<TR" +
            "E_Value13 value =\"Description\" IsSpecialField =\"False\"/>\r\n<TRE_Value14 value =\"Desc" +
            "ription 1\" IsSpecialField =\"False\"/>\r\n<TRE_Value15 value =\"Description 2\" IsSpecial" +
            "Field =\"False\"/>\r\n<TRE_Value16 value =\"Description 3\" IsSpecialField =\"False\"/>\r\n<" +
            "TRE_Value17 value =\"SequenceId\" IsSpecialField =\"True\"/>\r\n</Device>\r\n</Settings>")]
        public string DataLink {
            get {
                return ((string)(this["DataLink"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<MdbImporter>\r\n    <POM_WO_SZBZ value=\"Fuse condition OK (only for I-pro" +
            "tection class)\" />\r\n    <POM_WO_SZBZ_6 value=\"Grounding wire\" />\r\n    <POM_WO_SZ" +
            "BZ_1 value=\"PE\" />\r\n    <POM_WO_OIEUBZ value=\"Housing and device elements\" />\r\n  " +
            "  <POM_WO_OIEUBZ_6 value=\"Fuses\" />\r\n    <POM_WO_OIEUBZ_1 value=\"Insulation elements" +
            "\" />\r\n    <POM_WO_SIBZ value=\"Insulation condition\" />\r\n    <POM_WO_SIBZ_6 value=\"" +
            "Polution\" />\r\n    <POM_WO_SIBZ_1 value=\"Housing\" />\r\n    <POM_WO_SPWOGBZ value=\"Con" +
            "dition of connectors, plugs and sockets\" />\r\n    <POM_WO_SPWOGBZ_6 value=\"Service s" +
            "ockets\" />\r\n    <POM_WO_SPWOGBZ_1 value=\"Power cable\" />\r\n    <POM_WO_IKOWPOT valu" +
            "e=\"Correct type marking\" />\r\n    <POM_WO_IKOWPOT_6 value=\"Test of voltage AC\" />\r\n " +
            "   <U_TYPE_AC value=\"Test of voltage DC\" />\r\n    <U_TYPE_DC value=\"Voltage in no-loa" +
            "d condition (Vdc)\" />\r\n    <U_TYPE_VDC value=\"There, a complete determination or. corr" +
            "ect designation\" />\r\n    <N1 value=\"VDE 0701:1\" />\r\n    <N2 value=\"VDE 0701:200\" />\r" +
            "\n    <N3 value=\"VDE 0701:240\" />\r\n    <N4 value=\"VDE 0701:260\" />\r\n    <N6 value=\"" +
            "IEC 62353\" />\r\n    <N5 value=\"VDE 0701-0702\" />\r\n    <N7 value=\"EN 60601\" />\r\n    <" +
            "N9 value=\"EN 61010\" />\r\n    <N10 value=\"EN 60335\" />\r\n    <N11 value=\"EN 60950\" />\r" +
            "\n    <N12 value=\"IEC 601.1 (British standard)\" />\r\n    <N13 value=\"PAT\" />\r\n    <N1" +
            "4 value=\"PAT\" />\r\n    <N15 value=\"EN 60974-4:2007\" />\r\n  </MdbImporter>")]
        public string MdbImporter {
            get {
                return ((string)(this["MdbImporter"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<AccessImporterViewModel>\r\n    <POM_WO_SZBZ value=\"Fuse condition OK (only for" +
            " I-protection class)\" />\r\n    <POM_WO_SZBZ_6 value=\"Grounding wire\" />\r\n    <POM_W" +
            "O_SZBZ_1 value=\"PE\" />\r\n    <POM_WO_OIEUBZ value=\"Housing and device elements\" />\r\n" +
            "    <POM_WO_OIEUBZ_6 value=\"Fuses\" />\r\n    <POM_WO_OIEUBZ_1 value=\"Insulation eleme" +
            "nts\" />\r\n    <POM_WO_SIBZ value=\"Insulation condition\" />\r\n    <POM_WO_SIBZ_6 value" +
            "=\"Polution\" />\r\n    <POM_WO_SIBZ_1 value=\"Housing\" />\r\n    <POM_WO_SPWOGBZ value=\"C" +
            "ondition of connectors, plugs and sockets\" />\r\n    <POM_WO_SPWOGBZ_6 value=\"Service" +
            " sockets\" />\r\n    <POM_WO_SPWOGBZ_1 value=\"Power cable\" />\r\n    <POM_WO_IKOWPOT value" +
            "=\"Correct type marking\" />\r\n    <POM_WO_IKOWPOT_6 value=\"Test of voltage AC\" />\r\n   " +
            " <U_TYPE_AC value=\"Test of voltage DC\" />\r\n    <U_TYPE_DC value=\"Voltage in no-load c" +
            "ondition (Vdc)\" />\r\n    <U_TYPE_VDC value=\"There, a complete determination or. correc" +
            "t designation\" />\r\n    <N1 value=\"VDE 0701:1\" />\r\n    <N2 value=\"VDE 0701:200\" />\r\n  " +
            "  <N3 value=\"VDE 0701:240\" />\r\n    <N4 value=\"VDE 0701:260\" />\r\n    <N6 value=\"IEC" +
            " 62353\" />\r\n    <N5 value=\"VDE 0701-0702\" />\r\n    <N7 value=\"EN 60601\" />\r\n    <N9 " +
            "value=\"EN 61010\" />\r\n    <N10 value=\"EN 60335\" />\r\n    <N11 value=\"EN 60950\" />\r\n  " +
            "  <N12 value=\"IEC 601.1 (British standard)\" />\r\n    <N13 value=\"PAT\" />\r\n    <N14 v" +
            "alue=\"PAT\" />\r\n    <N15 value=\"EN 60974-4:2007\" />\r\n  </AccessImporterViewModel>")]
        public string AccessImporterViewModel {
            get {
                return ((string)(this["AccessImporterViewModel"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LogoPath {
            get {
                return ((string)(this["LogoPath"]));
            }
            set {
                this["LogoPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PrintLogo {
            get {
                return ((bool)(this["PrintLogo"]));
            }
            set {
                this["PrintLogo"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowNavigatonTree {
            get {
                return ((bool)(this["ShowNavigatonTree"]));
            }
            set {
                this["ShowNavigatonTree"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OverallReportValue {
            get {
                return ((string)(this["OverallReportValue"]));
            }
            set {
                this["OverallReportValue"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DetailedReportValue {
            get {
                return ((string)(this["DetailedReportValue"]));
            }
            set {
                this["DetailedReportValue"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SummaryReportValue {
            get {
                return ((string)(this["SummaryReportValue"]));
            }
            set {
                this["SummaryReportValue"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PatReportValue {
            get {
                return ((string)(this["PatReportValue"]));
            }
            set {
                this["PatReportValue"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("14")]
        public int RetestOffset {
            get {
                return ((int)(this["RetestOffset"]));
            }
            set {
                this["RetestOffset"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MailerHost {
            get {
                return ((string)(this["MailerHost"]));
            }
            set {
                this["MailerHost"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MailerPort {
            get {
                return ((int)(this["MailerPort"]));
            }
            set {
                this["MailerPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MailerUserName {
            get {
                return ((string)(this["MailerUserName"]));
            }
            set {
                this["MailerUserName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MailerUserPassword {
            get {
                return ((string)(this["MailerUserPassword"]));
            }
            set {
                this["MailerUserPassword"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SendNotyficationToContactPerson {
            get {
                return ((bool)(this["SendNotyficationToContactPerson"]));
            }
            set {
                this["SendNotyficationToContactPerson"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SendToCustomer {
            get {
                return ((bool)(this["SendToCustomer"]));
            }
            set {
                this["SendToCustomer"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SendToUser {
            get {
                return ((bool)(this["SendToUser"]));
            }
            set {
                this["SendToUser"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeRequired {
            get {
                return ((bool)(this["UpgradeRequired"]));
            }
            set {
                this["UpgradeRequired"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ManualTestTitle {
            get {
                return ((string)(this["ManualTestTitle"]));
            }
            set {
                this["ManualTestTitle"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UpdateServer {
            get {
                return ((string)(this["UpdateServer"]));
            }
            set {
                this["UpdateServer"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"<Mapping>
<PL>
<NazwaKlienta IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""False"" FieldName=""Name""/>
<IDklienta IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""False"" FieldName=""Id""/>
<Id IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""Id""/>
<Nazwa  IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""Name""/>
<Adres IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""Address""/>
<Kodpocztowy  IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""Zipcode""/>
<Miasto IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""City""/>
<Telefon IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""PhoneNumber""/>
<Email IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""Email""/>
<Nrseryjny IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""SerialNo""/>
<Producent IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Producer""/>
<Model IsCustomerDescription="""" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""TypeModel""/>
<Rokprodukcji IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Yearofproduction""/>
<Klasabezpieczeństwa IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Classofprotection""/>
<Cykl IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""Cycle""/>
<Prądznamionowy IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Nominalcurrent""/>
<Napięcie IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Nominalvoltage""/>
<Moc IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Power""/>
<Opis IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description""/>
<Opis1 IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description1""/>
<Opis2 IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description2""/>
<Opis3 IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description3""/>
<Autoporcedura IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""SequenceId""/>
</PL>
<EN>
<CustomerName IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""False"" FieldName=""Name""/>
<CustomerId IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""False"" FieldName=""Id""/>
<Id IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""Id""/>
<Name  IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""Name""/>
<Address IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""Address""/>
<Zipcode  IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""Zipcode""/>
<City IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""City""/>
<Phone IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""PhoneNumber""/>
<Email IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""Email""/>
<Serialno IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""SerialNo""/>
<Producer IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Producer""/>
<Model IsCustomerDescription="""" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""TypeModel""/>
<Yearofproduction IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Yearofproduction""/>
<Protectionclass IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Classofprotection""/>
<Cycle IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""Cycle""/>
<Nominalcurrent IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Nominalcurrent""/>
<Nominalvoltage IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Nominalvoltage""/>
<Power IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Power""/>
<Description IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description""/>
<Description1 IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description1""/>
<Description2 IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description2""/>
<Description3 IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description3""/>
<Autotestcode IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""SequenceId""/>
</EN>
<NL>
<KlantNaam IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""False"" FieldName=""Name""/>
<KlantId IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""False"" FieldName=""Id""/>
<Id IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""Id""/>
<Naam  IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""Name""/>
<Adres IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""Address""/>
<Postcode  IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""Zipcode""/>
<Stad IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""City""/>
<Telefoon IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""PhoneNumber""/>
<Email IsCustomerDescription=""True"" IsDeviceDescription=""False"" IsAdditionalInfo =""True"" FieldName=""Email""/>
<Serienummer IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""SerialNo""/>
<Producent IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Producer""/>
<Model IsCustomerDescription="""" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""TypeModel""/>
<Productiejaar IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Yearofproduction""/>
<Veiligheidsklasse IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Classofprotection""/>
<Cyclus IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""Cycle""/>
<Nominalestroom IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Nominalcurrent""/>
<Spanning IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Nominalvoltage""/>
<Vermogen IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Power""/>
<Omschrijving IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description""/>
<Omschrijving1 IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description1""/>
<Omschrijving2 IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description2""/>
<Omschrijving3 IsCustomerDescription=""True"" IsDeviceDescription=""True"" IsAdditionalInfo =""True"" FieldName=""Description3""/>
<Autotestcode IsCustomerDescription=""False"" IsDeviceDescription=""True"" IsAdditionalInfo =""False"" FieldName=""SequenceId""/>
</NL>
</Mapping>")]
        public string Mappings {
            get {
                return ((string)(this["Mappings"]));
            }
        }
    }
}
