/*
 * Floating UI label that stays 80 units above the player's screen position and destroys itself
 * after a delay; Show can be called again to replace the text and restart that delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
namespace MindClasses
{
    public class MindWindow : MonoBehaviour
    {
        private RectTransform m_RectTransform;

        private Text m_Text;

        private Transform m_Transform;


        private Transform m_PlayerTransform;
       

        void Awake()
        {
            m_Transform = transform;
            m_RectTransform = GetComponent<RectTransform>();
            // Parenting happens in Awake, before MindSystem's SetAsFirstSibling, which then orders
            // the window first under gameInterface.
            m_RectTransform.SetParent(GUICanvasSoul.Instance.gameInterface.transform);

            m_PlayerTransform = GUICanvasSoul.Instance.GUICanvasPlayerLogic.myTransform;

            m_Text = GetComponentInChildren<Text>();
             

            m_Transform.localScale = Vector3.one;
			SetPosition();
        }

        public void Show(MindWindowParams p_MindWindowParams, float p_Delay)
        {
            // Cancels the pending destroy from an earlier Show, so the new delay counts from now.
            StopAllCoroutines();
            m_Text.text = LocalizationSystem.GetInstance().GetText(p_MindWindowParams.text);
            m_Text.text = m_Text.text.ToUpper();
            StartCoroutine(ShowingText(p_Delay));
        }

        IEnumerator ShowingText(float p_Delay)
        {
            yield return new WaitForSeconds(p_Delay);
            Destroy(gameObject);
        }

        void Update()
        {
            SetPosition();
        }	

        void OnDestroy()
        {
            StopAllCoroutines();
        }

        void SetPosition()
        {
            Vector3 pos =
                Camera.main.WorldToScreenPoint(m_PlayerTransform.position);
			
            m_Transform.position = pos;
            // The offset is added in local space after the screen position is set, so it is
            // measured in parent units.
            m_Transform.localPosition = m_Transform.localPosition
                                        + (Vector3.up * 80);
        }
    }
}
