/*
 * Converts grid positions and Unity Vector3s to BSON objects and back; each To method reads the
 * keys its From counterpart writes, ints for grid positions and doubles for vectors.
 */
using UnityEngine;
using WorldGeneration;

namespace Bson
{
	/// <summary>
	/// The BSON forms of positions: {"x":int,"y":int} for tile positions and {"x","y","z"} doubles for world vectors.
	/// </summary>
	public static class BSONTemplates
	{
		public static Vector2i ToVector2i(BSONValue value)
		{
			return new Vector2i(value["x"].int32Value, value["y"].int32Value);
		}

		public static BSONObject FromVector2i(Vector2i vector)
		{
			BSONObject obj = new BSONObject();
			obj.Add("x", vector.x);
			obj.Add("y", vector.y);
			return obj;
		}

		public static Vector3 ToVector3(BSONValue value)
		{
			// Floats widen to double when written and narrow back exactly here, so a saved Vector3
			// returns unchanged.
			return new Vector3((float)value["x"].doubleValue, (float)value["y"].doubleValue, (float)value["z"].doubleValue);
		}

		public static BSONObject FromVector3(Vector3 vector)
		{
			BSONObject obj = new BSONObject();
			obj.Add("x", (double)vector.x);
			obj.Add("y", (double)vector.y);
			obj.Add("z", (double)vector.z);
			return obj;
		}
	}
}
