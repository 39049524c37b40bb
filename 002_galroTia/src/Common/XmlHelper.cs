/*
 * Builds and queries small XML messages and looks up download-error text. BuildXmlDoc creates a
 * root element from a format string and appends one child element per TelroliaXmlNode, turning its
 * TelroliaXmlAttribute entries into attributes. The Get methods scan a node list by element name,
 * and ReplaceInnerText edits children of a CMD_REQ root. Error_Config holds numeric error codes
 * and maps a code to its message by reading ERRORLIST.xml beside the executable on each call.
 */
namespace galroTia.Common;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Linq;
using System.IO;

public class XmlHelper
{
    public XmlHelper()
    {
    }

    #region 构造xml对象
    /// <summary>
    /// {0} is both the opening and the closing tag name, and {1} and {2} sit inside single-quoted
    /// attributes; the values go in unescaped, so a quote, '&lt;' or '&amp;' in them makes LoadXml
    /// throw.
    /// </summary>
    private static string xmlinit = "<?xml version='1.0' encoding='utf-8'?><{0} code='{1}'  index='{2}'></{0}>";
    public static XmlDocument BuildXmlDoc(string xmltype, string code, string index, List<TelroliaXmlNode> xmlnodes)
    {
        XmlDocument xd = new XmlDocument();
        xd.LoadXml(string.Format(xmlinit, xmltype, code, index));
        if (xmlnodes != null)
        {
            for (int i = 0; i < xmlnodes.Count; i++)
            {
                XmlElement elm = xd.CreateElement(xmlnodes[i].NodeName);
                // A text node escapes its content on output, so NodeValue may hold any characters,
                // unlike the root attribute values.
                XmlText xt = xd.CreateTextNode(xmlnodes[i].NodeValue);
                elm.AppendChild(xt);
                if (xmlnodes[i].NodeAtt != null)
                {
                    if (xmlnodes[i].NodeAtt.Count > 0)
                    {
                        for (int j = 0; j < xmlnodes[i].NodeAtt.Count; j++)
                        {
                            // Setting the same attribute name twice keeps the later value.
                            elm.SetAttribute(xmlnodes[i].NodeAtt[j].AttName, xmlnodes[i].NodeAtt[j].AttValue);
                        }
                    }
                }
                // The document's children are the declaration and then the root element, so
                // LastChild is the root.
                xd.LastChild.AppendChild(elm);
            }
        }
        return xd;
    }

