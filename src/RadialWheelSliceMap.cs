/*
 * Serializable list of actions by slice index, six by default.
 */
using UnityEngine;

[System.Serializable]
public class RadialWheelSliceMap
{
    public RadialWheelAction[] slices = new RadialWheelAction[6];
}
