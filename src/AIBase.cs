/*
 * Base for networked creature AI built on the A* AIPath mover: it holds the current state, tuning
 * thresholds and tag lists, and leaves each state's reaction to virtual hooks that subclasses
 * fill. The CurrentState setter dispatches every accepted change to its hook. Moving turns the
 * path velocity into a speed intensity for the creature controller and repaths to a random nearby
 * spot when stuck. GetHit plays a damage sound, reports to the creature manager and may start an
 * escape. A coroutine checks once per second whether the creature stands inside the grid graph and
 * switches the AI on or off.
 */
using System.Collections;
using Pathfinding;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moving also calls this Seeker directly to request a fresh random path.
/// </summary>
[RequireComponent(typeof(Seeker))]		
public class AIBase : AIPath {

    public enum StateList { Idle, Patrol, Hunting, Attack, Escape, SpecialMoves, None }

    /// <summary>
    /// GetHit considers escaping when this creature's health is at or below this fraction of its
    /// max and the attacker's is at or above runPlayerHP's fraction.
    /// </summary>
    public float runThisHP
    {
        get { return _runThisHP; }
        set { _runThisHP = value; }
    }
    public float runPlayerHP
    {
        get { return _runPlayerHP; }
        set { _runPlayerHP = value; }
    }
    /// <summary>
    /// Moving treats any velocity shorter than this as standing still.
    /// </summary>
    public float sleepVelocity
    {
        get { return _sleepVelocity; }
        set { _sleepVelocity = value; }
    }


    public float attackRate
    {
        get { return _attackRate; }
        set { _attackRate = value; }
    }
    public float attackRadius
    {
        get { return _attackRadius; }
        set { _attackRadius = value; }
    }

    /// <summary>
    /// Serialized, so a scene value of true makes the IsEnabled = false in Start count as a disable
    /// and call OnAiDisabled.
    /// </summary>
    [SerializeField]
    private bool isEnabled = false;

    private Stat health;
    /// <summary>
    /// Set by GetHit and cleared by OnIdle, so entering Idle right after a hit skips the idle
    /// sound.
    /// </summary>
    private bool beingHitted;
    protected System.Collections.Generic.LinkedList<Transform> targetsList = new System.Collections.Generic.LinkedList<Transform>();

    [SerializeField]
    protected System.Collections.Generic.List<string> EscapableTags = new System.Collections.Generic.List<string>();
    [SerializeField]
    protected System.Collections.Generic.List<string> AttackableTags = new System.Collections.Generic.List<string>();

    [SerializeField]
    protected StateList currentState;
    protected bool haveSpecial = false;
    /// <summary>
    /// Value from 0 to 1 that Moving computes and passes to the controller with each move.
    /// </summary>
    protected float speedIntensity = 0f;
    protected GridGraph graph;

    [SerializeField] protected EnemyDetection enemyDetection;

    protected CreatureLogic Logic;
    protected CreatureControlController controlController;

