using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools of inactive UnityPoolObjects, one stack per ID: PopOrCreate reuses an instance of the prefab's ID
/// or instantiates the prefab, and Push puts an instance back.
/// </summary>
public class UnityPoolManager : Singleton<UnityPoolManager>
{
	private Dictionary<string, Stack<UnityPoolObject>> m_Pools = new Dictionary<string, Stack<UnityPoolObject>>();

	public T PopOrCreate<T>(T p_Prefab) where T : UnityPoolObject
	{
		T l_Object = null;
		Stack<UnityPoolObject> l_Pool;
		if (m_Pools.TryGetValue(p_Prefab.ID, out l_Pool))
		{
			// Instances destroyed while waiting (e.g. with their scene) are skipped.
			while (l_Object == null && l_Pool.Count > 0)
				l_Object = l_Pool.Pop() as T;
		}

		if (l_Object == null)
		{
			l_Object = Object.Instantiate(p_Prefab);
			l_Object.ID = p_Prefab.ID;
		}

		l_Object.gameObject.SetActive(true);
		l_Object.Create();
		return l_Object;
	}

	public void Push(string p_Id, UnityPoolObject p_Object)
	{
		Stack<UnityPoolObject> l_Pool;
		if (!m_Pools.TryGetValue(p_Id, out l_Pool))
		{
			l_Pool = new Stack<UnityPoolObject>();
			m_Pools.Add(p_Id, l_Pool);
		}

		if (!p_Object.activeInPool)
			p_Object.gameObject.SetActive(false);
		l_Pool.Push(p_Object);
	}
}
