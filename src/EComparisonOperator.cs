/// <summary>
/// Operator of a boss action condition (see Comparison).
/// </summary>
public enum EComparisonOperator
{
    Equal,
    Greater,
    Less,
    GreaterOrEqual,
    LessOrEqual
}
