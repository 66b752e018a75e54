/*
 * Base popup window that builds its own UI in Awake: a background image, a description label, a
 * header strip and a CanvasGroup, all parented to the game interface. Update keeps it at the
 * screen projection of either a world point or a moving transform, chosen by SetWorldPosition or
 * SetMoveTransform. AnimationController scales and fades the window in, then fades it out before
 * destroying it; it advances only when a subclass's Update calls it, as Dialog does.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiniWindow
{
    public class Window : MonoBehaviour
    {
        protected enum AnimState
        {
            None = 0,
            Appearance = 1,
            Disappearance = 2
        }

        protected CanvasGroup m_CanvasGroup;
        /// <summary>
        /// Starts in Appearance with progress 0, so a new window grows from zero size and opacity.
        /// </summary>
        protected AnimState m_AnimStateWindow = AnimState.Appearance;
        protected bool m_TranslateToAnchorPosition;

        protected Vector3 m_AnchorWorldPosition;
        protected bool m_IsMoveTransform;

        protected Transform m_MoveTransform;
        protected float m_CurrentDurationOpenWindow;
        Text m_DescriptionText;
        RectTransform m_RectTransform;
        float m_DurationOpenWindow = 0.2f;
        protected virtual void Awake()
        {
            // A new GameObject has only a plain Transform; adding a RectTransform replaces it so
            // that UI layout applies.
            m_RectTransform = gameObject.AddComponent<RectTransform>();
            m_RectTransform.localScale = Vector3.one;
            m_RectTransform.sizeDelta = new Vector2(160f,55f);
            m_RectTransform.SetParent(GUICanvasSoul.Instance.gameInterface.transform);

            Image background = gameObject.AddComponent<Image>();
            background.sprite = Resources.Load<Sprite>("Textures/Interface/popup_bg_48");
            m_DescriptionText = UITools.CreateLabel(m_RectTransform, new Rect(0, 0, 160, 100), string.Empty, 17);
            m_DescriptionText.font = Resources.Load<Font>("Fonts/Brandon_reg");
            m_DescriptionText.color = Color.white;

            Image head = UITools.CreateImage(transform, new Rect(0, 29f, 160, 5));
            head.sprite = Resources.Load<Sprite>("Textures/Interface/popup_head");
            m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();
            m_CanvasGroup.alpha = 1;
            transform.localScale = Vector2.one;

        }

        public string text
        {
            set
            {
                m_DescriptionText.text = value;
            }
        }

        protected virtual void Update()
        {
            if (m_TranslateToAnchorPosition)
            {
                transform.position =Camera.main.WorldToScreenPoint(m_AnchorWorldPosition);
            }
            else if (m_IsMoveTransform)
            {
                transform.position = Camera.main.WorldToScreenPoint(m_MoveTransform.position);
            }
        }

        public void SetWorldPosition(Vector3 position)
        {
            m_IsMoveTransform = false;
            m_TranslateToAnchorPosition = true;
            m_AnchorWorldPosition = position;
        }

        public void SetMoveTransform(Transform moveTrans)
        {
            m_IsMoveTransform = true;
            m_TranslateToAnchorPosition = false;
            m_MoveTransform = moveTrans;
        }

        protected void AnimationController()
        {
            switch (m_AnimStateWindow)
            {
                case AnimState.Appearance:
                    // Progress grows by deltaTime over 0.2 seconds: at 60 frames per second that
                    // is about 0.083 per frame, passing 0.9 on the eleventh frame and snapping to
                    // 1.
                    m_CurrentDurationOpenWindow += Time.deltaTime / m_DurationOpenWindow;

                    if (m_CurrentDurationOpenWindow > .9f)
                    {
                        m_CurrentDurationOpenWindow = 1;
                        m_AnimStateWindow = AnimState.None;
                    }

                    transform.localScale = new Vector2(m_CurrentDurationOpenWindow, m_CurrentDurationOpenWindow);
                    m_CanvasGroup.alpha = m_CurrentDurationOpenWindow;
                    break;


                case AnimState.Disappearance:
                    m_CurrentDurationOpenWindow += Time.deltaTime / m_DurationOpenWindow;
                    if (m_CurrentDurationOpenWindow > .9f)
                    {
                        m_CurrentDurationOpenWindow = 1;
                        // Destroy takes effect at the end of the frame, so the lines below still
                        // set scale and alpha to 0 for this frame.
                        Destroy(gameObject);
                    }
                    transform.localScale = new Vector2(1 - m_CurrentDurationOpenWindow, 1 - m_CurrentDurationOpenWindow);
                    m_CanvasGroup.alpha = 1 - m_CurrentDurationOpenWindow;
                    break;
            }
        }

        /// <summary>
        /// Closes at once, without the fade-out animation.
        /// </summary>
        public void StartClosing()
        {
            Destroy(gameObject);
        }
    }
}
