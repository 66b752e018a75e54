/*
 * On Start, moves the ScrollRect content's pivot to its centre, then sets the content's anchored
 * position from the player's map position, so the view centres on him. Update does nothing.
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
			
			// The content moves by the centre (zero) less the player's map position, which brings him to the view's centre.
			m_ScrollRect.content.anchoredPosition = Vector2.zero - l_PlayerPos;
		}
	}
}
