// One object of the library: an addressable scene with its thumbnail, the project items made from its content and its UI objects.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;

namespace TalteTix
{
  public class DataAddressable : DataItem
  {
    public List<Guid> DataItems { get; set; }

    public List<DataObjectAddressableUI> AddressableUIs { get; set; }

    [XmlIgnore]
    public Texture2D Thumbnail;

    [XmlIgnore]
    public AsyncOperationHandle<SceneInstance> sceneHandle;

    public DataAddressable() : base()
    {
      DataItems = new List<Guid>();
      AddressableUIs = new List<DataObjectAddressableUI>();
    }

    public void Initialize(string name, Texture2D thumbnail)
    {
      Initialize();

      GetSettingName().Value = name;
      Thumbnail = thumbnail;
    }

    // The copy stands for the same library object, so that a restored one finds its group again
    public override DataItem Clone()
    {
      DataAddressable clone = base.Clone() as DataAddressable;

      clone.Id = Id;
      clone.Thumbnail = Thumbnail;

      return clone;
    }
  }
}
