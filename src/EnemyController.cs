using UnityEngine;
using System.Collections;

public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// Цель врага
    /// </summary>
    public Transform Target;

    /// <summary>
    /// Компонента сравнивания на нахождения в определенной зоне
    /// </summary>
    private NavMeshAgent selfAgent;

    /// <summary>
    /// Перемещение происходит каждые несколько секунд. Интервал между обдумыванией
    /// </summary>
    private float brainFrequency = 0.5f;
	
	private float force = 15f;

    /// <summary>
    /// Вектор атаки
    /// </summary>
    private Vector3 attackVector = new Vector3();

	/// <summary>
	/// Use this for initialization
	/// </summary>
	private void Start ()
	{
		//заполнение компонент
		selfAgent = GetComponent<NavMeshAgent>();
		StartCoroutine("EnemyLogicCycle");
	}

    /// <summary>
    /// Сам мозг. Если цель определена в зоне видимости, бегать за ней до момента атаки
    /// </summary>
    private IEnumerator EnemyLogicCycle()
	{
		while (true)
		{
            Debug.Log("enemy" );
            if (Target)
            {

                if (Vector3.Distance(Target.position, transform.position) < 2f) Attack();
                else selfAgent.SetDestination(Target.position);
            }

			yield return new WaitForSeconds(brainFrequency);
		}
	}

    /// <summary>
    /// Атака существа. Происходит в момент достижения объекта
    /// </summary>
    private void Attack()
    {
        //определение вектора от существа до точки
        attackVector = Target.position - transform.position;
        attackVector = attackVector / attackVector.magnitude * force;
        attackVector.y = force;
        Target.SendMessage("GetDamage", attackVector);	
    }
}
