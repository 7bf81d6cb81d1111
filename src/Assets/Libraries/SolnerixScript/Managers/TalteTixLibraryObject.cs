// Marks an object inside a library scene and says how it comes into the project.
using System;
using UnityEngine;

public class TalteTixLibraryObject : MonoBehaviour
{
  public Guid ObjectId;
  public bool Editable;
  public bool Movable;
  public bool IsUI;
  public bool IsUIHeader;
}
