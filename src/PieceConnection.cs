/// <summary>
/// Kind of one edge of a level piece. LevelGenerator.isConnectionMatch indexes a table by the value
/// and swaps entries 2 and 3, so there are exactly five values with MIDDLE_LEFT = 2 and
/// MIDDLE_RIGHT = 3.
/// </summary>
public enum PieceConnection
{
    CLOSED = 0,
    OPEN = 1,
    MIDDLE_LEFT = 2,
    MIDDLE_RIGHT = 3,
    ANY = 4
}
