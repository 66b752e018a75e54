/*
 * Gives a creature that chases and attacks on top of AIBase. InGraph starts the per-frame Live
 * coroutine and sends the creature on patrol. Live compares the distance to targetDir with
 * attackRadius to pick Attack or Hunting, and turns the creature toward a Player target while
 * attacking. The On* handlers start the coroutine for each state: Patrolling and Idling alternate,
 * Attacking repeats attacks, and escape runs a path away from the target. The targets list keeps
 * the earliest detected target as the current one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class AggressiveType : AIBase
{
    /// <summary>
    /// Set true after each attack in Attacking and cleared attackRate seconds after the controller
    /// reports the attack ended.
    /// </summary>
    private bool isAttack;
    private Vector3 enemyDetectionPosition;
    [SerializeField]
    private string _weaponId;
    public string weaponId
    {
        get
        {
            return _weaponId;
        }
        set
        {
            _weaponId = value;
        }
    }
    public LayerMask mask;
    /// <summary>
    /// Counts OnPreparingEscape calls since the last reset. With mustRunHitsLimit at 3, the counts
    /// go 0 (escape), 1, 2, then reset to 0, so only every third call escapes.
    /// </summary>
    private int hitsAfterMustRun = 0;
    private int mustRunHitsLimit = 3;
    protected override void Start()
    {
        base.Start();
        // One bit per layer, so the visibility ray in SearchPath is stopped by ground and reaches
        // players.
        mask = (1 << LayerMask.NameToLayer("Ground")) |
                (1 << LayerMask.NameToLayer("Player"));

        enemyDetectionPosition = enemyDetection.transform.position;
        // Attack reach is the distance to the detection child plus 0.5. For a child 2 units away
        // this gives 2.5, which Live compares squared (6.25) against the distance to targetDir.
        attackRadius = Vector3.Distance(tr.position, enemyDetectionPosition) + 0.5f;
    }

    protected override void OnPreparingEscape()
    {
        base.OnPreparingEscape();
        if (hitsAfterMustRun == 0)
        {
            CurrentState = StateList.Escape;
        }
        hitsAfterMustRun++;
        if (hitsAfterMustRun == mustRunHitsLimit)
        {
            hitsAfterMustRun = 0;
        }
    }

    protected override void InGraph()
    {
        // Live keeps running only while IsEnabled is true, so it must be restarted here each time
        // the creature enters the graph.
        StartCoroutine("Live");
        CurrentState = StateList.Patrol;
    }

    protected override void OnAiDisabled()
    {
        base.OnAiDisabled();
        BackgroundSound.instance.StopBattleAmbient(gameObject.name);
    }

    protected override void OnPreparingAttack()
    {
        // Stops walking before Attacking starts firing attacks.
        controlController.SetSpeedIntensity(0f);
        StartCoroutine(Attacking());
    }
    public override void OnDie()
    {
        base.OnDie();
        BackgroundSound.instance.StopBattleAmbient(gameObject.name);
    }

    protected override void OnAttack()
    {
        // AttackEndDelegate is the controller's callback and starts the attackRate cooldown in
        // AttackDelay.
        controlController.Attack(AttackEndDelegate);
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

    protected override void OnHunting()
    {
        base.OnHunting();
    }

    protected override void OnEscape()
    {
        // Points from the target toward this creature.
        Vector3 awayFromPlayer = tr.position - target.position;
        // The integer overload of Random.Range returns 6 to 9, so a target 2 units west gives a
        // destination 12 to 18 units east.
        seeker.StartPath(tr.position, tr.position + awayFromPlayer * UnityEngine.Random.Range(6, 10));
        StartCoroutine(WaitReachedAndChangeState(StateList.Patrol));
    }

    IEnumerator WaitReachedAndChangeState(StateList state)
    {
        while (!TargetReached)
        {
            yield return new WaitForEndOfFrame();
        }
        // Writes the backing field directly, so the property assignment below always starts from
        // None, whatever the current state is.
        currentState = StateList.None;
        CurrentState = state;

        BackgroundSound.instance.StopBattleAmbient(gameObject.name);
    }

    public override void SearchPath()
    {
        // Repaths only toward a target visible through mask from the detection object, and only
        // while hunting outside Escape and SpecialMoves.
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

        // Duplicates are ignored. New targets go to the back, so the current target stays the
        // oldest one still in range.
        if (!targetsList.Contains(targetTransform))
        {
            targetsList.AddLast(targetTransform);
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
            // With no targets left, finishes the current path and then patrols.
            StartCoroutine(WaitReachedAndChangeState(StateList.Patrol));
        }
    }

    IEnumerator Live()
    {
        while (true)
        {
            if (IsEnabled)
            {
                // SpecialMoves pauses all decisions and movement until another state is set.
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
                        if (target.CompareTag("Player"))
                        {
                            // atan(dx/dz) gives the yaw from +z, but only in -90..90. A target
                            // behind (dz < 0) needs +180. For dx = 1, dz = -1: atan(-1) = -45,
                            // plus 180 gives 135°, facing +x and -z.
                            float angle = Mathf.Atan((target.position.x - tr.position.x) / (target.position.z - tr.position.z)) * Mathf.Rad2Deg;

                            if (target.position.z < tr.position.z)
                            {
                                angle += 180;
                            }

                            controlController.Rotation(angle);
                        }
                        else
                        {
                            // Only players are attacked. Any other target is dropped and the
                            // creature goes idle.
                            targetsList.Remove(target);
                            target = null;
                            CurrentState = StateList.Idle;
                            yield return new WaitForEndOfFrame();
                            continue;
                        }

                    }

                    Vector3 dist = targetDir - tr.position;
                    // Squared lengths avoid a square root. Within reach it attacks and skips
                    // movement this frame.
                    if (dist.sqrMagnitude <= attackRadius * attackRadius)
                    {
                        CurrentState = StateList.Attack;
                        yield return new WaitForEndOfFrame();
                        continue;
                    }
                    // Out of reach, it goes back to hunting and moves below.
                    CurrentState = StateList.Hunting;
                }
                if (canMove)
                {
                    Moving();
                }
            }
            else
            {
                // Leaving the loop ends Live. InGraph must start it again.
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator Patrolling()
    {
        if (IsEnabled && canMove)
        {
            // Walks to a random point from GetRandomCoordinate(-10, 10) and waits until the path
            // end is reached.
            seeker.StartPath(GetFeetPosition(), GetRandomCoordinate(-10, 10));
            yield return StartCoroutine(ReachingTarget());

            // The state may have changed during the walk, so it idles only if still patrolling.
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
        // The integer overload gives a pause of 3 to 9 whole seconds.
        yield return new WaitForSeconds(UnityEngine.Random.Range(3, 10));
        if (currentState == StateList.Idle)
        {
            CurrentState = StateList.Patrol;
        }
    }

    IEnumerator Attacking()
    {
        // Runs every frame while in Attack. controlController.CanAttack decides when the next
        // attack may begin.
        while (CurrentState == StateList.Attack)
        {
            if (controlController.CanAttack)
            {
                OnAttack();
                isAttack = true;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator AttackDelay()
    {
        yield return new WaitForSeconds(attackRate);
        isAttack = false;
    }
    void AttackEndDelegate()
    {
        StartCoroutine(AttackDelay());
    }
}
