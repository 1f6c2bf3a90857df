using System;

/// <summary>
/// The objective at ChildIndex waits for the one at ParentIndex (indices into Mission.Objectives).
/// </summary>
[Serializable]
public class ObjectiveDependency
{
    public int ParentIndex;
    public int ChildIndex;
}
