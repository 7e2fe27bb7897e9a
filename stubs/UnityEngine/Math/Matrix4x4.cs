// Part of the stand-in for the Unity engine: Matrix4x4 (mRC = row R, column C; column vectors).
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Matrix4x4 also has Translate, Rotate, LookAt, Frustum, SetTRS, rotation, lossyScale
	/// and isIdentity; this stub has only the members below.
	/// </summary>
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
		{
			m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
			m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
			m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
			m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
		}

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		/// <summary>Element by index in column order: index = row + column * 4.</summary>
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		public Vector4 GetColumn(int i)
		{
			return new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]);
		}

		public Vector4 GetRow(int i)
		{
			return new Vector4(this[i, 0], this[i, 1], this[i, 2], this[i, 3]);
		}

		public void SetColumn(int i, Vector4 v)
		{
			this[0, i] = v.x;
			this[1, i] = v.y;
			this[2, i] = v.z;
			this[3, i] = v.w;
		}

		public void SetRow(int i, Vector4 v)
		{
			this[i, 0] = v.x;
			this[i, 1] = v.y;
			this[i, 2] = v.z;
			this[i, 3] = v.w;
		}

		/// <summary>Transforms a point, with the projective divide.</summary>
		public Vector3 MultiplyPoint(Vector3 p)
		{
			float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
			float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
			float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			w = 1f / w;
			return new Vector3(x * w, y * w, z * w);
		}

		/// <summary>Transforms a point by an affine matrix (bottom row ignored).</summary>
		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				m00 * p.x + m01 * p.y + m02 * p.z + m03,
				m10 * p.x + m11 * p.y + m12 * p.z + m13,
				m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		/// <summary>Transforms a direction (no translation).</summary>
		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 c0 = q * new Vector3(s.x, 0f, 0f);
			Vector3 c1 = q * new Vector3(0f, s.y, 0f);
			Vector3 c2 = q * new Vector3(0f, 0f, s.z);
			return new Matrix4x4(new Vector4(c0.x, c0.y, c0.z, 0f), new Vector4(c1.x, c1.y, c1.z, 0f), new Vector4(c2.x, c2.y, c2.z, 0f), new Vector4(pos.x, pos.y, pos.z, 1f));
		}

		public static Matrix4x4 Scale(Vector3 v)
		{
			Matrix4x4 m = identity;
			m.m00 = v.x;
			m.m11 = v.y;
			m.m22 = v.z;
			return m;
		}

		/// <summary>Perspective projection in the OpenGL convention (clip z from -1 at near to 1 at far, camera looking down -Z).</summary>
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = f / aspect;
			m.m11 = f;
			m.m22 = (zFar + zNear) / (zNear - zFar);
			m.m23 = 2f * zFar * zNear / (zNear - zFar);
			m.m32 = -1f;
			return m;
		}

		/// <summary>Orthographic projection in the OpenGL convention.</summary>
		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 m = identity;
			m.m00 = 2f / (right - left);
			m.m11 = 2f / (top - bottom);
			m.m22 = -2f / (zFar - zNear);
			m.m03 = -(right + left) / (right - left);
			m.m13 = -(top + bottom) / (top - bottom);
			m.m23 = -(zFar + zNear) / (zFar - zNear);
			return m;
		}

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 r = new Matrix4x4();
				for (int i = 0; i < 4; i++)
				{
					for (int j = 0; j < 4; j++)
					{
						r[i, j] = this[j, i];
					}
				}
				return r;
			}
		}

		public float determinant
		{
			get
			{
				float det;
				Invert(this, out det);
				return det;
			}
		}

		/// <summary>The inverse; the zero matrix when this one is singular.</summary>
		public Matrix4x4 inverse
		{
			get
			{
				float det;
				return Invert(this, out det);
			}
		}

		static Matrix4x4 Invert(Matrix4x4 m, out float det)
		{
			// Cofactor expansion on 2x2 sub-determinants.
			float s0 = m.m00 * m.m11 - m.m10 * m.m01;
			float s1 = m.m00 * m.m12 - m.m10 * m.m02;
			float s2 = m.m00 * m.m13 - m.m10 * m.m03;
			float s3 = m.m01 * m.m12 - m.m11 * m.m02;
			float s4 = m.m01 * m.m13 - m.m11 * m.m03;
			float s5 = m.m02 * m.m13 - m.m12 * m.m03;
			float c5 = m.m22 * m.m33 - m.m32 * m.m23;
			float c4 = m.m21 * m.m33 - m.m31 * m.m23;
			float c3 = m.m21 * m.m32 - m.m31 * m.m22;
			float c2 = m.m20 * m.m33 - m.m30 * m.m23;
			float c1 = m.m20 * m.m32 - m.m30 * m.m22;
			float c0 = m.m20 * m.m31 - m.m30 * m.m21;
			det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
			Matrix4x4 r = new Matrix4x4();
			if (det == 0f)
			{
				return r;
			}
			float inv = 1f / det;
			r.m00 = (m.m11 * c5 - m.m12 * c4 + m.m13 * c3) * inv;
			r.m01 = (-m.m01 * c5 + m.m02 * c4 - m.m03 * c3) * inv;
			r.m02 = (m.m31 * s5 - m.m32 * s4 + m.m33 * s3) * inv;
			r.m03 = (-m.m21 * s5 + m.m22 * s4 - m.m23 * s3) * inv;
			r.m10 = (-m.m10 * c5 + m.m12 * c2 - m.m13 * c1) * inv;
			r.m11 = (m.m00 * c5 - m.m02 * c2 + m.m03 * c1) * inv;
			r.m12 = (-m.m30 * s5 + m.m32 * s2 - m.m33 * s1) * inv;
			r.m13 = (m.m20 * s5 - m.m22 * s2 + m.m23 * s1) * inv;
			r.m20 = (m.m10 * c4 - m.m11 * c2 + m.m13 * c0) * inv;
			r.m21 = (-m.m00 * c4 + m.m01 * c2 - m.m03 * c0) * inv;
			r.m22 = (m.m30 * s4 - m.m31 * s2 + m.m33 * s0) * inv;
			r.m23 = (-m.m20 * s4 + m.m21 * s2 - m.m23 * s0) * inv;
			r.m30 = (-m.m10 * c3 + m.m11 * c1 - m.m12 * c0) * inv;
			r.m31 = (m.m00 * c3 - m.m01 * c1 + m.m02 * c0) * inv;
			r.m32 = (-m.m30 * s3 + m.m31 * s1 - m.m32 * s0) * inv;
			r.m33 = (m.m20 * s3 - m.m21 * s1 + m.m22 * s0) * inv;
			return r;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
				}
			}
			return r;
		}

		public static Vector4 operator *(Matrix4x4 m, Vector4 v)
		{
			return new Vector4(
				m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
				m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
		}

		/// <summary>
		/// Compares all sixteen elements exactly through Equals, whereas Unity compares the columns
		/// with Vector4's approximate ==, so matrices differing by rounding error are equal in
		/// Unity but not here.
		/// </summary>
		public static bool operator ==(Matrix4x4 a, Matrix4x4 b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(Matrix4x4 a, Matrix4x4 b)
		{
			return !a.Equals(b);
		}

		public bool Equals(Matrix4x4 other)
		{
			for (int i = 0; i < 16; i++)
			{
				if (!this[i].Equals(other[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object other)
		{
			return other is Matrix4x4 && Equals((Matrix4x4)other);
		}

		public override int GetHashCode()
		{
			return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
				m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
