// The library settings kept in Addressables.xml: the content catalogs found and the objects they offer.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TalteTix
{
  public class DataAddressables
  {
    public enum CatalogStatus
    {
      NotLoaded,
      Loaded,
      Error
    }

    public struct Catalog
    {
      public string name;
      public string path;
      public DateTime added;

      // A catalog is opened anew in each session
      [XmlIgnore]
      public CatalogStatus status;
    }

    public List<Catalog> Catalogs { get; set; }

    public List<DataAddressable> Contents { get; set; }

    public DataAddressables()
    {
      Catalogs = new List<Catalog>();
      Contents = new List<DataAddressable>();
    }
  }
}
