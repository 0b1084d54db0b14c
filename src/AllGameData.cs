using System;

/// <summary>
/// An entry of HubManager's full game library; nothing in the project reads its contents yet.
/// </summary>
[Serializable]
public class AllGameData
{
}
