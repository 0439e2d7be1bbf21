using UnityEngine;

/// <summary>
/// Marks a checkpoint of the track. Its GameObject carries the tag "Checkpoint" and a collider, so a
/// racer that enters it is boosted.
/// </summary>
public class CheckPoint : MonoBehaviour
{
}
