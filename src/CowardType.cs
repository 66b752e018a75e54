/*
 * Gives a creature that runs from escapable targets and otherwise hunts, on top of AIBase. Its
 * CurrentState setter runs the matching On* handler on each change, but ignores all changes while
 * in Escape or SpecialMoves. The only way out is WaitReachedAndChangeState, which writes
 * currentState directly. Detection puts the newest target first and picks Escape or Hunting by
 * tag. Escaping repeatedly runs away until the targets list is empty, then returns to patrol. Live
 * turns the creature while attacking and keeps it hunting while it has a target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class CowardType : AIBase
{
    public override Transform target
    {
        get
        {
            return base.target;
        }
        set
        {
            // Clearing the target first tries to switch to Idle, which the setter ignores during
            // Escape or SpecialMoves.
            if (value == null)
            {
                CurrentState = StateList.Idle;
            }
            base.target = value;
        }
    }

    private Vector3 enemyDetectionPosition;
    public LayerMask mask;

    public override StateList CurrentState
    {
        get
        {
            return currentState;
        }
        set
        {
            // Escape and SpecialMoves are locked: for example, setting Patrol while escaping does
            // nothing. Repeated values are also ignored, so handlers run once per change.
            if (currentState != value &&
                currentState != StateList.Escape &&
                currentState != StateList.SpecialMoves)
            {
                // Stored before the switch so the handlers already see the new state.
                currentState = value;
                switch (currentState)
                {
                    case StateList.Attack:
                        OnPreparingAttack();
                        break;
                    case StateList.Escape:
                        OnEscape();
                        break;
                    case StateList.Hunting:
                        OnHunting();
                        break;
                    case StateList.Idle:
                        OnIdle();
                        break;
                    case StateList.Patrol:
                        OnPatrol();
                        break;
                    case StateList.None:
                        break;
                }
            }

        }
    }
    protected override void Start()
    {
        base.Start();
        // Same as the other types but also includes the Trap layer.
        mask = (1 << LayerMask.NameToLayer("Ground")) |
                (1 << LayerMask.NameToLayer("Player")) |
                (1 << LayerMask.NameToLayer("Trap"));

        enemyDetectionPosition = enemyDetection.transform.position;
        attackRadius = Vector3.Distance(tr.position, enemyDetectionPosition) + 0.5f;
    }

    public override void OnDie()
    {
        // Death here only plays the damage sound through the main sound.
        Logic.GetMainSound.PlaySound(MainSound.SoundType.Damage, false, false, false);
    }

    protected override void InGraph()
    {
        StartCoroutine("Live");
        CurrentState = StateList.Patrol;
    }

    protected override void OnIdle()
    {
        base.OnIdle();
        StartCoroutine(Idling());
    }
    protected override void OnPatrol()
    {
        StartCoroutine(Patrolling());
    }

    protected override void OnPreparingEscape()
    {
        // Escape is entered on every request, with no hit counting.
        CurrentState = StateList.Escape;
    }

    protected override void OnEscape()
    {
        StartCoroutine(Escaping());
    }

    /// <summary>
    /// Hunting needs no setup here. Movement comes from Live and SearchPath.
    /// </summary>
    protected override void OnHunting()
    {

    }

    IEnumerator WaitReachedAndChangeState(StateList state)
    {
        while (!TargetReached)
        {
            yield return new WaitForEndOfFrame();
        }
        // The direct field write is what releases the Escape lock before the new state is applied
        // through the property.
        currentState = StateList.None;
        CurrentState = state;
    }

    public override void SearchPath()
    {
        // Only targets whose tag is in AttackableTags are chased, and only while hunting.
        if (target && AttackableTags.Contains(target.tag))
        {
            if (currentState != StateList.Escape &&
                currentState != StateList.SpecialMoves)
            {
                if (CurrentState == StateList.Hunting)
                {
                    // Aims the path search at the target's current position.
                    targetDir = target.position;
                    base.SearchPath();
                }
            }
        }
    }

    public override void AttackableTargetDetected(Transform targetTransform)
    {
        if (!IsEnabled)
        {
            return;
        }
        if (!targetsList.Contains(targetTransform))
        {
            // Newest targets go first and become current, unlike AggressiveType, which appends.
            targetsList.AddFirst(targetTransform);
        }
        target = targetsList.First.Value;
        // The tag of the newly detected transform decides between fleeing and hunting, even if it
        // was already in the list.
        if (EscapableTags.Contains(targetTransform.tag))
        {
            OnPreparingEscape();
        }
        else
        {
            CurrentState = StateList.Hunting;
        }
    }

    public override void AttackableTargetLost(Transform targetTransform)
    {
        if (!IsEnabled)
        {
            return;
        }
        if (targetsList.Contains(targetTransform))
        {
            targetsList.Remove(targetTransform);
        }
        if (targetsList.Count > 0)
        {
            target = targetsList.First.Value;
        }
        else
        {
            target = null;
            // While escaping, Escaping returns to patrol by itself once the list is empty.
            if (currentState != StateList.Escape)
            {
                StartCoroutine(WaitReachedAndChangeState(StateList.Patrol));
            }
        }
    }

    IEnumerator Escaping()
    {
        // Each leg runs 6 to 9 times the current offset from the target. The loop repeats until
        // every target has been lost.
        while (targetsList.Count > 0)
        {
            Vector3 awayFromPlayer = tr.position - target.position;
            seeker.StartPath(tr.position, tr.position + awayFromPlayer * UnityEngine.Random.Range(6, 10));
            yield return StartCoroutine(ReachingTarget());
        }
        // The last leg is already finished, so this switches to Patrol almost at once.
        StartCoroutine(WaitReachedAndChangeState(StateList.Patrol));
    }

    IEnumerator Patrolling()
    {
        if (IsEnabled && canMove)
        {
            seeker.StartPath(GetFeetPosition(), GetRandomCoordinate(-10, 10));
            yield return StartCoroutine(ReachingTarget());

            if (currentState == StateList.Patrol)
            {
                CurrentState = StateList.Idle;
            }

        }
        yield return null;
    }

    IEnumerator ReachingTarget()
    {
        while (!TargetReached)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator Idling()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(3, 10));
        if (currentState == StateList.Idle)
        {
            CurrentState = StateList.Patrol;
        }
    }

    IEnumerator Live()
    {
        while (true)
        {

            if (IsEnabled)
            {
                if (currentState == StateList.SpecialMoves)
                {
                    yield return new WaitForEndOfFrame();
                    continue;
                }
                if (target && currentState != StateList.Escape)
                {
                    CheckDistToSkill();
                    if (currentState == StateList.Attack)
                    {
                        // Same yaw formula as in AggressiveType, with +180 when the target lies at
                        // lower z.
                        float angle = Mathf.Atan((target.position.x - tr.position.x) / (target.position.z - tr.position.z)) * Mathf.Rad2Deg;

                        if (target.position.z < tr.position.z)
                        {
                            angle += 180;
                        }

                        controlController.Rotation(angle);
                    }
                    // Reasserted every frame. The setter ignores it when the state is already
                    // Hunting, Escape or SpecialMoves.
                    CurrentState = StateList.Hunting;
                }
                if (canMove)
                {
                    Moving();
                }
            }
            else
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
