// Stand-in for UnityEngine's maths and MonoBehaviour.
namespace UnityEngine;

public class MonoBehaviour { }
public struct Color(float r, float g, float b) { public static Color red => new(1, 0, 0); }
public struct Vector2(float x, float y) {
	public float x = x, y = y;
	public static Vector2 zero => new(0, 0);
	public float magnitude => MathF.Sqrt(x * x + y * y);
	public Vector2 normalized => magnitude > 1E-05f ? this / magnitude : zero;
	public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
	public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
	public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
	public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public override string ToString() => $"({x:0.0}, {y:0.0})";
}
public static class Mathf {
	public const float Deg2Rad = MathF.PI / 180;
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static float Clamp01(float v) => Math.Clamp(v, 0, 1);
	public static float Min(float a, float b) => Math.Min(a, b);
	public static float Max(float a, float b) => Math.Max(a, b);
	public static float Abs(float v) => Math.Abs(v);
	public static float Pow(float v, float p) => MathF.Pow(v, p);
	public static float Sin(float v) => MathF.Sin(v);
	public static float Cos(float v) => MathF.Cos(v);
	/// <summary>
	/// A difference of exactly 180 gives -180 here, while Unity gives 180.
	/// </summary>
	public static float DeltaAngle(float a, float b) => ((b - a) % 360 + 540) % 360 - 180;
}
public static class Random {
	/// <summary>
	/// Fixed seed 1 makes every run repeat the same sequence, unlike Unity's startup seeding.
	/// </summary>
	public static System.Random rng = new(1);
	public static float value => (float)rng.NextDouble();
	public static float Range(float a, float b) => a + (b - a) * value;
}
