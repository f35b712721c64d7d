/*
 * Loads an XML file when constructed and reads or writes element text by tag name, converting read
 * text to the requested type. Single-name lookups take the first matching element anywhere in the
 * document, while the path overload walks child names from the first UnitData element. Missing
 * nodes and failed conversions are logged and give default(T) instead of throwing. Edits stay in
 * memory until Save writes the document to a given path.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Operations.Logger;

namespace DorbeVex.Common.Xml
{
  public class XmlFile
  {
    protected XmlDocument xdoc;
    protected readonly ILog log;
    protected readonly string filePath = string.Empty;

    /// <summary>
    /// Leaves xdoc unset and filePath empty, so a subclass using this constructor assigns xdoc
    /// itself before any lookup.
    /// </summary>
    protected XmlFile(ILog log)
    {
      Guard.AgainstNull(log, "Log");
      this.log = log;
    }

    public XmlFile(string filePath, ILog log)
    {
      Guard.AgainstNullOrEmpty(filePath, "filePath");
      Guard.Against(!File.Exists(filePath)).With<FileNotFoundException>(string.Format("The file [{0}] could not be found.", filePath));
      Guard.AgainstNull(log, "Log");

      this.filePath = filePath;
      this.log = log;

      // A null XmlResolver stops Load from fetching external resources such as DTDs.
      this.xdoc = new XmlDocument { XmlResolver = null };
      xdoc.Load(filePath);
    }

    public virtual T GetValue<T>(string nodeName)
    {
      XmlNode node = xdoc.GetElementsByTagName(nodeName).Item(0);

      if (node == null)
      {
        log.Warn("The [{0}] node could not be found in XML document.", nodeName);
        return default(T);
      }

      try
      {
        // Uses the invariant culture for numbers and dates. A missing node and unconvertible text
        // both yield default(T), e.g. 0 for int.
        var result = (T)Convert.ChangeType((object)node.InnerText, typeof(T), CultureInfo.InvariantCulture);
        return result;
      }
      catch (Exception ex)
      {
        log.Error(ex, "Value [{0}] of XML node cannot be converted to [{1}] type.", node.InnerText, typeof(T).Name);
        return default(T);
      }
    }

    /// <summary>
    /// Each name is a direct child of the previous match, e.g. ("A", "B") reads UnitData/A/B.
    /// </summary>
    public virtual T GetValue<T>(params string[] nodesNames)
    {
      XmlNode node = xdoc.GetElementsByTagName("UnitData").Item(0);

      for (int i = 0; i < nodesNames.Length; i++)
      {
        XmlNode result = null;

        // If several children share the name, the loop keeps the last one.
        foreach (XmlNode child in node.ChildNodes.Cast<XmlNode>())
        {
          if (child.Name == nodesNames[i])
            result = child;
        }

        if (result == null)
        {
          log.Warn("The [{0}] node could not be found in XML document.", nodesNames[i]);
          return default(T);
        }

        node = result;
      }

      try
      {
        var result = (T)Convert.ChangeType((object)node.InnerText, typeof(T), CultureInfo.InvariantCulture);
        return result;
      }
      catch (Exception ex)
      {
        log.Error(ex, "Value [{0}] of XML node cannot be converted to [{1}] type.", node.InnerText, typeof(T).Name);
        return default(T);
      }
    }

    public virtual void SetValue(string nodeName, string value)
    {
      XmlNode node = xdoc.GetElementsByTagName(nodeName).Item(0);

      if (node == null)
      {
        log.Warn("The [{0}] node could not be found in XML document.", nodeName);
        return;
      }

      // Replaces all of the element's children with one text node.
      node.InnerText = value;
    }

    public virtual string FilePath => filePath;

    /// <summary>
    /// Does nothing when no document was loaded.
    /// </summary>
    public virtual void Save(string path)
    {
      if (xdoc != null)
        xdoc.Save(path);
    }
  }
}
