/*
 * Asks MindSystem to show one configured thought when any collider enters this trigger; because
 * once is set, only the first successful show happens.
 */
using UnityEngine;
using MindClasses;
namespace Assets.Scripts
{
    public class MindShowTrigger : MonoBehaviour
    {
        [SerializeField] string m_MindId = string.Empty;
		
        public void OnTriggerEnter(Collider other)
        {
            Singleton<MindSystem>.GetInstance().ShowMind(m_MindId, true, 100, 4);
        }
    }
}
