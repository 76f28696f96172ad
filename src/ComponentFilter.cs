/*
 * Holds a list of filter objects next to an array of GUI labels for them, runs in edit mode, and
 * gives the short name FLT and the full name Filter.
 */
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using UnityEngine;

[ExecuteInEditMode]
public class ComponentFilter : ComponentBase<ComponentFilterSettings, ComponentFilterData>
{
  public List<FilterBase> Filters = new List<FilterBase>();
  public GUIContent[] FilterNames = new GUIContent[0];

  public override string NameShort() => "FLT";

  public override string NameFull() => "Filter";

  private void OnEnable()
  {
  }
}
