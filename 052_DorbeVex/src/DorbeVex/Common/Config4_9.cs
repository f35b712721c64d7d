using System;
using System.Collections.Specialized;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace DorbeVex.Common
{
  /// <summary>
  /// Persistent user settings used by the backup client versions 4.9 and up.
  /// </summary>
  [Serializable]
  [XmlRoot("Config")]
  public class Config4_9
  {
    /// <summary>
    /// Create a <see cref="Config4_9"/> with all default values.
    /// </summary>
    public Config4_9()
    {
      // XmlSerializer calls this constructor before reading, so elements missing from a file keep
      // these values.
      AutoLogin = false;
      SavePassword = false;
      Logins = new System.Collections.Specialized.StringCollection();
      Width = 200;
      LastLogin = string.Empty;
      Folders = false;
      HideTask = false;
      // Six default widths, the same as in Config4_8.
      Columns = new int[] { 45, 300, 95, 100, 350, 120 };
      IsMaximized = true;
      FormWidth = 0;
      FormHeight = 0;
      IsFirstLaunch = true;
      ShowWizard = true;
      RunBackupNow = true;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the client automatically tries to log in when started.
    /// </summary>
    public bool AutoLogin { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether to save the passwords of successful logins on disk.
    /// </summary>
    public bool SavePassword { get; set; }
    /// <summary>
    /// Gets or sets the list of the previously entered company names (ucn).
    /// </summary>
    public StringCollection Logins { get; set; }
    /// <summary>
    /// Gets or sets the width (in pixels) of the left panel. Do not remove this property, it's required for backwards compatibility!
    /// </summary>
    public int Width { get; set; }
    /// <summary>
    /// Gets or sets the last used company name (ucn) for login.
    /// </summary>
    public string LastLogin { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether to always show the folders tab by default.
    /// </summary>
    public bool Folders { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether to show the system tray notification icons.
    /// </summary>
    public bool HideTask { get; set; }
    /// <summary>
    /// Gets or sets the widths of file listview columns on the right panel.
    /// </summary>
    public int[] Columns { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether the form is maximized at load.
    /// </summary>
    public bool IsMaximized { get; set; }
    /// <summary>
    /// Gets or sets the width of the form at load.
    /// </summary>
    public int FormWidth { get; set; }
    /// <summary>
    /// Gets or sets the height of the form at load.
    /// </summary>
    public int FormHeight { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether this is the application's first execution.
    /// </summary>
    public bool IsFirstLaunch { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether to show the wizard after the next login.
    /// </summary>
    public bool ShowWizard { get; set; }
    /// <summary>
    /// Gets or sets a value indicating whether to run a backup after the first login.
    /// </summary>
    public bool RunBackupNow { get; set; }

    /// <summary>
    /// Saves an instance of <see cref="Config4_9"/> to disk using XML serialization. 
    /// </summary>
    /// <param name="fileName">File path to a physical file.</param>
    public void SaveToXmlFile(string fileName)
    {
      // FileMode.Create replaces an existing file or creates a new one.
      using (FileStream str = new FileStream(fileName, FileMode.Create))
      {
        // The root element is written as "Config" (from XmlRoot), not the class name. Readers must
        // expect that name.
        var xsr_user = new XmlSerializer(typeof(Config4_9));
        XmlSerializerNamespaces xsns_user = new XmlSerializerNamespaces();
        // An empty prefix mapped to an empty namespace keeps the xmlns:xsi and xmlns:xsd
        // attributes off the root.
        xsns_user.Add(string.Empty, string.Empty);


        // The writer is disposed before the stream, so its buffered output reaches the file first.
        using (XmlWriter writer = XmlWriter.Create(str, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
        {
          xsr_user.Serialize(writer, this, xsns_user);
        }
      }
    }
  }
}
