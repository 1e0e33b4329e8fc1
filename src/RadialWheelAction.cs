/// <summary>
/// What a wheel slice does. None comes first, so unassigned slices in a new slice map do nothing.
/// </summary>
public enum RadialWheelAction
{
    None,
    PlayPause,
    Previous,
    Next,
    HalfTime,
    DoubleTime,
    Delay,
    Freezer,
    Looper,
    Verb,
    Wahhh,
    LPFHPF,
    Isolator,
    Vinyl,
    Cassette,
    RMX,
    Crusher,
    Flanger,
    Saturator
}
