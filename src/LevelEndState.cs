/// <summary>
/// How the last level ended; STATE_NONE when no level was played.
/// </summary>
public enum LevelEndState
{
    STATE_NONE,
    STATE_SUCCESS,
    STATE_FAILED,
    STATE_CANCELLED
}
