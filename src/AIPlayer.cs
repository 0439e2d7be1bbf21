using UnityEngine;

/// <summary>
/// Target choice for the racers that the AI steers.
/// </summary>
public static class AIPlayer
{
    /// <summary>
    /// The checkpoint nearest ahead of the position in z, or null when none is ahead.
    /// </summary>
    public static CheckPoint GetTarget(Vector3 _position)
    {
        CheckPoint target = null;
        foreach (CheckPoint checkPoint in Object.FindObjectsOfType<CheckPoint>())
        {
            float z = checkPoint.transform.position.z;
            if (z > _position.z && (target == null || z < target.transform.position.z))
            {
                target = checkPoint;
            }
        }
        return target;
    }
}
