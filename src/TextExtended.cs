/*
 * Subclass of UnityEngine.UI.Text that adds no members of its own.
 */
using UnityEngine;

using UnityEngine.UI;

public class TextExtended : Text
{

}
