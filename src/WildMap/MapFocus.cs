/*
 * On Start, moves the ScrollRect content's pivot to its centre, then sets the content's anchored
 * position from the player object's world position. Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WildMap{
	 public class MapFocus : MonoBehaviour {
		private ScrollRect m_ScrollRect;
		
		void Start () {
			
			m_ScrollRect = GetComponent<ScrollRect>();
			
			//moving content pivot to center
			m_ScrollRect.content.pivot = new Vector2(0.5f, 0.5f);
			
			SetMapPos();
			
		}
		
		void Update () {
		}

		private void SetMapPos() {
			AdapterWorldManager l_WorldManager = AdapterWorldManager.GetInstance();
			WorldGeneration.Vector2i l_CurrPos = l_WorldManager.playerCurrPos;
			

			
			Vector3 l_PlayerPosition = GUICanvasSoul.Instance.PlayerObject.transform.position;
			
			IconsCreator l_IconsCreator = Env.GetInstance().iconsCreator;
			
			Vector2 l_PlayerPos = l_IconsCreator.GetMapPosition(l_PlayerPosition);
			
			// The Vector3 is converted to a Vector2, which keeps x and y and drops z.
			m_ScrollRect.content.anchoredPosition = l_PlayerPosition;
		}
	}
}
