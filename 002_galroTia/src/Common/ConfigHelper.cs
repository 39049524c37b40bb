/*
 * Reads and writes small XML settings files kept in an xmldata folder next to the executable. Each
 * call loads the whole file, works on one element found by XPath and, for writes, saves the file
 * back. Key/value settings are add elements with key and value attributes under Settings; list
 * settings are Files children with a Path attribute under a named node. The two write methods
 * return 0 or -1 instead of throwing, while the read methods and ClearNodeSetting let load errors
 * propagate.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace galroTia.Common
{
    public class ConfigHelper
    {
        /// <summary>
        /// A name is turned into a path as this folder + name + ".xml"; "config" becomes
        /// &lt;startup&gt;\xmldata\config.xml.
        /// </summary>
        string xmlfolder = Application.StartupPath + "\\xmldata\\";
        /// <summary>
        /// 根据filename和key读取<add key="" value=""/>的value==============
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string ReadAppSetting(string filename, string key)
        {
            string xmlfilepath = xmlfolder + filename + ".xml";
            XmlDocument xmldoc = new XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities.
            xmldoc.XmlResolver = null;
            xmldoc.Load(xmlfilepath);
            XmlNode xn = xmldoc.DocumentElement;
            XmlElement xe = null;
            foreach (XmlNode item in xn.ChildNodes)
            {
                // The query starts with //, so it searches the whole document, not just item; the
                // loop only runs it once, so a root with no children gives null.
                xe = (XmlElement)item.SelectSingleNode("//Settings//add[@key='" + key + "']");
                break;
            }

            // A key with no add element returns "", just like a stored empty value.
            if (xe != null)
            {
                return xe.Attributes["value"].InnerText;
            }
            else
                return "";
        }
        /// <summary>
        ///  根据filename和key修改<add key="" value=""/>的value==============
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int WriteAppSetting(string filename, string key, string value)
        {
            try
            {
                string xmlfilepath = xmlfolder + filename + ".xml";
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(xmlfilepath);
                XmlNode xn = xmldoc.DocumentElement;
                XmlElement xe = null;
                foreach (XmlNode item in xn.ChildNodes)
                {
                    xe = (XmlElement)item.SelectSingleNode("//Settings//add[@key='" + key + "']");
                    break;
                }
                // An unknown key still saves the unchanged file and returns 0, so 0 does not prove
                // the key exists.
                if (xe != null)
                {
                    xe.Attributes["value"].InnerText = value;
                }
                xmldoc.Save(xmlfilepath);
                return 0;
            }
            catch (Exception)
            {
                // Any failure, including a missing file, is reported as -1.
                return -1;
            }
        }

        /// <summary>
        /// 根据filename和NODENAME读取节点NODENAME内部的内容
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="Nodename"></param>
        /// <returns></returns>
        public string ReadNodeSetting(string filename, string Nodename)
        {
            string RetStr = "";
            string xmlfilepath = xmlfolder + filename + ".xml";
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(xmlfilepath);
            XmlNode xn = xmldoc.DocumentElement;
            XmlElement xe = null;
            foreach (XmlNode item in xn.ChildNodes)
            {
                xe = (XmlElement)item.SelectSingleNode(string.Format("//{0}", Nodename));
                break;
            }

            if (xe != null)
            {
                if (xe.ChildNodes.Count > 0)
                {
                    // Path attributes are joined with '|' in document order; children with Path
                    // "a" and "b" give "a|b".
                    for (int i = 0; i < xe.ChildNodes.Count; i++)
                    {
                        if (i == 0)
                        {
                            RetStr = xe.ChildNodes[i].Attributes["Path"].InnerText;
                        }
                        else
                        {
                            RetStr = RetStr + "|" + xe.ChildNodes[i].Attributes["Path"].InnerText;
                        }
                    }
                    return RetStr;
                }
                else
                    return "";
            }
            else
                return "";
        }
        /// <summary>
        /// /根据filename和Nodename写节点Nodename内部的内容
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="Nodename"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public int WriteNodeSetting(string filename, string Nodename, string value)
        {
            try
            {
                // An empty value is refused with -1 before the file is opened.
                if (value != "")
                {
                    string xmlfilepath = xmlfolder + filename + ".xml";
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.XmlResolver = null;
                    xmldoc.Load(xmlfilepath);
                    XmlNode xn = xmldoc.DocumentElement;
                    XmlElement xe = null;
                    foreach (XmlNode item in xn.ChildNodes)
                    {
                        xe = (XmlElement)item.SelectSingleNode(string.Format("//{0}", Nodename));
                        // Each call appends a new Files element, so writing the same path twice
                        // stores it twice.
                        XmlElement nodes = xmldoc.CreateElement("Files");
                        XmlAttribute Path = xmldoc.CreateAttribute("Path");
                        Path.InnerText = value;
                        nodes.Attributes.Append(Path);
                        // If Nodename is not found, xe is null, this call throws, and the catch
                        // returns -1.
                        xe.AppendChild(nodes);
                        break;
                    }
                    
                    xmldoc.Save(xmlfilepath);
                    return 0;
                }
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// 根据filename和Nodename清空该节点里的内容
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="Nodename"></param>
        /// <returns></returns>
        public int ClearNodeSetting(string filename, string Nodename)
        {
            string xmlfilepath = xmlfolder + filename + ".xml";
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.Load(xmlfilepath);
            XmlNode xn = xmldoc.DocumentElement;
            XmlElement xe = null;
            foreach (XmlNode item in xn.ChildNodes)
            {
                xe = (XmlElement)item.SelectSingleNode(string.Format("//{0}", Nodename));
                break;
            }
            if (xe != null)
            {               
                // RemoveAll drops the node's attributes as well as its children.
                xe.RemoveAll();               
                xmldoc.Save(xmlfilepath);
                return 0;
            }
            // -1 means the node was not found, and nothing is saved.
            return -1;
        }
       

    }
}
