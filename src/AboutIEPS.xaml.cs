using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;




namespace IEProxySwitch
{
    public partial class AboutIEPS : Window
    {

        /// <summary>
        /// Prefix for each fallback query, e.g. "ApplicationInfo/" + "Company" gives the XPath
        /// "ApplicationInfo/Company".
        /// </summary>
        private const string xPathRoot = "ApplicationInfo/";       
        /// <summary>
        /// Stays null until the resource is found, so ResourceXmlDocument retries the lookup on
        /// every access until then.
        /// </summary>
        private XmlDocument xmlDoc = null;

        public AboutIEPS()
        {
            // Must run first so the named text blocks exist and window resources can be resolved
            // by the calls below.
            InitializeComponent();

              String Ieps_version =   System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
             

              string companyName = this.CalculatePropertyValue<System.Reflection.AssemblyCompanyAttribute>("Company", xPathRoot + "Company");
              string description = this.CalculatePropertyValue<System.Reflection.AssemblyDescriptionAttribute>("Description", xPathRoot + "Description");
              string productName = this.CalculatePropertyValue<System.Reflection.AssemblyProductAttribute>("Product", xPathRoot + "Product");
              string copyrightName = this.CalculatePropertyValue<System.Reflection.AssemblyCopyrightAttribute>("Copyright", xPathRoot + "Copyright");

              lbProduct.Text = "Product Name: " + productName;
              lbVersion.Text = "Version - " + Ieps_version;
              lbCopyright.Text = copyrightName;
              tbDescription.Text = description;
              lbcompany.Text = companyName;

        }

        /// <summary>
        /// T is the attribute type, propertyName the property read from it by reflection, and
        /// xpathQuery the resource path used when that read gives an empty string.
        /// </summary>
        private string CalculatePropertyValue<T>(string propertyName, string xpathQuery)
        {     

            string propertyValue = string.Empty;
            object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);
            if (attributes.Length > 0)
            {
                // Only the first attribute of type T is used.
                T attrib = (T)attributes[0];

                System.Reflection.PropertyInfo theProperty = attrib.GetType().GetProperty(propertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

                if (theProperty != null)
                {
                    propertyValue = theProperty.GetValue(attributes[0], null) as string;
                }
            }

            // The fallback runs when no attribute of type T exists, when the property is missing,
            // or when its value is empty.
            if (propertyValue == string.Empty)
            {
                propertyValue = this.GetLogicalResourceString(xpathQuery);
            }

            return propertyValue;
        }

        protected virtual XmlDocument ResourceXmlDocument
        {
            get
            {
                if (this.xmlDoc == null)
                {
                    // TryFindResource yields null rather than throwing when no resource has that
                    // key.
                    XmlDataProvider provider = this.TryFindResource("aboutProvider") as XmlDataProvider;

                    if (provider != null)
                    {
                        this.xmlDoc = provider.Document;
                    }
                }

                return this.xmlDoc;
            }
        }


        protected virtual string GetLogicalResourceString(string xpathQuery)
        {
            string stringValue = string.Empty;

            XmlDocument configurationValues = this.ResourceXmlDocument;
            if (configurationValues != null)
            {
                XmlNode node = configurationValues.SelectSingleNode(xpathQuery);
                if (node != null)
                {
                    // An attribute node's text is its Value; for an element, InnerText joins the
                    // text of all its descendants.
                    if (node is XmlAttribute)
                    {
                        stringValue = node.Value;
                    }
                    else
                    {
                        stringValue = node.InnerText;
                    }
                }
            }

            // Empty when the resource is missing or the query matches nothing.
            return stringValue;
        }

        private void lbcompany_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            general.navigateToURLWebPage("http://vendor.example/");
        }


    }
}
