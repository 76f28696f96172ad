// Stand-in for the ClockStone Audio Toolkit's AudioController: plays nothing, records the audio ids asked for.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
    public static readonly List<string> Played = new List<string>();
    public static void Play(string audioID) => Played.Add(audioID);
    public static void Play(string audioID, Transform parentObj) => Played.Add(audioID);
}
