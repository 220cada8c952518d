/*
 * Keeps the proxy list in an XML file in the application's base folder: a Proxies root holding
 * Proxy elements with ID, Name and URL children. Each change loads the whole file through
 * getXMLfromFile, edits the document and saves all of it back. A missing or unparsable file is
 * replaced by a new one holding a single demo entry. Failures are absorbed: reads return null and
 * failed saves are skipped.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace IEProxySwitch
{
    class proxy
    {
        public String xmlfilename = "Proxy List.xml";

        public proxy() {

            if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + xmlfilename))
            {
                createNewFile();
            }
        }


       /// <summary>
       /// Writes a file holding only the demo entry, overwriting any existing file and its entries.
       /// </summary>
       public void createNewFile() {

            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(""
             + "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><!-- SN IE Proxy Switch -->\n"
                 + "<Proxies></Proxies>"
                 );
            XmlElement root = (XmlElement)xmldoc.SelectSingleNode("Proxies");
            XmlElement Proxy = xmldoc.CreateElement("Proxy");
            XmlElement id = xmldoc.CreateElement("ID");
            XmlElement name = xmldoc.CreateElement("Name");
            XmlElement url = xmldoc.CreateElement("URL");
            id.InnerText = general.getNEWpid();
            name.InnerText = "Demo Proxy";
            url.InnerText = "1.1.1.1:8080";
            Proxy.AppendChild(id);
            Proxy.AppendChild(name);
            Proxy.AppendChild(url);

            root.AppendChild(Proxy);

             // If this save fails, the later load in getXMLfromFile fails too, and it returns
             // null.
             try
            {
                xmldoc.Save(AppDomain.CurrentDomain.BaseDirectory + xmlfilename);
            }
             catch
             {

             }


        }



      /// <summary>
      /// Returns the loaded document; a file that cannot be parsed is recreated with the demo entry
      /// and the fresh file is returned.
      /// </summary>
      private XmlDocument getXMLfromFile() {

          if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + xmlfilename))
          {
              createNewFile();
          }

          XmlDocument xmldoc = new XmlDocument();
          // With no resolver, the load does not fetch external DTDs or entities.
          xmldoc.XmlResolver = null;
          try
          {
              xmldoc.Load(AppDomain.CurrentDomain.BaseDirectory + xmlfilename);
          }
          catch (Exception)
          {
              // The unreadable file is overwritten, so its entries are lost and only the demo
              // entry remains.
              try
              {
                  createNewFile();
                  xmldoc.Load(AppDomain.CurrentDomain.BaseDirectory + xmlfilename);
              }
              catch {
                  return null;
              }

          }
          return xmldoc;
      }



      /// <summary>
      /// Reads a list from any path; an unreadable file or an entry lacking URL or Name gives null.
      /// IDs stored in that file are ignored, and each entry gets a new one.
      /// </summary>
      public List<iProxy> getProxiesList(String fileName)
      {
          List<iProxy> pList = new List<iProxy>();
       

          XmlDocument xmldoc = new XmlDocument();
          xmldoc.XmlResolver = null;
          try
          {
              xmldoc.Load(fileName);
          }
          catch 
          {
              return null;
          }

          XmlNodeList xnodelist = null;
          try
          {
              xnodelist = xmldoc.SelectNodes("Proxies/Proxy");

              // Passing 500, 501 and so on gives each entry a different seed, e.g. letter seeds 22
              // apart, even when entries are read within one clock tick.
              int i = 500;

              foreach (XmlNode xn in xnodelist)
              {
                  pList.Add(new iProxy(xn.SelectSingleNode("URL").InnerText, xn.SelectSingleNode("Name").InnerText, general.getNEWpid(i)));
                  i++;
              }
          }
          catch
          {
              return null;

          }
          return pList;

      }

       /// <summary>
       /// Reads the stored list with the stored IDs. If an entry lacks URL, Name or ID, the file is
       /// reset to the demo entry, but the entries read before that one are still returned.
       /// </summary>
       public List<iProxy> getProxiesList()  
      {
          List<iProxy> pList = new List<iProxy>();
        
          XmlDocument xmldoc = getXMLfromFile();
          if (xmldoc == null)
          {
              return null;
          }
          XmlNodeList xnodelist = null;
          try
          {
              xnodelist = xmldoc.SelectNodes("Proxies/Proxy");

              foreach (XmlNode xn in xnodelist)
              {
                 
                  pList.Add(new iProxy(xn.SelectSingleNode("URL").InnerText, xn.SelectSingleNode("Name").InnerText, xn.SelectSingleNode("ID").InnerText));
              }
          }
          catch 
          {
              createNewFile();
            }
          return pList;
         
      }


      /// <summary>
      /// Removes the first entry whose ID matches, ignoring case and surrounding spaces. No match
      /// leaves the list unchanged, but the file is still rewritten.
      /// </summary>
      public void removeProxy(String id)
      {

          XmlDocument xmldoc = getXMLfromFile();
          if (xmldoc == null)
          {
              return;
          }

          try
          {
              XmlNodeList xnodelist = xmldoc.SelectNodes("Proxies/Proxy");
              foreach (XmlNode xn in xnodelist)
              {
                  if (xn.SelectSingleNode("ID").InnerText.Trim().ToLower() == id.Trim().ToLower())
                  {
                      xn.ParentNode.RemoveChild(xn);
                      break;

                  }
              }
          } catch
          {
              // An entry without an ID resets the file, but the save below then writes the loaded
              // document over that reset.
              createNewFile();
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
      /// Finds the entry by ID as removeProxy does and overwrites its Name and URL; the stored ID
      /// itself never changes.
      /// </summary>
      public void editProxy(iProxy prx)
      {

          XmlDocument xmldoc = getXMLfromFile();
          if (xmldoc == null)
          {
              return;
          }

          try
          {
              XmlNodeList xnodelist = xmldoc.SelectNodes("Proxies/Proxy");
              foreach (XmlNode xn in xnodelist)
              {
                  if (xn.SelectSingleNode("ID").InnerText.Trim().ToLower() == prx.id.Trim().ToLower())
                  {
                      xn.SelectSingleNode("Name").InnerText = prx.name;
                      xn.SelectSingleNode("URL").InnerText = prx.url;
                      break;

                  }
              }
          }
          catch
          {
              createNewFile();
          }
          try
          {
              xmldoc.Save(AppDomain.CurrentDomain.BaseDirectory + xmlfilename);
          }
          catch
          {
          
          }

      }


      public iProxy addNewProxyTOList(String url, String name)
      {
          iProxy p;
          // A blank name makes the URL double as the name, the same fallback iProxy's two-argument
          // constructor applies.
          if (name.Trim() == "") { p = new iProxy(url); }
          else { p = new iProxy(url, name); }

          XmlDocument xmldoc = new XmlDocument();

          try
          {
              
              // A file that cannot be parsed is reset by getXMLfromFile, and the proxy is added to
              // the fresh list.
              xmldoc = getXMLfromFile();
              // If getXMLfromFile returns null, this line throws and the catch recreates the file.
              // Save below then fails on the null document, so the returned proxy is not stored.
              XmlElement root = (XmlElement)xmldoc.SelectSingleNode("Proxies");
              XmlElement Proxy = xmldoc.CreateElement("Proxy");
           XmlElement id = xmldoc.CreateElement("ID");
              XmlElement nameElement = xmldoc.CreateElement("Name");
              XmlElement urlElement = xmldoc.CreateElement("URL");

              


              id.InnerText = p.id;
              nameElement.InnerText = p.name;
              urlElement.InnerText = p.url;
              Proxy.AppendChild(id);
              Proxy.AppendChild(nameElement);
              Proxy.AppendChild(urlElement);

              root.AppendChild(Proxy);

          }
          catch
          {
              createNewFile();
          }

          try
          {
       
              xmldoc.Save(AppDomain.CurrentDomain.BaseDirectory + xmlfilename);

          }
          catch
          {
             
          }  



           

          
          // p is returned whether or not the save succeeded.
          return p;
      }
    
    }
}
