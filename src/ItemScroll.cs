using UnityEngine;

/// <summary>
/// Direction in which ScrollGrid recycles a cell: DOWN moves a top cell to the bottom, UP a bottom
/// cell to the top.
/// </summary>
public enum ScrollDirection
{
    UP,
    DOWN
}

/// <summary>
/// Called for each cell that ScrollGrid recycles; onItemScroll's result decides whether it moves.
/// </summary>
public delegate bool ItemScroll(Transform item, ScrollDirection direction);
