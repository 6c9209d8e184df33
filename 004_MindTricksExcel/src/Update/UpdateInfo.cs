/*
 * Record of one update check, stored as XML by UpdateCheckStore. String proxy properties carry
 * Version and DateTimeOffset, while the typed properties are marked XmlIgnore.
 */
using System;
using System.Xml.Serialization;

namespace Mind.Tricks.Excel.Update
{
  [Serializable]
  public class UpdateInfo
  {
    [XmlElement("Version")]
    public string VersionForXml
    {
      // Version must be set before serializing. A malformed string in the file makes the setter
      // throw.
      get => Version.ToString();
      set => Version = new Version(value);
    }

    [XmlIgnore]
    public Version Version { get; set; }

    public bool IsDeprecated { get; set; }

    [XmlElement("UpdateCheckTime")]
    public string UpdateCheckTimeForXml
    {
      // The offset and the seven fractional digits let Parse restore the same instant and offset.
      get => UpdateCheckTime.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz");
      set => UpdateCheckTime = DateTimeOffset.Parse(value);
    }

    [XmlIgnore]
    public DateTimeOffset UpdateCheckTime { get; set; }
  }
}
