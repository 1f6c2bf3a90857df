/// <summary>
/// Side of a health owner; TYPE_NONE for none (e.g. a bullet that hit nothing with health).
/// </summary>
public enum HealthType
{
    TYPE_NONE,
    TYPE_FRIENDLY,
    TYPE_HOSTILE,
    TYPE_NEUTRAL
}
