/*
 * Groups three colours into one serializable value that Unity can store inside other objects.
 */
using UnityEngine;

[System.Serializable]
public class PlayerColors
{
    public Color color1;
    public Color color2;
    public Color color3;
}
