using System;
using System.Xml;

namespace ZalraNia.Model.DatabaseEngine.Import
{
    /// <summary>
    /// Recognises spreadsheet headers by the Mappings setting: one section per language (PL, EN,
    /// NL), one element per header written without spaces, whose attributes tell whether the
    /// header describes a customer or a device, whether it is an additional field, and its field
    /// name.
    /// </summary>
    public class ColumnMappingEngine
    {
        private XmlNode _langMapping;

        /// <summary>
        /// The language is matched without regard to case ("en" selects EN); an unknown language
        /// recognises no header.
        /// </summary>
        public ColumnMappingEngine(string lang)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Properties.Settings.Default.Mappings);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (lang != null && string.Equals(node.Name, lang.Trim(), StringComparison.OrdinalIgnoreCase))
                    _langMapping = node;
            }
        }

        public bool IsCustomerDescription(string header, out bool selected, out string id)
        {
            return IsDescription(header, "IsCustomerDescription", out selected, out id);
        }

        public bool IsDeviceDescription(string header, out bool selected, out string id)
        {
            return IsDescription(header, "IsDeviceDescription", out selected, out id);
        }

        /// <summary>
        /// The header is compared without spaces and case, so "Customer name" finds CustomerName.
        /// selected is the IsAdditionalInfo flag and id the FieldName.
        /// </summary>
        private bool IsDescription(string header, string kind, out bool selected, out string id)
        {
            selected = false;
            id = string.Empty;
            if (_langMapping == null || string.IsNullOrEmpty(header))
                return false;

            string name = header.Replace(" ", "");
            foreach (XmlNode node in _langMapping.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element || !string.Equals(node.Name, name, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (!IsTrue(node, kind))
                    return false;
                selected = IsTrue(node, "IsAdditionalInfo");
                id = node.Attributes["FieldName"] != null ? node.Attributes["FieldName"].Value : string.Empty;
                return true;
            }
            return false;
        }

        private static bool IsTrue(XmlNode node, string attribute)
        {
            bool value;
            return node.Attributes[attribute] != null && bool.TryParse(node.Attributes[attribute].Value, out value) && value;
        }
    }
}
