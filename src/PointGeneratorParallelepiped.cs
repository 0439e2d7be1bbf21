/*
 * Fills a box of m_Size centred on the origin with a grid of points spaced m_PointOffset apart, x
 * fastest, then y, then z.
 */
using UnityEngine;

/// <summary>
/// Generates points in a box shape.
/// </summary>
public class PointGeneratorParallelepiped : PointGenerator
{
    public Vector3 m_Size;
    public float m_PointOffset;
    
    public override void Generate()
    {
        Vector3 pos = Vector3.zero;
        
        // Starts half a spacing inside the lower corner: with size 4 and offset 1, x takes −1.5,
        // −0.5, 0.5 and 1.5. The offset must be positive or the loop never ends.
        pos.x = (-m_Size.x + m_PointOffset) * 0.5f;
        pos.y = (-m_Size.y + m_PointOffset) * 0.5f;
        pos.z = (-m_Size.z + m_PointOffset) * 0.5f;
        
        while (true)
        {
            GeneratePoint(pos);
            
            pos.x += m_PointOffset;
            if (pos.x >= m_Size.x * 0.5f)
            {
                pos.y += m_PointOffset;
                pos.x = (-m_Size.x + m_PointOffset) * 0.5f;
                
                if (pos.y >= m_Size.y * 0.5f)
                {
                    pos.z += m_PointOffset;
                    pos.y = (-m_Size.y + m_PointOffset) * 0.5f;
                    
                    if (pos.z >= m_Size.z * 0.5f)
                    {
                        break;
                    }
                }
            }
        }
    }
}
