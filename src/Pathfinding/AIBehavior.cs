/*
 * Drives a creature along AIPath paths, with behavior chosen by the serialized currentType. Start
 * launches Live, which runs every frame. It turns toward the target while attacking, starts an
 * attack when a target is within attackRadius, and otherwise follows the path with a speed
 * intensity set by currentState. OnEnable starts Hunting, which wanders to random points and rests
 * between walks. EnemyDetected, EnemyLost, GetHit and TrapFinded update linkedEnemiesList and
 * currentState, and start SearchEnemy or Escaping by name, stopping any earlier copy first so only
 * one runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    [RequireComponent(typeof(Seeker))]
    public class AIBehavior : AIPath
    {

        public float sleepVelocity = 0.4f;
        public float attackRadius = 1f;
        public float animationSpeed = 0.2f;
        public float attackRate = 1f;
        public LayerMask mask;
        public float stayTimerLimit = 5f;
        public GameObject endOfPathEffect;
        /// <summary>
        /// Known enemies in order. The first entry is the one chased or fled from.
        /// </summary>
        public LinkedList<Transform> linkedEnemiesList = new LinkedList<Transform>();
        public bool isEnabled;
        public bool isAttacking;

        /// <summary>
        /// Speed intensity passed to cc.Move, from 0 to 1.
        /// </summary>
        [SerializeField]
        float intensivity;

        private EnemyDetection eDetect;
        protected Vector3 lastTarget;
        private float stayTimer;
        private Vector3 dir;
        private float angle;
        private ControlController cc;
        private GridGraph graph;

        [SerializeField]
        private BehaviorType currentType;
        [SerializeField]
        public BehaviorState currentState;
        [SerializeField]
        private CreatureLogic logic;
        private static Dictionary<string, int> rn;

        public enum BehaviorState
        {
            Idle,
            Hunting,
            Attack,
            Escape,
            Trap
        }

        private enum BehaviorType
        {
            None,
            Aggressive,
            AggroPassive,
            Passive,
            AggroCoward,
            PassiveCoward,
            Coward
        }

        protected override void Start()
        {
            base.Start();
            Vector3 enemyDetectionPos = Vector3.zero;
            EnemyDetection eDetect = (EnemyDetection)ComponentSeeker.FindComponentInGameObject(gameObject, typeof(EnemyDetection), ComponentSeeker.SeekPriority.Child);
            if (eDetect)
            {
                enemyDetectionPos = eDetect.transform.position;
            }
            // With no EnemyDetection child, the distance is measured from the world origin.
            attackRadius = Vector3.Distance(tr.position, enemyDetectionPos) + 0.5f;
            cc = GetComponent<ControlController>();
            this.eDetect = GetComponentInChildren<EnemyDetection>();
            logic = GetComponent<CreatureLogic>();
            StartCoroutine("Live");
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            isEnabled = true;
            currentState = BehaviorState.Hunting;
            StartCoroutine(Hunting());

        }

        public override void SearchPath()
        {
            // Repaths only while attacking a target that the mask ray from the detection object
            // reaches.
            if (currentState == BehaviorState.Attack && target && IsVisibleTarget(eDetect.transform, target, mask))
            {
                base.SearchPath();
            }
        }


        public override void OnTargetReached()
        {
            // Stops the speed ramp so the next path starts from rest.
            intensivity = 0;
            targetReached = true;
        }

        public override Vector3 GetFeetPosition()
        {
            return tr.position;
        }

        IEnumerator Live()
        {
            if (true)
            {
                while (true)
                {
                    if (isAttacking)
                    {
                        if (target)
                        {
                            // Yaw from +z via atan(dx/dz), plus 180 when the target has lower z.
                            // For dx = 1, dz = 1 this gives 45°.
                            angle = Mathf.Atan(((target.transform.position.x - tr.position.x)) / (target.transform.position.z - tr.position.z)) * Mathf.Rad2Deg;
                            if (target.transform.position.z < tr.position.z)
                            {
                                angle += 180;
                            }
                            cc.Rotation(angle);
                        }
                    }
                    else if (currentType != BehaviorType.PassiveCoward && target && Vector3.Distance(tr.position, target.position) <= attackRadius)
                    {
                        // The continue skips the frame yield. This works only because Attacking
                        // sets isAttacking before its first yield, so the next pass takes the
                        // rotation branch.
                        StartCoroutine(Attacking());
                        continue;
                    }
                    else if (canMove && !TargetReached && isEnabled && currentState != BehaviorState.Idle)
                    {
                        stayTimer = 0;

                        switch (currentType)
                        {
                            case BehaviorType.Aggressive:
                            case BehaviorType.AggroCoward:
                                // Aggressive types always chase the first listed enemy, or nothing
                                // if the list is empty.
                                target = linkedEnemiesList.Count == 0 ? null : linkedEnemiesList.First.Value;
                                break;
                            case BehaviorType.Coward:
                                break;
                            case BehaviorType.Passive:
                                break;
                            case BehaviorType.PassiveCoward:
                                break;
                        }


                        // AIPath's velocity toward the next waypoint.
                        Vector3 dir = CalculateVelocity(GetFeetPosition());
                        // Rotate to face the direction we are moving in
                        RotateTowards(targetDirection);

                        dir.y = 0;
                        // Speeds below sleepVelocity are treated as stopped. With 0.4 the
                        // threshold is 0.16 squared, so a speed of 0.3 becomes zero.
                        if (dir.sqrMagnitude > sleepVelocity * sleepVelocity)
                        {
                        }
                        else
                        {
                            dir = Vector3.zero;
                        }

                        switch (currentState)
                        {
                            case BehaviorState.Idle:
                                intensivity = 0f;
                                break;
                            case BehaviorState.Hunting:
                                intensivity = 0.5f;
                                break;
                            case BehaviorState.Attack:
                            case BehaviorState.Escape:
                            case BehaviorState.Trap:
                                // Ramps up or down by 4 per second, so it goes from 0 to 1 in 0.25
                                // s of movement and back to 0 after the same time stopped.
                                intensivity = Mathf.Clamp01(intensivity + Time.deltaTime * (dir.magnitude == 0 ? -4 : 4));
                                break;
                        }

                        cc.Move(dir, intensivity);

                    }

                    yield return new WaitForEndOfFrame();
                }
            }
        }

        IEnumerator Hunting()
        {
            yield return new WaitForSeconds(1f);
            // After one second, movement is disabled until IsInGrid finds the creature inside the
            // grid.
            isEnabled = false;
            while (true)
            {
                float time = 1;
                // With no enemies and no trap, it falls back to wandering.
                if (linkedEnemiesList.Count == 0 && currentState != BehaviorState.Trap)
                {
                    currentState = BehaviorState.Hunting;
                }
                if (currentState == BehaviorState.Hunting)
                {
                    if (isEnabled && canMove && isEnabled)
                    {

                        seeker.StartPath(GetFeetPosition(), GetRandomCoordinate(-10, 10));

                        // The rest after a walk is 4 to 9 whole seconds. Without a walk it stays
                        // at 1 second.
                        time = UnityEngine.Random.Range(4, 10);


                        yield return StartCoroutine(WaitForTargetReached());

                        cc.SetSpeedIntensity(0f);
                        if (logic && logic.GetMainSound != null)
                        {
                            logic.GetMainSound.PlaySound(MainSound.SoundType.Idle, true, false, false);
                        }
                    }
                }
                // Rechecks grid membership before each rest, which is the only place isEnabled is
                // turned back on.
                IsInGrid();
                currentState = BehaviorState.Idle;

                yield return new WaitForSeconds(time);
                currentState = BehaviorState.Hunting;
            }
        }

        IEnumerator Escaping(Transform pursuer)
        {
            // Keeps picking new flee points until something sets another state.
            while (currentState == BehaviorState.Escape)
            {
                EscapingWithRandomPos(pursuer);
                yield return StartCoroutine(WaitForTargetReached());
            }
        }

        private IEnumerator WaitForTargetReached()
        {
            while (!TargetReached)
            {
                if (gameObject.name == "Rabbit(12)")
                {
                    Debug.Log("LALALLA");
                }
                yield return new WaitForEndOfFrame();
            }
        }

        IEnumerator Attacking()
        {
            // Set before the first yield, which Live relies on.
            isAttacking = true;
            cc.SetSpeedIntensity(0f);
            yield return new WaitForSeconds(attackRate);
        }

        void EndOfAttack()
        {
            // The only place isAttacking is cleared apart from EnemyLost.
            isAttacking = false;
        }

        IEnumerator SearchEnemy()
        {
            Debug.Log("Begin search enemy");
            // Runs until the list is empty. A visible player becomes the attack target, a visible
            // non-player is dropped, and a hidden first enemy sends the creature back to hunting.
            while (linkedEnemiesList.Count != 0)
            {

                if (IsVisibleTarget(eDetect.transform, linkedEnemiesList.First.Value, mask))
                {
                    if (linkedEnemiesList.First.Value.tag == "Player")
                    {
                        target = linkedEnemiesList.First.Value;
                        currentState = BehaviorState.Attack;
                    }
                    else
                    {
                        linkedEnemiesList.RemoveFirst();
                        target = null;
                    }
                }
                else
                {
                    currentState = BehaviorState.Hunting;
                }
                // Waits repathRate seconds between checks, or one frame when it is zero.
                if (repathRate > 0)
                {
                    yield return new WaitForSeconds(repathRate);
                }
                else if (repathRate == 0)
                {
                    yield return new WaitForEndOfFrame();//at least to avoid inf loop
                }

            }

        }

        /// <summary>
        /// Picks an offset of min to max on x and z, keeping y. From (5, 0, 5) with -10 and 10, x
        /// and z each land between -5 and 15.
        /// </summary>
        private Vector3 GetRandomCoordinate(float min, float max)
        {
            Vector3 coor = Vector3.zero;
            coor.x = UnityEngine.Random.Range(min, max);
            coor.z = UnityEngine.Random.Range(min, max);

            Vector3 step = transform.position;
            step += coor;

            return step;
        }

        /// <summary>
        /// True only when the first collider hit along the ray, limited to mask, belongs to the
        /// target's own transform. The ray is drawn for 2 seconds.
        /// </summary>
        private bool IsVisibleTarget(Transform from, Transform target, LayerMask mask)
        {
            bool status = false;
            Vector3 dir = target.position - from.position;
            Ray ray = new Ray(from.position, dir);
            Debug.DrawRay(from.position, dir, Color.red, 2);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, Mathf.Infinity, mask))
            {
                if (hit.collider.transform == target)
                {
                    status = true;
                }
            }
            return status;
        }


        public void EnemyDetected(Transform enemyTransform)
        {
            // Cleared so Live's movement branch runs again.
            targetReached = false;
            switch (currentType)
            {
                case BehaviorType.Aggressive:
                case BehaviorType.AggroCoward:
                    if (!linkedEnemiesList.Contains(enemyTransform))
                    {
                        linkedEnemiesList.AddLast(enemyTransform);
                        Debug.Log("enemy detected, enemies in zone: " + linkedEnemiesList.Count);
                        // Restarting by name keeps a single SearchEnemy loop.
                        StopCoroutine("SearchEnemy");
                        StartCoroutine("SearchEnemy");
                    }
                    break;
                case BehaviorType.Coward:
                    if (!linkedEnemiesList.Contains(enemyTransform))
                    {
                        // Cowards flee only from players. Fleeing starts only for a player not
                        // already listed.
                        switch (enemyTransform.tag)
                        {
                            case "Player":
                                currentState = BehaviorState.Escape;
                                linkedEnemiesList.AddFirst(enemyTransform);
                                StopCoroutine("Escaping");
                                StartCoroutine("Escaping", enemyTransform);
                                break;
                        }
                    }
                    break;
                case BehaviorType.Passive:
                case BehaviorType.PassiveCoward:
                    Debug.Log("Mob: I don't give a shit");
                    break;
            }
        }

        public void EnemyLost(Transform enemyTransform)
        {
            switch (currentType)
            {
                case BehaviorType.Aggressive:
                case BehaviorType.AggroCoward:
                case BehaviorType.Passive:
                    if (linkedEnemiesList.Contains(enemyTransform))
                    {
                        // Only losing the current target resets state and attack.
                        if (target == enemyTransform)
                        {
                            target = null;
                            currentState = BehaviorState.Hunting;
                            isAttacking = false;
                        }
                        linkedEnemiesList.Remove(enemyTransform);
                    }
                    break;

                case BehaviorType.PassiveCoward:
                case BehaviorType.Coward:
                    if (linkedEnemiesList.Contains(enemyTransform))
                    {
                        if (target == enemyTransform)
                        {
                            target = null;
                        }
                        linkedEnemiesList.Remove(enemyTransform);
                        // Cowards turn to the next listed enemy, or go back to hunting when none
                        // are left.
                        if (linkedEnemiesList.Count > 0)
                        {
                            target = linkedEnemiesList.First.Value;
                        }
                        else
                        {
                            currentState = BehaviorState.Hunting;
                        }
                    }
                    break;
            }

        }

        public void TrapFinded(Transform trap)
        {
            // Walks toward the trap, and Hunting will not overwrite the Trap state.
            target = trap;
            currentState = BehaviorState.Trap;
            seeker.StartPath(tr.position, trap.position);
        }

        public void GetHit(Message message)
        {
            Transform enemyTransform = message.Sender.transform;
            // Aggressive ignores hits. Cowards flee the attacker, putting it first. Passive
            // appends the attacker and starts searching, which can lead to an attack.
            switch (currentType)
            {
                case BehaviorType.Aggressive:
                    break;
                case BehaviorType.PassiveCoward:
                case BehaviorType.Coward:

                    currentState = BehaviorState.Escape;
                    if (!linkedEnemiesList.Contains(enemyTransform))
                    {
                        linkedEnemiesList.AddFirst(enemyTransform);
                    }
                    StopCoroutine("Escaping");
                    StartCoroutine("Escaping", enemyTransform);

                    break;
                case BehaviorType.Passive:
                    enemyTransform = message.Sender.transform;
                    if (!linkedEnemiesList.Contains(enemyTransform))
                    {
                        linkedEnemiesList.AddLast(enemyTransform);
                    }
                    target = linkedEnemiesList.First.Value;
                    StopCoroutine("SearchEnemy");
                    StartCoroutine("SearchEnemy");
                    break;
            }
        }

        private void EscapingWithRandomPos(Transform pursuer)
        {
            Vector3 awayFromPlayer = tr.position - pursuer.position;
            float x = UnityEngine.Random.Range(10, 20);
            float z = UnityEngine.Random.Range(-5, 5);
            // The component z goes sideways (-5 to 4) and x goes forward (10 to 19), both whole
            // numbers.
            Vector3 rn = new Vector3(z, 0f, x);
            // Rotates the offset into a frame that faces away from the pursuer and adds one unit
            // away. With the pursuer due south and rn = (2, 0, 15), the result is the position
            // plus (2, 0, 16).
            Vector3 pos = tr.position + awayFromPlayer.normalized + Quaternion.LookRotation(awayFromPlayer) * rn;

            seeker.StartPath(transform.position, pos);
        }

        private void IsInGrid()
        {
            if (graph != null)
            {
                // An axis-aligned x-z rectangle centered on the graph center, graph.Width wide and
                // graph.Depth deep.
                Rect box = new Rect(graph.center.x - graph.Width / 2, graph.center.z - graph.Depth / 2, graph.Width, graph.Depth);
                // Inside, movement is enabled. Outside, the creature stops and is disabled. With
                // no graph, nothing changes.
                if (box.Contains(new Vector2(tr.position.x, tr.position.z)))
                {
                    isEnabled = true;
                }
                else
                {
                    cc.SetSpeedIntensity(0f);
                    isEnabled = false;
                }
            }
        }
    }


}
