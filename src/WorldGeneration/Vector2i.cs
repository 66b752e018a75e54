using UnityEngine;

namespace WorldGeneration
{
	/// <summary>
	/// An integer position on the tile grid. Built from floats it rounds to the nearest integer, so a rotated
	/// position such as 1.9999999 stays 2. Its text, "(x, y)", is part of world object and creature names.
	/// </summary>
	[System.Serializable]
	public struct Vector2i
	{
		public int x;
		public int y;

		public static Vector2i zero { get { return new Vector2i(0, 0); } }

		public Vector2i(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public Vector2i(float x, float y)
		{
			this.x = Mathf.RoundToInt(x);
			this.y = Mathf.RoundToInt(y);
		}

		public Vector2 ToVector2()
		{
			return new Vector2(x, y);
		}

		public static Vector2i operator +(Vector2i a, Vector2i b) { return new Vector2i(a.x + b.x, a.y + b.y); }
		public static Vector2i operator -(Vector2i a, Vector2i b) { return new Vector2i(a.x - b.x, a.y - b.y); }
		public static Vector2i operator *(Vector2i a, float k) { return new Vector2i(a.x * k, a.y * k); }
		public static bool operator ==(Vector2i a, Vector2i b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Vector2i a, Vector2i b) { return !(a == b); }

		public override bool Equals(object obj)
		{
			return obj is Vector2i && this == (Vector2i)obj;
		}

		public override int GetHashCode()
		{
			return x * 73856093 ^ y * 19349663;
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ")";
		}
	}
}