    #endregion
    #region 修改指定节点的值
    public static string ReplaceInnerText(string xmldata, string nodename, string nodevalue)
    {
        XmlDocument xd = new XmlDocument();
        // With no resolver, LoadXml fetches no external DTD or entity.
        xd.XmlResolver = null;
        xd.LoadXml(xmldata);
        // Without a root element named CMD_REQ, nd is null and the loop throws
        // NullReferenceException.
        XmlNode nd = xd.SelectSingleNode("CMD_REQ");
        foreach (XmlNode tn in nd.ChildNodes)
        {
            // Only direct children are checked, and every child with that name is set, not just
            // the first.
            if (tn.Name == nodename)
            {
                tn.InnerText = nodevalue;
            }
        }
        // InnerXml returns the whole edited document, including the XML declaration if the input
        // had one.
        return xd.InnerXml;
    }
    #endregion
    #region
    public static Hashtable GetNodeTextTable(XmlNodeList mynodelist)
    {
        Hashtable ht = new Hashtable();
        if (mynodelist.Count > 0)
        {
            foreach (XmlNode tn in mynodelist)
            {
                // Hashtable.Add throws ArgumentException when two nodes share a name, so the list
                // must hold unique names.
                ht.Add(tn.Name, tn.InnerText);
            }
        }
        return ht;
    }
    #endregion
    #region
    public static string GetNodeText(XmlNodeList mynodelist, string nodekey)
    {
        string ns = string.Empty;
        if (mynodelist.Count > 0)
        {
            foreach (XmlNode tn in mynodelist)
            {
                // The first node with that name wins and its text is trimmed; a missing name or an
                // empty list gives an empty string.
                if (tn.Name == nodekey)
                {
                    ns = tn.InnerText.Trim();
                    Debug.WriteLine("key:" + nodekey + "---value:" + ns);
                    return ns;
                }
            }
        }
        return ns;
    }
    #endregion
    #region
    public static Boolean GetNodeAtt(XmlNodeList mynodelist, string nodekey)
    {
        Boolean ns = false;
        if (mynodelist.Count > 0)
        {
            foreach (XmlNode tn in mynodelist)
            {
                if (tn.Name == nodekey)
                {
                    // Reports whether the first node named nodekey carries any attribute; the
                    // result is also false when no such node is found.
                    ns = tn.Attributes.Count > 0;
                    return ns;
                }
            }
        }
        return ns;
    }
    #endregion
}
#region
/// <summary>
/// Xml 节点和属性类
/// </summary>
public class TelroliaXmlNode
{
    public TelroliaXmlNode(string tnodename, string tnodevalue, List<TelroliaXmlAttribute> tnodeatt)
    {
        _nodename = tnodename;
        _nodevalue = tnodevalue;
        _nodeatt = tnodeatt;
    }
    private string _nodename;
    public string NodeName
    {
        get { return _nodename; }
        set { _nodename = value; }
    }
    private string _nodevalue;
    public string NodeValue
    {
        get { return _nodevalue; }
        set { _nodevalue = value; }
    }
    private List<TelroliaXmlAttribute> _nodeatt;
    public List<TelroliaXmlAttribute> NodeAtt
    {
        get { return _nodeatt; }
        set { _nodeatt = value; }
    }
}
/// <summary>
/// 属性类
/// </summary>
public class TelroliaXmlAttribute
{
    public TelroliaXmlAttribute(string tname, string tvalue)
    {
        _attname = tname;
        _attvalue = tvalue;
    }
    private string _attname;
    public string AttName
    {
        get { return _attname; }
        set { _attname = value; }
    }
    private string _attvalue;
    public string AttValue
    {
        get { return _attvalue; }
        set { _attvalue = value; }
    }
}
#endregion
public class Error_Config
{
    public const int DLTASK_MOUNT_ERROR = 201;
    public const int DLTASK_GETURL_ERROR = 202;
    public const int DLTASK_OPENFILE_ERROR = 203;
    public const int DLTASK_CURL_NOTINIT = 204;
    public const int DLTASK_CONCAT_FAIL = 205;
    public const int DLTASK_RENAME_FAIL = 206;
    //----------------open curl error-------------------------
    public const int DLTAK_CURL_NOT_CONNECT = 7;
    public const int DLTAK_CURL_FILE_PARTIAL = 18;
    public const int DLTASK_CURLE_HTTP_RETURNED_ERROR = 22;
    public const int DLTASK_CURLE_WRITE_ERROR = 23;
    public const int DLTASK_CURLE_OPERATION_TIMEDOUT = 28;
    public const int DLTASK_CURLE_RANGE_ERROR = 33;
    public const int DLTASK_CURLE_TOO_MANY_REDIRECTS = 47;
    public const int DLTASK_CURLE_RECV_ERROR = 56;
    public const int DLTASK_CURLE_REMOTE_FILE_NOT_FOUND = 78;
    public static string GetDLTask_Error(int InputError)
    {
        try
        {
            // Any failure while reading the file, such as a missing ERRORLIST.xml or an element
            // without an id attribute, comes back as an empty string.
            return geterrorById(InputError);
        }
        catch (Exception ex)
        {
            return "";
        }
    }
    private static string geterrorById(int id)
    {
        string dbpaths;
        dbpaths = System.Windows.Forms.Application.StartupPath;
        // The file is loaded again on every lookup; nothing is cached.
        var ent = XDocument.Load(dbpaths + "\\xmldata\\" + "ERRORLIST" + ".xml");
        foreach (XElement xele in ent.Document.Root.Elements())
        {
            // Matching compares text, so id 202 matches id='202' but not id='0202'; the first
            // matching element's text is returned.
            if (xele.Attribute("id").Value == id.ToString())
            {
                Debug.WriteLine("xele.Value:" + xele.Value);
                return xele.Value;
            }
        }
        return "";
    }
}
