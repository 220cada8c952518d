using System;
using System.ComponentModel;
using System.IO;
using System.Xml;

namespace IEProxySwitch.settings
{
    /// <summary>
    /// Keeps the settings in an XML file in the program folder; every operation reloads the file
    /// and saves it whole. Each property's Description gives its path, default and type.
    /// </summary>
    public static class iProperties
    {
        public static String xmlfilename = "Settings.xml";

        /// <summary>
        /// Writes a fresh file holding every property with its default, replacing any existing one; a
        /// failed save is ignored.
        /// </summary>
        public static void createNewFile()
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.AppendChild(xmldoc.CreateXmlDeclaration("1.0", "UTF-8", "yes"));

            foreach (property p in Enum.GetValues(typeof(property)))
            {
                String[] desc = getDescription(p);
                getNode(xmldoc, desc[0]).InnerText = desc[1];
            }

            try
            {
                xmldoc.Save(AppDomain.CurrentDomain.BaseDirectory + xmlfilename);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Creates the file when it is missing; returns null when it cannot be parsed.
        /// </summary>
        public static XmlDocument getXMLfromFile()
        {
            if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + xmlfilename))
            {
                createNewFile();
            }

            XmlDocument xmldoc = new XmlDocument();
            // No resolver, so DTDs or external entities in the file are not fetched.
            xmldoc.XmlResolver = null;
            try
            {
                xmldoc.Load(AppDomain.CurrentDomain.BaseDirectory + xmlfilename);
            }
            catch
            {
                return null;
            }
            return xmldoc;
        }

        /// <summary>
        /// Returns the value typed by the Description's fourth part ("bool" gives bool, "int" gives
        /// int). A file that cannot be parsed, a missing node or a value that does not parse throws.
        /// </summary>
        public static object getProprty(property p)
        {
            String[] desc = getDescription(p);
            XmlDocument xmldoc = getXMLfromFile();
            if (xmldoc == null)
            {
                throw new XmlException("Settings file cannot be parsed");
            }

            XmlNode node = xmldoc.SelectSingleNode(desc[0]);
            if (node == null)
            {
                throw new XmlException("Setting not found: " + desc[0]);
            }

            if (desc[3] == "bool") return bool.Parse(node.InnerText);
            if (desc[3] == "int") return int.Parse(node.InnerText);
            return node.InnerText;
        }

        /// <summary>
        /// Stores the value at the property's path and saves the file; a file that cannot be parsed
        /// is recreated with the defaults first.
        /// </summary>
        public static void setProprty(property p, object value)
        {
            XmlDocument xmldoc = getXMLfromFile();
            if (xmldoc == null)
            {
                createNewFile();
                xmldoc = getXMLfromFile();
            }

            getNode(xmldoc, getDescription(p)[0]).InnerText = value.ToString();
            xmldoc.Save(AppDomain.CurrentDomain.BaseDirectory + xmlfilename);
        }

        /// <summary>
        /// Splits the Description into path, default, allowed values and type.
        /// </summary>
        private static String[] getDescription(property p)
        {
            DescriptionAttribute attr = (DescriptionAttribute)typeof(property).GetField(p.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false)[0];
            return attr.Description.Split(new String[] { "<>" }, StringSplitOptions.None);
        }

        /// <summary>
        /// Finds the node at path, creating the missing elements on the way.
        /// </summary>
        private static XmlNode getNode(XmlDocument xmldoc, String path)
        {
            XmlNode node = xmldoc;
            foreach (String name in path.Split('/'))
            {
                XmlNode child = node.SelectSingleNode(name);
                if (child == null)
                {
                    child = node.AppendChild(xmldoc.CreateElement(name));
                }
                node = child;
            }
            return node;
        }
    }
}
