using UnityEngine;

/// <summary>
/// Holds the card last selected (a DealCard or a MemberCard), for the detail screens that read it back.
/// </summary>
public static class ObjectHolder
{
    public static MonoBehaviour Object { get; set; }
}