    public virtual StateList CurrentState
    {
        get { return currentState; }
        set
        {
            // Once the state is Escape or SpecialMoves this setter ignores every change, so
            // leaving those states needs a direct write to currentState.
            if (currentState!=value && currentState != StateList.Escape && currentState != StateList.SpecialMoves)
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
                    // None, and SpecialMoves, which has no case, change the state without calling
                    // any hook.
                    case StateList.None:
                        break;
                }
            }
        }
    }

    public bool IsEnabled
    {
        get
        {
            return this.isEnabled;
        }

        set {
			// Keeps the old value so InGraph and OnAiDisabled fire only on a real change, not on
			// repeated sets.
			bool preEnabled = this.isEnabled;
			this.isEnabled = value;
			// A dead creature stays disabled whatever value is assigned.
			if (Logic.IsDead) {
				this.isEnabled = false;
			}

			CreatureController.enabled = isEnabled;

			if(isEnabled && !preEnabled){
				InGraph();
			}

			if(!isEnabled && preEnabled){
				OnAiDisabled();
			}
        }
    }

    public CreatureControlController CreatureController
    {
        get
        {
            // Found on first use and cached; Moving and CheckinGraph read the field directly,
            // which Start fills by setting IsEnabled.
            if(!controlController)
                controlController = GetComponent<CreatureControlController>();
            return controlController;
        }
    }

    protected override void Start() {
        AttackableTags.Add("Player");
        enemyDetection.aiBase = this;
        // Logic must be set before IsEnabled is assigned, because the setter reads Logic.IsDead.
        Logic = GetComponent<CreatureLogic>();
        health = Logic.Stat.Health;

        graph = AstarPath.active.astarData.gridGraph;
        IsEnabled = false;
        base.Start();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The coroutine waits a second before its first check, so Start has assigned graph by
        // then; it stops when the component is disabled and restarts here.
        StartCoroutine(CheckinGraph());
    }


    public override void OnPathComplete(Path _p)
    {
        base.OnPathComplete(_p);
    }

    public override void OnTargetReached()
    {
    }

    // Called when an attack lands on this unit
    public virtual void GetHit(Message message)
    {
        beingHitted = true;
        // adding if just because not all prefabs has sounds
        if(!Logic.IsDead && Logic.GetMainSound != null)
        {
            Logic.GetMainSound.PlaySound(MainSound.SoundType.Damage);
        }

        if (CreatureManager.GetManager())
        {
            string creatureId = ((CreatureLogic)CreatureController.actorLogic).CreatureID;
            CreatureManager.GetManager().CreatureGetHit(creatureId, message);
        }


        Stat senderHealth = message.Sender.Stat.Health;
        
        
            
        // With max health 100 on both sides, own health 35 (≤ 40) and attacker health 70 (≥ 60)
        // call OnPreparingEscape; this only calls the hook and does not change CurrentState.
        if (health.Value <= health.MaxValue * runThisHP && senderHealth.Value >= senderHealth.MaxValue * runPlayerHP)
        {
            OnPreparingEscape();
        }
    }

    public virtual void AttackableTargetDetected(Transform targetTransform)
    {

    }

    public virtual void AttackableTargetLost(Transform targetTransform)
    {
    }

    protected virtual void InGraph()
    {
	}

    protected virtual void OnAiDisabled()
    {

    }

    protected virtual void OnPreparingAttack()
    {
    }

    protected virtual void OnAttack()
    {
    }

    protected virtual void OnPatrol()
    {
    }

    protected virtual void OnHunting()
    {
    }

    protected virtual void OnPreparingEscape()
    {
    }

    protected virtual void OnEscape()
    {
    }

    protected virtual void OnIdle()
    {
        

        // Random.value above 0.6 plays the idle sound on about 40% of idle entries.
        if (Logic && Logic.GetMainSound != null && !beingHitted)
        {
//            set the probability of playing idle sound
            if(UnityEngine.Random.value>0.6)
                Logic.GetMainSound.PlaySound(MainSound.SoundType.Idle);
        }
        beingHitted = false;
    }

    public virtual void OnDie()
    {
    }

    protected virtual void CheckDistToSkill()
    {
    }

    private float m_stayTimer = 0;
    private Vector3 m_lastPos = Vector3.zero;

    /// <summary>
    /// Offsets x and z separately, so the point lies in a square around the current position with y
    /// unchanged; -10 and 10 give a 20 by 20 square.
    /// </summary>
    protected Vector3 GetRandomCoordinate(float min, float max) {
        Vector3 offset = Vector3.zero;
        offset.x = UnityEngine.Random.Range(min, max);
        offset.z = UnityEngine.Random.Range(min, max);
        Vector3 point = transform.position;
        point += offset;
        return point;
    }

    private float _runThisHP = 0.4f;
    private float _runPlayerHP = 0.6f;
    private float _sleepVelocity = 0.4f;
    private float _attackRate = 1f;
    private float _attackRadius = 1f;

    protected void Moving()
    {
        Vector3 vel = CalculateVelocity(GetFeetPosition());
        RotateTowards(targetDirection);

        // Squared magnitudes avoid a square root: at a threshold of 0.4, a speed of 0.3 gives 0.09
        // < 0.16 and the creature stops.
        if (vel.sqrMagnitude < sleepVelocity * sleepVelocity)
        {
            vel = Vector3.zero;
            speedIntensity = 0;
        }

        if (vel != Vector3.zero)
        {
            switch (currentState)
            {
                case StateList.Idle:
                case StateList.Attack:
                    speedIntensity = 0;
                    break;
                case StateList.Patrol:
                    speedIntensity = 0.5f;
                    break;
                case StateList.Hunting:
                case StateList.Escape:
                case StateList.None:
                    // Inside this branch vel is never zero, so intensity only rises, by 4 per
                    // second, reaching 1 after 0.25 s; SpecialMoves matches no case and keeps the
                    // previous value.
                    speedIntensity = Mathf.Clamp01(speedIntensity + Time.deltaTime * ((vel.magnitude != 0) ? 4 : -4));
                    break;
            }
        }
        else
        {
            speedIntensity = 0;
        }
        // random path in stay
        m_lastPos = tr.position;
        controlController.Move(vel, speedIntensity);
        if (currentState == StateList.Patrol || currentState == StateList.Escape)
        {
            
            // Position is sampled just before Move and compared just after, so the timer grows
            // only on frames when Move leaves the transform in place; after more than 0.5 s of
            // that, a new path to a random point within 10 units is requested.
            if (m_lastPos == tr.position)
            {
                m_stayTimer += Time.deltaTime;
                if (m_stayTimer > 0.5f)
                {
                    m_stayTimer = 0;
                    // next target
                    seeker.StartPath(GetFeetPosition(), GetRandomCoordinate(-10f, 10));
                }
            }
            else
            {
                m_stayTimer = 0;
            }
        }
        else
        {
            // Other states clear the timer, so time spent in them never counts toward a repath.
            m_stayTimer = 0;
        }
    }

    protected bool IsVisibleTarget(Transform from, Transform target, LayerMask mask)
    {
        bool visible = false;
        Vector3 dir = target.position - from.position;
        Ray ray = new Ray(from.position, dir);
        RaycastHit hit;

        // Casts at most 100 units; only the first collider hit on the mask counts.
        if (Physics.Raycast(ray, out hit, 100, mask))
        {
            if (hit.collider.transform == target || hit.collider.transform.IsChildOf(target))
            {
                // On success the hit point is also stored in targetDir, so this check changes the
                // movement target.
                targetDir = hit.point;
                visible = true;
            }
        }
        return visible;
    }

    private IEnumerator CheckinGraph()
    {
        yield return new WaitForSeconds(1);

        if (graph != null)
        {

            CreatureLogic creatureLogic = (CreatureLogic)CreatureController.actorLogic;
            while (true)
            {
                if (!this.enabled)
                {
                    break;
                }
                // The rectangle is centred on the graph centre and spans Width by Depth on the x-z
                // plane; only x and z of the position are tested.
                Rect graphRect = new Rect(graph.center.x - graph.Width / 2, graph.center.z - graph.Depth / 2, graph.Width, graph.Depth);

                if (graphRect.Contains(new Vector2(tr.position.x, tr.position.z)))
                {
                    // In a networked session a disabled creature reports to CreatureManager
                    // instead of enabling itself here; otherwise IsEnabled is set to true again,
                    // which does nothing if it was already on.
                    if (!IsEnabled && NetworkManager.singleton != null)
                    {
                        CreatureManager.GetManager().CreatureEnabled(creatureLogic.CreatureID);

                    }
                    else
                    {
                        IsEnabled = true;
                    }
                }
                else
                {
                    if (IsEnabled && NetworkManager.singleton != null)
                    {
                        CreatureManager.GetManager().CreatureDisabled(creatureLogic.CreatureID);
                    }
                    // Outside the graph the speed intensity is zeroed before disabling, and the
                    // manager is told only if the AI was on.
                    controlController.SetSpeedIntensity(0);
                    IsEnabled = false;
                }
                yield return new WaitForSeconds(1);
            }
        }
        yield return null;
    }
}
