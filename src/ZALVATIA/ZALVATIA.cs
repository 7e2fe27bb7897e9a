/*
 * Float and integer helpers for radian angles, clamping, wrapping, rounding and bit counting, plus
 * Vector3 and Matrix4x4 extensions and thin reflection wrappers. MakeAnglePolar and
 * MakeAngleBiPolar normalise angles, AngleDiff combines them into the shortest signed turn, and
 * InterpAngle steps along that turn. Most other members forward to UnityEngine.Mathf.
 */
using System;
using System.Reflection;
using UnityEngine;


namespace ZALVATIA
{
	public static class Math
	{
		public static readonly float PI = 3.14159265358979323846264338327950288419716939937510f;
		public static readonly float TWOPI = PI * 2.0f;
		public static readonly float HALFPI = PI * 0.5f;
		public static readonly float QUARTERPI = PI * 0.25f;
		public static readonly float EIGHTHPI = PI * 0.125f;
		
		/// <summary>
		/// Maps an angle into [-PI, PI); % keeps the sign of x, so a single TWOPI correction is
		/// enough. Example: 4 stays 4, which is at least PI, so about -2.283 is returned.
		/// </summary>
		public static float MakeAngleBiPolar(float x)
		{
			float ZalvatiaTwoPi = x % TWOPI;

			if (ZalvatiaTwoPi >= PI)
			{
				return ZalvatiaTwoPi - TWOPI;
			}
			else if (ZalvatiaTwoPi < -PI)
			{
				return ZalvatiaTwoPi + TWOPI;
			}

			return ZalvatiaTwoPi;
		}
		
		/// <summary>
		/// Maps into [0, TWOPI) by adding TWOPI to a negative remainder, so a negative exact
		/// multiple of TWOPI returns TWOPI, not 0.
		/// </summary>
		public static float MakeAnglePolar(float x)
		{
			float ZalvatiaTwoPi = x % TWOPI;

			if (x >= 0)
				return ZalvatiaTwoPi;
			else
				return ZalvatiaTwoPi + TWOPI;
		}

		/// <summary>
		/// Example: from 6.109 (350 degrees) to 0.1745 (10 degrees), the raw difference -5.934 is
		/// below -PI, so TWOPI is added, giving 0.349, a 20 degree turn.
		/// </summary>
		public static float AngleDiff(float AngleFrom, float AngleTo)
		{
			return MakeAngleBiPolar(MakeAnglePolar(AngleTo) - MakeAnglePolar(AngleFrom));
		}

		/// <summary>
		/// t = 0 yields AngleFrom and t = 1 yields AngleTo, both wrapped into [-PI, PI); a t
		/// outside 0 to 1 keeps turning past the ends.
		/// </summary>
		public static float InterpAngle(float AngleFrom, float AngleTo, float t)
		{
			return MakeAngleBiPolar(AngleDiff(AngleFrom, AngleTo) * t + AngleFrom);
		}
		
		public static float DegToRad(float Degrees)
		{
			return Degrees * (TWOPI / 360.0f);
		}
		
		public static float RadToDeg(float Radians)
		{
			return Radians * (360.0f / TWOPI);
		}
		
		public static float Atanf(float x)
		{
			return UnityEngine.Mathf.Atan(x);
		}
		
		public static float Atan2f(float y, float x)
		{
			return UnityEngine.Mathf.Atan2(y, x);
		}
	
		public static float Sqrtf(float x)
		{
			return UnityEngine.Mathf.Sqrt(x);
		}
		
		public static int Abs(int x)
		{
			return UnityEngine.Mathf.Abs(x);
		}
		
		public static float Abs(float x)
		{
			return UnityEngine.Mathf.Abs(x);
		}
		
		public static int Min(int x1, int x2)
		{
			return UnityEngine.Mathf.Min(x1, x2);
		}
		
		public static uint Min(uint x1, uint x2)
		{
			return x1 <= x2 ? x1 : x2;
		}
		
		public static float Min(float x1, float x2)
		{
			return UnityEngine.Mathf.Min(x1, x2);
		}
		
		public static int Max(int x1, int x2)
		{
			return UnityEngine.Mathf.Max(x1, x2);
		}
		
		public static uint Max(uint x1, uint x2)
		{
			return x1 >= x2 ? x1 : x2;
		}
		
		public static float Max(float x1, float x2)
		{
			return UnityEngine.Mathf.Max(x1, x2);
		}
		
		public static int Limit(int x, int Min, int Max)
		{
			return UnityEngine.Mathf.Clamp(x, Min, Max);
		}
		
		public static uint Limit(uint x, uint Min, uint Max)
		{
			// The local named UnityEngine hides the namespace here; x is raised to Min and then
			// capped at Max, so Max wins when Min exceeds Max.
			uint UnityEngine = Min >= x ? Min : x;
			
			return UnityEngine >= Max ? Max : UnityEngine;
		}
		
		public static float Limit(float x, float Min, float Max)
		{
			return UnityEngine.Mathf.Clamp(x, Min, Max);
		}
		
		public static int Mod(int x, int y)
		{
			return x % y;
		}
		
		public static uint Mod(uint x, uint y)
		{
			return x % y;
		}
		
		public static float Mod(float x, float y)
		{
			return x % y;
		}
		
		/// <summary>
		/// Returns a value in [Min, Max), adding the range when Mod gives a negative remainder:
		/// Wrap(-1, 0, 4) turns -1 into 3.
		/// </summary>
		public static int Wrap(int x, int Min, int Max)
		{
			if (Min >= Max)
			{	// range exhausted
				return (Min);
			}

			int range = Max - Min;
			int Remnant = Mod(x - Min, range);
			if (Remnant < 0)
				Remnant = Remnant + range;
			return (Remnant + Min);
		}
		
