/*
 * Adds no members of its own, so all of its behaviour comes from TutorialAction.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Tutorial;
using UnityEngine;

public class TutorialActionPause : TutorialAction
{
}
