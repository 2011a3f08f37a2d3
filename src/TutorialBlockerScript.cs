/*
 * Plain data holders with no behavior: a serializable tutorial step record and a separate
 * type-and-index pair.
 */
using UnityEngine;
using System;

/// <summary>
/// Lets Unity serialize these public fields when the class is embedded in a serialized object.
/// </summary>
[Serializable]
public class TutorialBlockerScript
{
    public int boardX;
    public int boardY;
    public Side dragDirection;
    public Side arrowDirection;
    public TutorialBlockerEventType eventType;
    public string nForceTutorialMessageKey;
    public BlockerCameraType cameraType;
    public float delay;
}
public class TutorialBlockerData
{
    public TutorialBlockerType type;
    public int index;
}
