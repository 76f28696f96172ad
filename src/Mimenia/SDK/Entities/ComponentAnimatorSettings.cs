/*
 * Settings holding a list of animation states with a lookup by state index.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Plugins;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
public class ComponentAnimatorSettings : ComponentSettingsBase
{
  [SettingCategoryGlobal]
  public List<AnimState> States = new List<AnimState>();

  /// <summary>
  /// Returns the first state with a matching Index, or null when none matches; later duplicates are
  /// never returned.
  /// </summary>
  public AnimState? this[byte _index]
  {
    get
    {
      int index = this.States.FindIndex(t => t.Index == _index);
      return index < 0 ? new AnimState?() : new AnimState?(this.States[index]);
    }
  }
}
}
