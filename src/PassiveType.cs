/*
 * Gives a creature that never attacks on its own, on top of AIBase. Live only moves it, and its
 * state changes come from patrol timing, target loss and escape requests. Patrolling only requests
 * a path. OnPathComplete then starts ReachingTarget, which switches to Idle at the path end, and
 * Idling returns to Patrol after a pause. The CurrentState setter locks Escape and SpecialMoves
 * the same way CowardType does, and WaitReachedAndChangeState releases the lock by writing the
 * field directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class PassiveType : AIBase
{

    private Vector3 enemyDetectionPosition;
    public LayerMask mask;

    /// <summary>
    /// Runs the handler for each new state. Changes are ignored while in Escape or SpecialMoves and
    /// when the value is unchanged.
    /// </summary>
    public override StateList CurrentState
    {
        get
        {
            return currentState;
        }
        set
        {
            if (currentState != value &&
                currentState != StateList.Escape &&
                currentState != StateList.SpecialMoves)
            {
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
        mask = (1 << LayerMask.NameToLayer("Ground")) |
                (1 << LayerMask.NameToLayer("Player"));
        enemyDetectionPosition = enemyDetection.transform.position;
        attackRadius = Vector3.Distance(tr.position, enemyDetectionPosition) + 0.5f;
        // Sets the base thresholds for this type: runPlayerHP to 0.1 and runThisHP to 1.
        runPlayerHP = 0.1f;
        runThisHP = 1;
    }

    protected override void InGraph()
    {
        StartCoroutine("Live");
        CurrentState = StateList.Patrol;
    }

    public override void GetHit(Message message)
    {
        base.GetHit(message);
    }

    protected override void OnPreparingEscape()
    {
        CurrentState = StateList.Escape;
    }

    protected override void OnEscape()
    {
        // Without a target no escape path is started.
        if (target)
        {
            Vector3 awayFromPlayer = tr.position - target.position;
            seeker.StartPath(tr.position, tr.position + awayFromPlayer * UnityEngine.Random.Range(6, 10));
            // After fleeing, the creature rests instead of patrolling.
            StartCoroutine(WaitReachedAndChangeState(StateList.Idle));
        }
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

    IEnumerator WaitReachedAndChangeState(StateList state)
    {
        // First waits for TargetReached to clear on the new path, so a flag left over from the
        // last path doesn't end the wait at once.
        while (TargetReached)
        {
            yield return new WaitForEndOfFrame();
        }

        while (!TargetReached)
        {
            yield return new WaitForEndOfFrame();
        }
        // Clears the Escape lock by writing the field directly before the property applies the new
        // state.
        currentState = StateList.None;
        CurrentState = state;
    }

    public override void SearchPath()
    {
        if (target &&
            IsVisibleTarget(enemyDetection.transform,
                            target, mask) &&
            currentState != StateList.Escape &&
            currentState != StateList.SpecialMoves &&
            CurrentState == StateList.Hunting)
        {
            base.SearchPath();
        }
    }

    public override void AttackableTargetDetected(Transform targetTransform)
    {
        if (!targetsList.Contains(targetTransform))
        {
            // Newest target first, the same as CowardType. Detection alone does not change the
            // state.
            targetsList.AddFirst(targetTransform);
        }
        target = targetsList.First.Value;
    }

    public override void AttackableTargetLost(Transform targetTransform)
    {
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
            // With no targets left, it idles after the current path ends.
            StartCoroutine(WaitReachedAndChangeState(StateList.Idle));
        }
    }

    public override void OnPathComplete(Path _p)
    {
        base.OnPathComplete(_p);
        // The patrol walk is tracked from here, once the requested path exists, and not in
        // Patrolling.
        if (currentState == StateList.Patrol)
        {
            StartCoroutine(ReachingTarget());
        }
    }

    IEnumerator Patrolling()
    {
        if (IsEnabled && canMove)
        {
            // Only requests the path. ReachingTarget starts when the path completes.
            seeker.StartPath(GetFeetPosition(), GetRandomCoordinate(-10, 10));

        }
        yield return null;
    }

    IEnumerator ReachingTarget()
    {
        while (!TargetReached)
        {
            yield return new WaitForEndOfFrame();
        }
        // Moves to Idle only if nothing changed the state during the walk.
        if (currentState == StateList.Patrol)
        {
            CurrentState = StateList.Idle;
        }
    }

    IEnumerator Idling()
    {
        // 3 to 9 whole seconds, then patrol again if still idle.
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
                // Unlike the other types, Live does no target checks and only moves.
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
