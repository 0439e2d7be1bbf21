/*
 * Spawns marker objects as children of this object's transform, in layouts chosen by subclasses. A
 * subclass's Generate works out each local position and hands it to GeneratePoint, which adds
 * optional jitter and creates either a copy of m_Instance or an empty object. Start removes every
 * existing child, and Clear and GeneratePoint both rely on the transform that Awake caches.
 */
using UnityEngine;

public abstract class PointGenerator : MonoBehaviour
{
    /// <summary>
    /// When set, GeneratePoint shifts x and z by up to m_Noise in either direction, leaving y
    /// unchanged.
    /// </summary>
    public bool m_HasNoise;
    public float m_Noise;
    public GameObject m_Instance;

    protected Transform m_Transform;

    protected virtual void Awake()
    {
        m_Transform = transform;
    }

    protected virtual void Start()
    {
        Clear();
    }

    public void Clear()
    {
        // Index 0 is taken each pass because DestroyImmediate removes the child at once, so the
        // count falls and the next child moves to the front.
        while (m_Transform.childCount > 0)
        {
            DestroyImmediate(m_Transform.GetChild(0).gameObject);
        }
    }

    public virtual void Generate()
    {
    }

    public void GeneratePoint( Vector3 _Position )
    {
        if (m_HasNoise)
        {
            _Position.x += Random.Range(-m_Noise, m_Noise);
            _Position.z += Random.Range(-m_Noise, m_Noise);
        }
        GameObject go;
        // A missing or destroyed prefab counts as false here, so a plain empty object is made
        // instead.
        if (m_Instance)
        {
            go = Instantiate(m_Instance);
        }
        else
        {
            go = new GameObject("Point");
        }
        Transform t = go.transform;
        t.SetParent(m_Transform);
        // Positions are local, so the layout moves and rotates with the generator.
        t.localPosition = _Position;
    }
}

public sealed class PointGeneratorCircle : PointGenerator
{
    public float m_Radius;
    public float m_PointOffset;
    public float m_LineOffset;
    public float m_HalfAngle;
    public Vector2 m_Direction;

    public override void Generate()
    {
        // Rings start one m_LineOffset out from the centre, not at it. The do-while builds at
        // least one ring, and m_Radius itself is excluded: an offset of 1 and a radius of 3 give
        // rings at 1 and 2.
        float lineRadius = m_LineOffset;
        do
        {
            // An arc is the radius times its angle, so neighbours lie m_PointOffset apart along the
            // ring. Example: radius 2 and m_PointOffset 1 give a step of 1/2 = 0.5 rad.
            float angleOffset = m_PointOffset / lineRadius;
            // The signed angle keeps a direction with negative y on its own side of x.
            float baseAngle = Mathf.Atan2(m_Direction.y, m_Direction.x);
            // The half-angle is in degrees; 180 spans the whole circle around m_Direction.
            float minAngle = baseAngle - (m_HalfAngle * Mathf.Deg2Rad);
            float maxAngle = baseAngle + (m_HalfAngle * Mathf.Deg2Rad);
            float angle = minAngle;
            // The first point sits exactly at minAngle. Points continue while the angle stays
            // below maxAngle, so a full circle puts no second point on top of the first.
            do
            {
                Vector3 position = Vector3.zero;
                position.x = Mathf.Cos(angle) * lineRadius;
                position.z = Mathf.Sin(angle) * lineRadius;
                GeneratePoint(position);
                angle += angleOffset;
            }
            while (angle < maxAngle);
            lineRadius += m_LineOffset;
        }
        while (lineRadius < m_Radius);
    }
}

public class PointGeneratorRectangle : PointGenerator
{
    public Vector2 m_Size;
    public float m_PointOffset;

    public override void Generate()
    {
        // Filling starts at the corner with the lowest x and z, working along x row by row.
        Vector3 position = Vector3.zero;
        position.x = -m_Size.x * 0.5f;
        position.z = -m_Size.y * 0.5f;
        do
        {
            GeneratePoint(position);
            position.x += m_PointOffset;
            // Reaching the far x edge wraps back to the next row, and the far edges never get
            // points. Size 2×2 with offset 1 gives (-1,-1), (0,-1), (-1,0) and (0,0), then z
            // reaches 1 and the loop stops.
            if (position.x >= m_Size.x * 0.5f)
            {
                position.x = -m_Size.x * 0.5f;
                position.z += m_PointOffset;
                if (position.z >= m_Size.y * 0.5f)
                {
                    break;
                }
            }
        }
        while (true);
    }
}
