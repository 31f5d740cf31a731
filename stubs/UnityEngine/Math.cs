// Stand-in for Unity's math value types (UnityEngine): Vector3, Quaternion, Color, ColorUtility and
// Mathf, with the members the scripts and the example call. They compute for real in Unity's
// documented conventions: left-handed, y up, z forward; Euler angles in degrees, turning z degrees
// about Z, then x about X, then y about Y.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float magnitude => (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z);
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        // Equal when closer than 1e-5, as in Unity.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).SqrMagnitude() < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && x == v.x && y == v.y && z == v.z;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);

        float SqrMagnitude() => x * x + y * y + z * z;
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            double half = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        /// <summary>The angle in degrees, from 0 to 180, of the turn that takes a to b.</summary>
        public static float Angle(Quaternion a, Quaternion b)
        {
            // Unity returns 0 when the absolute dot product of the two rotations is within 1e-6 of
            // 1, which covers turns below about 0.16 degrees. This stub computes those small
            // angles as they are.
            Quaternion r = Inverse(a) * b;
            double v = Math.Sqrt((double)r.x * r.x + (double)r.y * r.y + (double)r.z * r.z);
            return (float)(2.0 * Math.Atan2(v, Math.Abs((double)r.w)) * 180.0 / Math.PI);
        }

        /// <summary>Looks along forward, with upwards as near to up as it can be.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            if (f == Vector3.zero) return identity;
            Vector3 r = Vector3.Cross(upwards, f).normalized;
            if (r == Vector3.zero) r = Vector3.Cross(Math.Abs(f.x) < 0.9f ? Vector3.right : Vector3.forward, f).normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromAxes(r, u, f);
        }

        public Vector3 eulerAngles
        {
            get
            {
                // The rotation matrix of Euler(x, y, z) is Ry * Rx * Rz: its row 1, column 2 is
                // -sin x, and x is taken from it; y and z follow from the rest.
                double m02 = 2.0 * ((double)x * z + (double)w * y), m22 = 1.0 - 2.0 * ((double)x * x + (double)y * y);
                double m10 = 2.0 * ((double)x * y + (double)w * z), m11 = 1.0 - 2.0 * ((double)x * x + (double)z * z);
                double m12 = 2.0 * ((double)y * z - (double)w * x);
                double m00 = 1.0 - 2.0 * ((double)y * y + (double)z * z), m20 = 2.0 * ((double)x * z - (double)w * y);
                double ex = Math.Asin(Math.Clamp(-m12, -1.0, 1.0)), ey, ez;
                if (Math.Abs(m12) < 0.99999) { ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11); }
                else { ey = Math.Atan2(-m20, m00); ez = 0.0; }
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }

        // An angle in radians as degrees in [0, 360).
        static float Degrees(double radians)
        {
            double d = radians * 180.0 / Math.PI % 360.0;
            if (d < 0) d += 360.0;
            float f = (float)d;
            return f >= 360f ? 0f : f + 0f;
        }

        // The rotation whose matrix has the columns r, u and f.
        static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f)
        {
            double m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z;
            double trace = m00 + m11 + m22, s;
            if (trace > 0)
            {
                s = Math.Sqrt(trace + 1.0) * 2.0;
                return new Quaternion((float)((m21 - m12) / s), (float)((m02 - m20) / s), (float)((m10 - m01) / s), (float)(0.25 * s));
            }
            if (m00 > m11 && m00 > m22)
            {
                s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                return new Quaternion((float)(0.25 * s), (float)((m01 + m10) / s), (float)((m02 + m20) / s), (float)((m21 - m12) / s));
            }
            if (m11 > m22)
            {
                s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                return new Quaternion((float)((m01 + m10) / s), (float)(0.25 * s), (float)((m12 + m21) / s), (float)((m02 - m20) / s));
            }
            s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
            return new Quaternion((float)((m02 + m20) / s), (float)((m12 + m21) / s), (float)(0.25 * s), (float)((m10 - m01) / s));
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1f, 1f, 1f, 1f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        // Equal within a small epsilon, as in Unity.
        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object other) => other is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    }

    public static class ColorUtility
    {
        /// <summary>Reads "#RRGGBB" or "#RRGGBBAA".</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            // Only "#RRGGBB" and "#RRGGBBAA" are read here. Unity also accepts the short forms
            // "#RGB" and "#RGBA" and colour names such as "red"; this stub returns false for all
            // of these.
            if (htmlString == null || !htmlString.StartsWith("#") || (htmlString.Length != 7 && htmlString.Length != 9))
                return false;
            if (!uint.TryParse(htmlString.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint v))
                return false;
            if (htmlString.Length == 7) v = (v << 8) | 0xFF;
            color = new Color((v >> 24) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Abs(float f) => Math.Abs(f);
        // Halves go to the even number, as in Unity.
        public static float Round(float f) => (float)Math.Round(f);
    }
}
