/*
 * Builds a small progress bar in code on the GUI canvas and pins it each frame to the screen point
 * of a followed transform. Awake creates a background image and a slider image as children.
 * Setting value or calling SetFromAndProgress makes the bar fully opaque, starts its fade and
 * restarts a five-second lifetime. Update drains the shown fraction down toward the target, sizes
 * and shifts the slider to keep its left edge fixed, and destroys the bar once the followed
 * transform is gone, the target reaches zero, or the lifetime runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarTransparent : MonoBehaviour
{
    public Transform followTransform
    {
        set { m_FollowTransform = value; }
    }

    public Vector3 offsetPosition
    {
        set { m_OffsetPosition = value; }
    }

    public float value
    {
        set
        {
            m_Progress = value;
            m_CanvasGroup.alpha = 1.0f;
            m_DownAlpha = true;
            m_TimerToDestroy = 5.0f;
        }
    }

    private void Awake()
    {
        transform.SetParent(GUICanvasSoul.Instance.transform);

        m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();
        m_CanvasGroup.alpha = 0.6f;
        // Adding a RectTransform replaces the plain Transform. CreateImage parents to m_RectTrans,
        // so this must run before it.
        m_RectTrans = gameObject.AddComponent<RectTransform>();

        Image backGround = CreateImage();
        backGround.sprite = Resources.Load<Sprite>("Textures/Interface/bar_bg");
        backGround.rectTransform.sizeDelta = m_ProgressBarSize;

        m_SliderImg = CreateImage();
        m_SliderImg.sprite = Resources.Load<Sprite>("Textures/Interface/bar_slider");
        // The slider is created after the background, so it draws on top.
        m_SliderImg.color = new Color(0.69f, 0.26f, 0.26f, 1.0f);
        m_SliderImg.rectTransform.sizeDelta = m_ProgressBarSize;
        m_DefaultWidthSize = m_SliderImg.rectTransform.sizeDelta;
    }

    private Image CreateImage()
    {
        GameObject newObj = new GameObject("Image(ProgressBar)");
        Image newImage = newObj.AddComponent<Image>();

        RectTransform rect = newObj.GetComponent<RectTransform>();
        rect.SetParent(m_RectTrans);
        rect.localPosition = Vector3.zero;
        rect.localScale = Vector3.one;

        return newImage;
    }

    private void Update()
    {
        if (m_FollowTransform != null)
        {
            m_RectTrans.position = Camera.main.WorldToScreenPoint(m_FollowTransform.position + m_OffsetPosition);
        }
        else
        {
            Destroy(gameObject);
        }

        // Animates a decrease at 2 units per second, so a full bar drains in half a second. An
        // increase snaps at once.
        if (m_CurrentProgress > m_Progress)
        {
            m_CurrentProgress = Mathf.MoveTowards(m_CurrentProgress, m_Progress, Time.deltaTime * 2.0f);
        }
        else
        {
            m_CurrentProgress = m_Progress;

            // Once fully drained, clearing the follow target makes the next Update destroy the
            // bar.
            if (m_CurrentProgress == 0)
            {
                m_FollowTransform = null;
            }
        }

        m_SliderImg.rectTransform.sizeDelta = new Vector2(m_CurrentProgress * m_DefaultWidthSize.x, m_DefaultWidthSize.y);

        // A new Image's rect is centred on its parent, so a narrower slider must also shift left
        // by half the lost width. Example: width 40 at progress 0.25 gives width 10, lost 30, and
        // anchoredPosition x -15.
        float xOffset = (m_DefaultWidthSize.x - (m_CurrentProgress * m_DefaultWidthSize.x));

        m_SliderImg.rectTransform.anchoredPosition = new Vector2(-xOffset / 2.0f, 0);

        // Drops alpha by 0.5 per second from 1, so the bar is clear after 2 s, before the 5 s
        // lifetime ends.
        if (m_DownAlpha && m_CanvasGroup.alpha > 0)
            m_CanvasGroup.alpha -= Time.deltaTime / 2.0f;

        if (m_TimerToDestroy >= 0)
            m_TimerToDestroy -= Time.deltaTime;
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// Sets the starting fraction so the drain animates from `from`. If `from` is not above
    /// progress, Update snaps straight to progress.
    /// </summary>
    public void SetFromAndProgress(float from, float progress)
    {
        m_Progress = progress;
        m_CurrentProgress = from;
        m_CanvasGroup.alpha = 1.0f;

        m_DownAlpha = true;
        m_TimerToDestroy = 5.0f;
    }

    private CanvasGroup m_CanvasGroup;
    private RectTransform m_RectTrans;
    private Image m_SliderImg;
    private Transform m_FollowTransform;
    private Vector3 m_OffsetPosition;
    private Vector2 m_DefaultWidthSize;
    private bool m_DownAlpha;
    private float m_Progress = 1.0f;
    private float m_CurrentProgress = 1.0f;
    private float m_TimerToDestroy = 5.0f;
    private Vector2 m_ProgressBarSize = new Vector2(40, 5);
}
