using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TalmeTia.Loaders;
using System.IO;
using TalmeTia.Common;

namespace TalmeTia.Elements
{
  [Serializable]
  public class Node
  {
    [System.ComponentModel.Browsable(false)]
    public Node Parent;

    [System.ComponentModel.Browsable(false)]
    public List<Node> Children;

    public Node()
    {
      this.Children = new List<Node>();
    }

    public virtual void SetDefaults()
    {
    }

    /// <summary>
    /// Clean up any allocated resources before unreferencing.
    /// </summary>
    public virtual void Dispose()
    {
    }

    /// <summary>
    /// Called when an object has been cloned.  Use this function to re-link any
    /// UIElements, layout policies, or anything else which should be unique per instance.
    /// </summary>
    public virtual void AfterClone()
    {
    }

    public virtual void Serialize(BinaryWriter writer)
    {
    }

    public virtual void Deserialize(BinaryReader reader)
    {
    }
  }
}
