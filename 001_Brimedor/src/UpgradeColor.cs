using System;
using UnityEngine;
using Brimedor;
using Brimedor.Style;
using TrollsModel.Rules;

/// <summary>
/// A simple class to serialize a relationship between an upgrade type and a style
/// </summary>
[System.Serializable]
public class UpgradeColor
{
  [SerializeField]
  private UpgradeType type;

  [SerializeField]
  private ImageStyleSetting style;

  public UpgradeType Type
  {
    get
    {
      return type;
    }
    set
    {
      type = value;
    }
  }

  public ImageStyleSetting Style
  {
    get
    {
      return style;
    }
    set
    {
      style = value;
    }
  }
}
