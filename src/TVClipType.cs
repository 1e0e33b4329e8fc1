/// <summary>
/// What a TVClipProfile is used as: a location's base loop or one of its video events.
/// </summary>
public enum TVClipType
{
    BaseLoop,
    VideoEvent
}
