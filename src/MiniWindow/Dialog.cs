/*
 * Paged dialog window: after the base open animation ends, each page stays for just over two
 * seconds before the next one is shown; after the last page the window fades out and destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MiniWindow
{
    public class Dialog : Window
    {
        private DialogParams m_DialogParams;
        private Text m_PageText;
        private int m_CurrentPage;

        private float m_DurationNextPage = 2f;
        float m_CurrentTimerPage = 0;

        public void Init(DialogParams dialogParams)
        {
            m_DialogParams = dialogParams;
            m_PageText = UITools.CreateLabel(transform,new Rect(80,-80,100,100),string.Empty,22);
            m_PageText.color = Color.black;
            // Init relies on Awake having built the description label, since RefreshPage writes
            // through the text setter.
            RefreshPage();
        }

        private void RefreshPage()
        {
            // With no texts the window shows nothing but still closes after one page period.
            if (m_DialogParams.Texts.Count > 0)
            {
                text =  LocalizationSystem.GetInstance().GetText(m_DialogParams.Texts[m_CurrentPage].Text);
                m_PageText.text = string.Format("{0}/{1}", m_CurrentPage + 1, m_DialogParams.Texts.Count);
			}
        }

        private void NextPage()
        {
            if (m_CurrentPage < m_DialogParams.Texts.Count - 1)
            {
                m_CurrentPage ++;
                RefreshPage();
            }
            else
            {
                m_AnimStateWindow = AnimState.Disappearance;
				// Resetting the progress to 0 makes the fade-out start from full size and opacity.
				m_CurrentDurationOpenWindow = 0;
            }
        }

        protected override void Update()
        {
            base.Update();
            AnimationController();
            PageController();
        }

        private void PageController()
        {
            if (m_AnimStateWindow == AnimState.None)
            {
                // The timer has to exceed 2 seconds before the page turns, so each page lasts just
                // over two seconds.
                if (m_CurrentTimerPage <= m_DurationNextPage)
                {
                    m_CurrentTimerPage += Time.deltaTime;
                }
                else
                {
                    m_CurrentTimerPage = 0;
                    NextPage();
                }
            }
        }
    }
}
