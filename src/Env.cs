/*
 * Shared registry where MapCreator and IconsCreator store themselves in Awake, so the other map
 * scripts can find them.
 */
using UnityEngine;

using WildMap;

public class Env : Singleton<Env> {
	
	private MapCreator m_MapCreator;
	private IconsCreator m_IconCreator;
	
	public MapCreator mapCreator { 
		get { return m_MapCreator;}
		set { m_MapCreator = value;}
	}
	
	public IconsCreator iconsCreator { 
		get { return m_IconCreator;}
		set { m_IconCreator = value;}
	}
	
}
