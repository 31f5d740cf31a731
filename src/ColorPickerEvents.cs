using UnityEngine;
using System;

// Some extra events that will pass in some additional values that are helpful for working with a color picker
[System.Serializable]
public class ColorChangedEvent : UnityEngine.Events.UnityEvent<Color> { }
/// <summary>
/// Lacks [Serializable], unlike ColorChangedEvent, so Unity will not show it in the Inspector.
/// </summary>
public class HSVChangedEvent : UnityEngine.Events.UnityEvent<float, float, float> { }
