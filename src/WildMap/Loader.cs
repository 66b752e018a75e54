/*
 * On Start, instantiates the MapController prefab at the origin and makes it a child of m_Holder.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using WorldGeneration;

namespace WildMap{
	public class Loader : MonoBehaviour {
		
		public GameObject m_MapController;
		public GameObject m_Holder;
		
	    // Use this for initialization
	    void Start () {

			GameObject l_MapControllerObject = Instantiate(m_MapController, Vector3.zero, Quaternion.identity);
			// SetParent keeps the world position, so the instance stays at the origin after
			// reparenting.
			l_MapControllerObject.transform.SetParent(m_Holder.transform);
	    }
	    
	    // Update is called once per frame
	    void Update () {
			
	    }
	}
}
