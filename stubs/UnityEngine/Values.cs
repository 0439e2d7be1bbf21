// A stand-in for the Unity engine: not Unity. Here: vectors, rotations, colours, curves and maths.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float _x, float _y)
        {
            x = _x;
            y = _y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float _x, float _y, float _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 _a, Vector3 _b) => new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);

        public static Vector3 operator -(Vector3 _a, Vector3 _b) => new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);

        public static Vector3 operator *(Vector3 _vector, float _factor) => new Vector3(_vector.x * _factor, _vector.y * _factor, _vector.z * _factor);

        public static Vector3 operator /(Vector3 _vector, float _divisor) => new Vector3(_vector.x / _divisor, _vector.y / _divisor, _vector.z / _divisor);

        public static Vector3 Lerp(Vector3 _from, Vector3 _to, float _t) => _from + (_to - _from) * Mathf.Clamp(_t, 0, 1);

        public static float Distance(Vector3 _a, Vector3 _b) => (_a - _b).magnitude;

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float _x, float _y, float _z, float _w)
        {
            x = _x;
            y = _y;
            z = _z;
            w = _w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>
        /// Degrees about z, then x, then y, in Unity's order.
        /// </summary>
        public static Quaternion Euler(Vector3 _euler)
        {
            Vector3 half = _euler * (Mathf.Deg2Rad / 2);
            float cx = Mathf.Cos(half.x), sx = Mathf.Sin(half.x), cy = Mathf.Cos(half.y), sy = Mathf.Sin(half.y), cz = Mathf.Cos(half.z), sz = Mathf.Sin(half.z);
            return new Quaternion(cy * sx * cz + sy * cx * sz, sy * cx * cz - cy * sx * sz, cy * cx * sz - sy * sx * cz, cy * cx * cz + sy * sx * sz);
        }

        public static Quaternion Slerp(Quaternion _from, Quaternion _to, float _t)
        {
            _t = Mathf.Clamp(_t, 0, 1);
            float cosine = _from.x * _to.x + _from.y * _to.y + _from.z * _to.z + _from.w * _to.w;
            float sign = cosine < 0 ? -1 : 1;
            float angle = (float)Math.Acos(Math.Min(cosine * sign, 1));
            float a = 1 - _t, b = _t;
            if (angle > 1e-4f)
            {
                a = Mathf.Sin(a * angle) / Mathf.Sin(angle);
                b = Mathf.Sin(b * angle) / Mathf.Sin(angle);
            }
            b *= sign;
            return new Quaternion(a * _from.x + b * _to.x, a * _from.y + b * _to.y, a * _from.z + b * _to.z, a * _from.w + b * _to.w);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float _r, float _g, float _b, float _a = 1)
        {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }

        public static Color black => new Color(0, 0, 0);
        public static Color red => new Color(1, 0, 0);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public static Color blue => new Color(0, 0, 1);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180;

        public static float Sin(float _radians) => (float)Math.Sin(_radians);

        public static float Cos(float _radians) => (float)Math.Cos(_radians);

        public static float Atan2(float _y, float _x) => (float)Math.Atan2(_y, _x);

        public static float Clamp(float _value, float _min, float _max) => _value < _min ? _min : _value > _max ? _max : _value;

        /// <summary>
        /// Halves round to the even number, as in Unity.
        /// </summary>
        public static int RoundToInt(float _value) => (int)Math.Round(_value);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// Never returns _max here, because NextDouble stays below 1; Unity's float Range can
        /// return either bound.
        /// </summary>
        public static float Range(float _min, float _max) => _min + (float)random.NextDouble() * (_max - _min);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float _time, float _value)
        {
            time = _time;
            value = _value;
            inTangent = outTangent = 0;
        }
    }

    public class AnimationCurve
    {
        readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] _keys)
        {
            // Keeps the caller's array, so later changes to it change the curve, unlike Unity,
            // which copies the keys.
            keys = _keys;
        }

        /// <summary>
        /// A cubic Hermite between the two keys around the time, with their tangents; clamped outside the keys.
        /// </summary>
        public float Evaluate(float _time)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe from = keys[i - 1], to = keys[i];
                if (_time > from.time && _time < to.time)
                {
                    float span = to.time - from.time, t = (_time - from.time) / span, t2 = t * t, t3 = t2 * t;
                    return (2 * t3 - 3 * t2 + 1) * from.value + (t3 - 2 * t2 + t) * span * from.outTangent
                        + (3 * t2 - 2 * t3) * to.value + (t3 - t2) * span * to.inTangent;
                }
            }
            return _time <= keys[0].time ? keys[0].value : Array.FindLast(keys, k => k.time <= _time).value;
        }
    }
}