		public static float Round(float Num, int Precision)
		{
			// number check
			if (Num == float.MaxValue || Num == float.MinValue)
				return Num;
			
			// p becomes 10 to the power Precision; a Precision of zero or less leaves p at 1,
			// which rounds to a whole number.
			float p = 1;
		
			for (int i = 0; i < Precision; ++i)
				p *= 10;
			
			// The int cast truncates toward zero, so shifting by 0.5 first rounds halves away from
			// zero: Round(-1.25f, 1) gives -13 / 10 = -1.3.
			if (Num > 0)
			{
				Num = ((int)(Num * p + 0.5f)) / p;
			}
			else
			{
				Num = ((int)(Num * p - 0.5f)) / p;
			}
			return Num;
		}
		
		public static float Snap(float val, float interval)
		{
			if (interval > 0)
			{
				// Mathf.Round sends exact halves to the even multiple; Snap(7, 5) rounds 1.4 to 1
				// and returns 5.
				val = UnityEngine.Mathf.Round(val / interval) * interval;
			}

			return val;
		}

		/// <summary>
		/// Adds bits in parallel, per pair, then per nibble, then per byte; the multiply adds every
		/// byte count into the top byte, and the shift by 24 reads it out. Because + binds tighter
		/// than &amp;, the mask applies to the sum. For example, 11 gives 3 and -1 gives 32.
		/// </summary>
		public static int NumberOfBitsSet(int val)
		{
			val -= ((val >> 1) & 0x55555555);
			val = (val & 0x33333333) + ((val >> 2) & 0x33333333);
			return ((val + (val >> 4) & 0xF0F0F0F) * 0x1010101) >> 24;
		}

		// vector extensions
		public static float magnitudeXY(this Vector3 v)
		{
			// Vector3 is a struct, so zeroing one axis of this copy leaves the caller's vector
			// intact while measuring its projection onto the other two axes.
			Vector3 f3Mag = v;
			f3Mag.z = 0.0f;
			return f3Mag.magnitude;
		}
		
		public static float magnitudeXZ(this Vector3 v)
		{
			Vector3 f3Mag = v;
			f3Mag.y = 0.0f;
			return f3Mag.magnitude;
		}

		public static float magnitudeYZ(this Vector3 v)
		{
			Vector3 f3Mag = v;
			f3Mag.x = 0.0f;
			return f3Mag.magnitude;
		}
		
		public static float sqrMagnitudeXY(this Vector3 v)
		{
			Vector3 f3Mag = v;
			f3Mag.z = 0.0f;
			return f3Mag.sqrMagnitude;
		}
		
		public static float sqrMagnitudeXZ(this Vector3 v)
		{
			Vector3 f3Mag = v;
			f3Mag.y = 0.0f;
			return f3Mag.sqrMagnitude;
		}

		public static float sqrMagnitudeYZ(this Vector3 v)
		{
			Vector3 f3Mag = v;
			f3Mag.x = 0.0f;
			return f3Mag.sqrMagnitude;
		}
		
		public static float Truncate(this float val, int digits)
		{
			// Drops digits past the given place toward zero, working in double: Truncate(1.239f,
			// 2) goes 123.9, then 123, then 1.23.
			double pow = System.Math.Pow(10, digits);
			double ret = System.Math.Truncate(pow * val) / pow;
			return (float)ret;
		}
		
		public static bool IsApproximatelyIdentity(this Matrix4x4 matrix)
		{
			// Every element is rounded to five decimals and must equal 1 on the diagonal and 0
			// elsewhere, so differences under about 0.000005 still pass.
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					if (r == c)
					{
						if (Round(matrix[r, c], 5) != 1.0f)
						{
							return false;
						}
					}
					else
					{
						if (Round(matrix[r, c], 5) != 0.0f)
						{
							return false;
						}
					}
				}
			}
			return true;
		}
	}
}

public static class BririTecExtensions
{
	public static Type _BaseType(this Type _this)
	{
		return _this.BaseType;
	}
	
	public static bool _IsClass(this Type _this)
	{
		return _this.IsClass;
	}
	public static bool _IsEnum(this Type _this)
	{
		return _this.IsEnum;
	}
	public static bool _IsGenericType(this Type _this)
	{
		return _this.IsGenericType;
	}
	public static bool _ContainsGenericParameters(this Type _this)
	{
		return _this.ContainsGenericParameters;
	}
	public static bool _IsInterface(this Type _this)
	{
		return _this.IsInterface;
	}
	public static bool _IsPrimitive(this Type _this)
	{
		return _this.IsPrimitive;
	}
	public static bool _IsSealed(this Type _this)
	{
		return _this.IsSealed;
	}
	public static bool _IsValueType(this Type _this)
	{
		return _this.IsValueType;
	}
	
	public static object[] _GetCustomAttributes<T>(this Type _this, bool inherit) where T : Attribute
	{
		return _this.GetCustomAttributes(typeof(T), inherit);
	}
	
	public static object[] _GetCustomAttributes(this FieldInfo _this, bool inherit)
	{
		return _this.GetCustomAttributes(inherit);
	}
}

public static class BririTecExtensions_System_String
{
	public static int GetHashCodeMonoMethod(this string _this)
	{
		return _this.GetHashCode();
	}
}

namespace BririTec
{
	public static class Delegate
	{
		public static System.Delegate CreateDelegate(System.Type type, System.Reflection.MethodInfo method)
		{
			return System.Delegate.CreateDelegate(type, method);
		}
	}
}
