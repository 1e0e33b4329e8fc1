using UnityEngine;

/// <summary>
/// The RMX chorus itself runs in TimeEngineDSP (EnableChorus / DisableChorus).
/// </summary>
public class ChorusController : MonoBehaviour
{
}
