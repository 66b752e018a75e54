using UnityEngine;
using System.Collections.Generic;
using WorldGeneration;

namespace WorldObjects
{
	/// <summary>
	/// Picks the creatures that start on a tile: each tile type lists creature prefab ids (EnvironmentPrefabs)
	/// with a chance in percent. The dice and the tile-local spots come from the tile position, so a tile
	/// always gets the same creatures.
	/// </summary>
	public class AnimalSeed
	{
		private struct Spawn
		{
			public string id;
			public int chance;

			public Spawn(string id, int chance)
			{
				this.id = id;
				this.chance = chance;
			}
		}

		// Creatures stay within this distance of the tile centre, like the tiles' own objects.
		private const int m_SpawnRadius = 20;

		private static readonly Dictionary<string, Spawn[]> m_Spawns = new Dictionary<string, Spawn[]>
		{
			{"WolfDen", new Spawn[] {new Spawn("Wolf", 100), new Spawn("Wolf", 100), new Spawn("Wolf", 50)}},
			{"Forest", new Spawn[] {new Spawn("Hare", 50), new Spawn("Deer", 30), new Spawn("Boar", 20), new Spawn("Wolf", 10)}},
			{"Meadow", new Spawn[] {new Spawn("Hare", 60), new Spawn("Hare", 30), new Spawn("Deer", 40)}},
			{"Rocks", new Spawn[] {new Spawn("Boar", 30)}},
		};

		private string m_TileId;
		private Vector2i m_TilePos;
		private uint m_State;

		public AnimalSeed(string tileId, Vector2i tilePos)
		{
			m_TileId = tileId;
			m_TilePos = tilePos;
		}

		public List<Creature> Generate()
		{
			List<Creature> l_Creatures = new List<Creature>();
			Spawn[] l_Spawns;
			if (!m_Spawns.TryGetValue(m_TileId, out l_Spawns))
				return l_Creatures;

			m_State = (uint)(m_TilePos.x * 73856093) ^ (uint)(m_TilePos.y * 19349663) ^ 0x9E3779B9u;
			for (int i = 0; i < l_Spawns.Length; i++)
			{
				if (Next(100) >= l_Spawns[i].chance)
					continue;

				Creature l_Creature = new Creature();
				l_Creature.id = l_Spawns[i].id;
				l_Creature.pos.m_Position = new Vector3(Next(2 * m_SpawnRadius + 1) - m_SpawnRadius, 0f, Next(2 * m_SpawnRadius + 1) - m_SpawnRadius);
				l_Creature.pos.m_Rotation = new Vector3(0f, Next(360), 0f);
				l_Creatures.Add(l_Creature);
			}
			return l_Creatures;
		}

		// A small linear congruential generator over the tile's state: 0 <= result < p_Max.
		private int Next(int p_Max)
		{
			m_State = m_State * 1664525u + 1013904223u;
			return (int)((m_State >> 8) % (uint)p_Max);
		}
	}
}
