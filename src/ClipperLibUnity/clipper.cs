/*
 * Holds a double-precision point that can be built from coordinates, from another DoublePoint or
 * from an IntPoint, plus PolyTree, the root PolyNode that keeps its own list m_AllPolys beside the
 * inherited child list. Clear empties both lists, Total counts m_AllPolys, and GetFirst returns
 * the first top-level child.
 */
using System.Collections.Generic;

namespace ClipperLibUnity
{
	public struct DoublePoint
	{
		public double X;
		public double Y;

		public DoublePoint(double x = 0, double y = 0)
		{
			this.X = x; this.Y = y;
		}

		public DoublePoint(DoublePoint dp)
		{
			this.X = dp.X; this.Y = dp.Y;
		}

		public DoublePoint(IntPoint ip)
		{
			this.X = ip.X; this.Y = ip.Y;
		}
	};

	//---------------------------------------------------------------------
	// PolyTree class
	//---------------------------------------------------------------------

	public sealed class PolyTree : PolyNode
	{
		internal List<PolyNode> m_AllPolys = new List<PolyNode> ();

		public PolyTree() {}
		~PolyTree()
		{
			Clear ();
		}

		public void Clear()
		{
			for (int i = 0; i < m_AllPolys.Count; i++) m_AllPolys [i] = null;
			m_AllPolys.Clear ();
			m_Childs.Clear ();
		}

		public PolyNode GetFirst()
		{
			// With no top-level children this returns null instead of indexing into an empty list.
			if (m_Childs.Count > 0)
				return m_Childs[0];
			else
				return null;
		}

		public int Total
		{
			get { return m_AllPolys.Count; }
		}
	}
}
