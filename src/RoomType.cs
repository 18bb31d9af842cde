/// <summary>
/// Names the kinds of room, each by the set of sides it opens onto.
/// </summary>
public enum RoomType
{
    NoExit,
    LeftRight,
    LeftRightBottom,
    LeftRightTop
}
