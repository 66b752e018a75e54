/*
 * Drives an actor's movement, facing, attacks, dodges, stuns, aiming and throws through a
 * CharacterController and an Animator, gated by named blockers in canMove and canAttack. Input
 * components such as KeyboardNavigation call the public methods every frame. Each action closes
 * blockers under its own key, and reopening calls such as EndOfAttackState, SetDodgeEnable(false),
 * ThrowWithForce or StunOver clear them. Every animator change goes through the animatorSet/Reset
 * wrappers. When a NetworkManager exists, they also forward the change, to an AnimationSerializer
 * if one is present or otherwise to CreatureManager by creature id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using Debug = UnityEngine.Debug;

/// <summary>
/// Класс добавляющий управление действиями с помощью контроллера.
/// </summary>
public class ControlController : MonoBehaviour
{
    private ActorLogic pActorLogic;

    /// <summary>
    /// Looked up on first access and cached. The Unity object truth test also fetches it again
    /// after the cached component has been destroyed.
    /// </summary>
    public ActorLogic actorLogic
    {
        get
        {
            if (!pActorLogic)
            {
                pActorLogic = GetComponent<ActorLogic>();
            }
            return pActorLogic;
        }
    }

    /// <summary>
    /// Тип управления. Пока что существует HID и джойстик. Package сдесь не работает.
    /// </summary>
    public ControlType currentControlType;

    /// <summary>
    /// Скорость игрока. Может отличаться в дочерних классах и быть не инициализированной в этом классе.
    /// </summary>
	private Stat speedStat;
    public float speed = 6;

    /// <summary>
    /// Может ли игрок перемещать свое тело.
    /// </summary>
    public bool standed = false;

    /// <summary>
    /// Set to true in Awake; Throw returns at once while it is false.
    /// </summary>
    public bool canThrow { get; set; }

    /// <summary>
    /// Может ли игрок уклоняться%)
    /// </summary>
    public bool canDodge = false;

    /// <summary>
    /// Может ли игрок строить.
    /// </summary>
    public bool canBuild
    {
        // Building is allowed exactly when no attack blocker is closed.
        get
        {
            return CanAttack;
        }
    }
    /// <summary>
    /// Компонента котороя содержит в себе характеристики контроллера персонажа. "Клешни" 
    /// </summary>
    private CharacterController charController;
    /// <summary>
    /// Uses the existing CharacterController or adds one, so after the first access it is never
    /// null.
    /// </summary>
    public CharacterController CharController
    {
        get
        {
            if (charController == null)
            {
                charController = GetComponent<CharacterController>();
                if (charController == null)
                    charController = gameObject.AddComponent<CharacterController>();
            }
            return charController;
        }
    }

    /// <summary>
    /// Last velocity passed to SimpleMove; Eating refuses to start while it is nonzero.
    /// </summary>
    private Vector3 moveVector = Vector3.zero;

    /// <summary>
    /// Трансформа объекта.
    /// </summary>
    private Transform selfTransform;

    /// <summary>
    /// Компонента аниматора, использующегося в объекте.
    /// </summary>
    protected Animator animator;

    /// <summary>
    /// Возвращает компоненту Animator.
    /// </summary>
    public Animator Anim
    {
        get { return animator; }
    }

    /// <summary>
    /// While false, Rotation, Move, Attack and dodge movement do nothing; SetEnable switches it.
    /// </summary>
    protected bool isEnable = true;
    /// <summary>
    /// While true, Rotation, Attack and Throw do nothing.
    /// </summary>
    protected bool blockAttackAndRotation;
    private Vector3 localDir;

    public float attackDelay = 0.3f;
    
    private float fallingTimeLimit = 0.5f;
    private float fallingTime;
    /// <summary>
    /// Signed blend sent as the player's "Speed", from -1 (moving backward) to 1 (moving forward).
    /// </summary>
    private float animationIntensity;

    /// <summary>
    /// Mirrors whether attack input is held. When it is still true as an attack ends,
    /// EndOfAttackState starts the next attack at once.
    /// </summary>
    protected bool isAttacking;

    private AnimationSerializer animSerialize
    {
        get
        {
            if (!_animSerialize)
            {
                _animSerialize = GetComponent<AnimationSerializer>();
            }
            return _animSerialize;
        }
    }

    /// <summary>
    /// True while no blocker holds false, so an empty dictionary allows movement.
    /// </summary>
    public bool CanMove
    {
        get { return !canMove.ContainsValue(false); }
    }

    public bool CanAttack
    {
        get
        {
            return !canAttack.ContainsValue(false);
        }
    }
    /// <summary>
    /// Keys are reasons such as "Attack", "Dodge", "Throw", "Stun" and "Aim". Each action writes
    /// only its own key, so reopening one reason leaves blocks from other reasons in place.
    /// </summary>
    protected Dictionary<string, bool> canMove = new Dictionary<string, bool>();
    protected Dictionary<string, bool> canAttack = new Dictionary<string, bool>();
    private AnimationSerializer _animSerialize;

    protected virtual void Awake()
    {
        // Runs first and reads currentControlType as set on the component. It may add a
        // KeyboardNavigation, whose Start then calls back into this component.
        ControlInit();
        selfTransform = GetComponent<Transform>();
        animator = gameObject.GetComponentInChildren<Animator>();

        // Requires actorLogic.Stat to be an ActorStats; Move scales velocity by this stat.
        speedStat = ((ActorStats)actorLogic.Stat).Speed;

        canThrow = true;
    }

    /// <summary>
    /// Player fall speed starts at -100 and grows by 150 per second while airborne. Once it passes
    /// 100 / 4 = 25, that is after (25 + 100) / 150 ≈ 0.83 s in the air, the landing costs health.
    /// </summary>
    private float m_CurrentVelocityFall = -100f;
    private float m_VelocityFall = 150f;
    private float m_LimitVelocityFall = 100f;
    private bool m_LandedAndDie = false;
    private bool isFalling;

    protected virtual void Start()
    {
    }

    /// <summary>
    /// The "Lie" trigger is only set locally; animatorSetTrigger does not forward it over the
    /// network.
    /// </summary>
    public void SetLie()
    {
        animatorSetTrigger("Lie");
    }

    private void ControlInit()
    {
        // Only KeyboardNavigation adds a component; None and Gamepad add nothing.
        switch (currentControlType)
        {
            case ControlType.None:
                break;

            case ControlType.KeyboardNavigation:
                if (GetComponent<KeyboardNavigation>() == null)
                    gameObject.AddComponent<KeyboardNavigation>();

                break;
        }
    }

    /// <summary>
    /// Поворачивает объект на определенный угол. В изометрическом режиме поворачивает на прибавленный угол позиции камеры. 
    /// </summary>
    ///<param name="angle"> Угол поворота в градусах.</param>
    public virtual void Rotation(float angle)
    {
        // Adds the camera's yaw so the angle is measured relative to the screen rather than the
        // world.
        angle += CameraMovement.Instance.transform.rotation.eulerAngles.y;
        if (isEnable)
        {
            // No turning while the current layer-0 state is tagged "DontMove" or attacks and
            // rotation are blocked.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsTag("DontMove") && !blockAttackAndRotation)
            {
                // Moves a fraction 10 × deltaTime of the remaining turn each frame, about 17% per
                // frame at 60 fps.
                selfTransform.rotation = Quaternion.Lerp(selfTransform.rotation, Quaternion.Euler(Vector3.up * angle), 10 * Time.deltaTime);
            }
        }
    } 

    private RagdollEnabler ragdollenabler;
    private RagdollEnabler ragdollEnabler
    {
        get
        {
            if (!ragdollenabler)
            {
                ragdollenabler = GetComponent<RagdollEnabler>();
            }
            return ragdollenabler;
        }
    }
    /// <summary>
    /// Перемещает объект в определенном направлении с определенной интенсивностью.
    /// </summary>
    /// <param name="intensity"> Интенсивность перемещения. </param>
    ///<param name="direction"> Vector3 представляющий направление перемещения. </param>
    public void Move(Vector3 direction, float intensity)
    {
        // Needs the component enabled, a controller and an active animator; otherwise the call
        // changes nothing, not even the animator.
        if (isEnable && CharController && animator.isActiveAndEnabled)
        {
            // Boot wear applies only to the player while there is movement input. Durability drops
            // by deltaTime / DamageResist per frame, so DamageResist 4 loses 0.25 per second. At
            // zero or below, the boots are removed and the player's observers are notified.
            if (tag == "Player" && direction.magnitude != 0)
            {
                var boot = actorLogic.GetEquipment.GetItemObject(ItemSystem.ItemType.Boots);
                if (boot != null)
                {
                    boot.Durability -= Time.deltaTime / boot.DamageResist;
                    if (boot.Durability <= 0)
                    {
                        actorLogic.GetEquipment.PopItemObject(ItemSystem.ItemType.Boots);
                        GUICanvasSoul.Instance.PlayerObject.GetComponent<PlayerLogic>().NotifyObservers();
                    }
                }
            }

            if (tag == "Player")
            {
                if (!CharController.isGrounded)
                {
                    // Example: airborne for 1 s takes the value from -100 to 50, which sets the
                    // landing flag.
                    m_CurrentVelocityFall += m_VelocityFall * Time.deltaTime;
                    direction.y -= m_CurrentVelocityFall;
                    if (m_CurrentVelocityFall > (m_LimitVelocityFall/4)) m_LandedAndDie = true;
                }
                else
                {
                    if (m_LandedAndDie)
                    {
                        m_LandedAndDie = false;
                        if (actorLogic.GetMainSound) actorLogic.GetMainSound.PlaySound(MainSound.SoundType.HeightDeath, false);
                        Debug.Log("Razbilsa s visoti");
                        // Health loss equals the fall speed at touchdown, so the 1 s fall above
                        // costs 50.
                        actorLogic.Stat.Health.Value -= m_CurrentVelocityFall;
                    }
                    // Reset on every grounded frame, so each fall starts again from -100.
                    m_CurrentVelocityFall = -100;
                }
            }

            if (CanMove)
            {
                // Direction in the actor's local space; positive z means moving the way it faces.
                localDir = transform.InverseTransformDirection(direction);

                if (gameObject.CompareTag("Player"))
                {
                    // Ramps by 8 per second toward 1 when moving forward and toward -1 otherwise.
                    // From 0 it reaches 1 in 0.125 s, and it drops straight to 0 with no input.
                    animationIntensity = localDir == Vector3.zero ? 0 : Mathf.Clamp(animationIntensity + Time.deltaTime * (localDir.z > 0 ? 8 : -8), -1, 1);
                    animatorSetBool("Run", localDir == Vector3.zero ? false : true);
                    animatorSetFloat("Speed", animationIntensity);
                }
                else
                {
                    // Non-player actors pass their intensity straight to the animator.
                    animatorSetFloat("Speed", intensity);
                }

                // Velocity is direction × speed stat × intensity. A unit direction with speed 6
                // and intensity 0.5 gives 3 units per second.
                moveVector = direction * speedStat.Value * intensity;
                CharController.SimpleMove(moveVector);
            }
            else
            {
                // A closed blocker zeroes the velocity and stops the run animation, which also
                // lets Eating start.
                moveVector = Vector3.zero;
                CharController.SimpleMove(moveVector);

                animatorSetBool("Run", false);
                animatorSetFloat("Speed", 0);
            }
        }
    }

    public void Attack(bool attack)
    {
        // Records the button state even when no attack can start now, so EndOfAttackState can
        // chain one later.
        isAttacking = attack;

        if (attack && isEnable && animator != null && !blockAttackAndRotation && animator.isActiveAndEnabled)
        {
            Attack();
        }
    }

    public void SetSpeedIntensity(float intensity)
    {
        animatorSetFloat("Speed", intensity);
    }

    public delegate void AttackEnd();
    private enum AttackTypes
    {
        Hand = 0,
        MeleeWeapon = 2
    }

    public enum ControlType
    {
        None = 0,
        KeyboardNavigation = 1,
        Gamepad = 2
    }

    Dictionary<AttackTypes, int> attackAnimsCount = new Dictionary<AttackTypes, int> { {AttackTypes.Hand, 2}, {AttackTypes.MeleeWeapon, 3} };

    public void CreatureAttackEnd()
    {
        // Clearing the flag stops EndOfAttackState from chaining another attack.
        isAttacking = false;
    }

    public void AttackChanged(Stat attackSpeed, float value)
    {
    }

    public void Attack()
    {
        if (!CanAttack) return;

        // Also ignored while the cursor is over the GUI.
        if (isEnable && animator != null && !blockAttackAndRotation && animator.isActiveAndEnabled && !GUICanvasSoul.Instance.isMouseEnteredGUI)
        {
            animatorSetFloat("AttackSpeed", actorLogic.Stat.GetStat("AttackSpeed").Value);

            // Both Attack blockers stay closed until EndOfAttackState, SetDodgeEnable(false),
            // ThrowWithForce or AttackDelay reopens them.
            canMove["Attack"] = false;
            canAttack["Attack"] = false;
            isAttacking = true;
            animatorSetTrigger("Attack");

            var weapon = actorLogic.GetEquipment.equipments[ItemSystem.ItemType.Weapon];
            float equiped;
            if (weapon != null)
            {
                WeaponSystem.WeaponBalance weaponBalance = Singleton<WeaponSystem>.GetInstance().GetBalance(weapon.Id);
                // Weapon animation type divided by 5. animType 1 gives 0.2, which is key 2
                // (MeleeWeapon) below; no weapon gives 0, which is key 0 (Hand).
                equiped = (int)weaponBalance.animType / 5f;
            }
            else
            {
                equiped = 0;
            }
            // Picks a random clip index below the count for that key: 0–1 for Hand, 0–2 for
            // MeleeWeapon.
            var attackType = UnityEngine.Random.Range(0, attackAnimsCount[(AttackTypes)(int)(equiped * 10)]);

            animatorSetFloat("AttackAnimType", attackType);
            animatorSetFloat("Equiped", equiped);
        }
    }

    public void EndOfAttackState()
    {
        // Reopens the Attack blockers and, if the button is still held, starts the next attack
        // immediately.
        canMove["Attack"] = true;
        canAttack["Attack"] = true;
        if (isAttacking)
        {
            Attack();
        }
    }

    private IEnumerator AttackDelay()
    {
        // Keeps attacks closed for attackDelay seconds (0.3 by default). It then reopens both
        // Attack blockers and clears isAttacking, so no attack is chained.
        canAttack["Attack"] = false;

        yield return new WaitForSeconds(attackDelay);

        canAttack["Attack"] = true;
        canMove["Attack"] = true;
        if (isAttacking)
        {
            isAttacking = false;
        }
    }

    /// <summary>
    /// Делает "кувырок" объектом, в направлении определенным параметром в направлении перемещения.
    /// </summary>
    ///<param name="direction"> Нормализированный вектор, представляющий направление перемещения". </param>
    public void Dodge(Vector3 direction)
    {
        // Only an actor that has stood up can dodge.
        if (animator.isActiveAndEnabled && standed)
        {
            var stamina = actorLogic.Stat.GetStat("Stamina");
            // Refused while a dodge is active or stamina is below 20; an actor without a Stamina
            // stat is not limited.
            if (isDodgeActive || (stamina != null && stamina.Value < dodgeStamina)) return;
            // Dodge movement waits until SetDodgeEnable(true) is called.
            dodge = false;
            isDodgeActive = true;
            dodgeDirection = direction;

            var relative = transform.InverseTransformDirection(dodgeDirection);
            animatorSetTrigger("Dodge");
            // DodgeX/DodgeY carry the dodge direction in the actor's local space.
            animatorSetFloat("DodgeX", relative.x);
            animatorSetFloat("DodgeY", relative.z);

            var effect = Singleton<EffectsSystem>.GetInstance()
                .CreateEffect(EffectsSystem.EFFECT_IDS.Eff_DodgeConsequence.ToString());
            foreach (var behaviorBase in effect.EffectBehaviors.Keys)
            {
                // Each behaviour gets the dodge duration (0.2) as frequency and the negative
                // stamina cost (-20) as value, both as strings.
                behaviorBase.SetFrequency(dodgeDuration.ToString());
                behaviorBase.SetValue((-dodgeStamina).ToString());
            }
            actorLogic.Stat.effectsController.AddEffect(gameObject, effect);
            actorLogic.GetMainSound.PlaySound(MainSound.SoundType.Bounce, true);
        }
    }

    public void SetDodgeEnable(bool enable)
    {
        if (enable)
        {
            // true starts dodge movement and blocks moving and attacking. false ends the dodge and
            // reopens the Dodge, Attack and Throw blockers.
            canMove["Dodge"] = false;
            canAttack["Dodge"] = false;

        }
        else
        {
            isDodgeActive = false;
            canMove["Dodge"] = true;
            canMove["Attack"] = true;
            canMove["Throw"] = true;
            canAttack["Dodge"] = true;
            canAttack["Attack"] = true;
            canAttack["Throw"] = true;
        }
        dodge = enable;
    }

    private float dodgeDuration = 0.2f;
    private float dodgeStamina = 20;

    private bool isDodgeActive = false;

    private Vector3 dodgeMove;
    private Vector3 dodgeDirection;

    private bool dodge;
    public float dodgeMultiplay = 3;

    private void DodgeMovement()
    {
        // Dodge velocity is the normalized direction × 3. A zero direction moves the actor
        // backward at that speed instead.
        dodgeMove = dodgeDirection.normalized * dodgeMultiplay;
        if (dodgeMove.Equals(Vector3.zero))
        {
            CharController.SimpleMove(selfTransform.forward * (dodgeMultiplay * -1));
        }else
            CharController.SimpleMove(dodgeMove);
    }


    public void Stun(float duration, string auraPath)
    {
        animatorSetTrigger("Stun");
        // The aura's lifetime callback StunOver reopens these blockers after duration.
        canMove["Stun"] = false;
        canAttack["Stun"] = false;
        if (actorLogic.GetMainSound != null)
        {
            actorLogic.GetMainSound.PlaySound(MainSound.SoundType.Stun, false);
        }
        var aura = Instantiate((GameObject)Resources.Load(auraPath));
        aura.transform.parent = gameObject.transform;
        aura.GetComponent<SetIEffectOverHead>().SetLifeTime(duration, StunOver);
    }

    private void StunOver()
    {
        // Reopens every blocker, not only "Stun".
        SetCansValue(true);
    }

    public void SetCansValue(bool value)
    {
        // Keys are copied first because assigning to a Dictionary while enumerating its Keys
        // throws.
        var keys = new List<string>(canAttack.Keys);
        foreach (var key in keys)
        {
            canAttack[key] = value;
        }
        keys = new List<string>(canMove.Keys);
        foreach (var key in keys)
        {
            canMove[key] = value;
        }
    }

    public void StartAim()
    {
        // Aiming blocks moving and attacking until Shoot reopens both.
        canMove["Aim"] = false;
        canAttack["Aim"] = false;
    }

    public void Shoot( Vector3 mousePos)
    {
        canMove["Aim"] = true;
        canAttack["Aim"] = true;
        (actorLogic as PlayerLogic).ShootItem(mousePos);
    }
    public void Throw(bool withForce)
    {
        // Ignored while a GUI drag is in progress.
        if (!canThrow || GUICanvasSoul.Instance.InDrag)
            return;
        if (animator.isActiveAndEnabled && !blockAttackAndRotation)
        {
            if (withForce)
            {
                // The throw blockers stay closed until ThrowWithForce reopens them.
                canAttack["Throw"] = false;
                canMove["Throw"] = false;
                animatorSetTrigger("Throw");
            }
            else if (actorLogic.GetType().Name == "PlayerLogic")
            {
                (actorLogic as PlayerLogic).DropItem(false);
                return;
            }
        }
    }
    public void ThrowWithForce()
    {
        // Compares the exact runtime class name, so only PlayerLogic itself matches, not types
        // derived from it.
        if (actorLogic.GetType().Name == "PlayerLogic")
        {
            canAttack["Throw"] = true;
            canMove["Throw"] = true;
            canAttack["Attack"] = true;
            canMove["Attack"] = true;
            (actorLogic as PlayerLogic).DropItem(true);
        }
    }

    public void StandUp()
    {
        if (animator && animator.isActiveAndEnabled)
        {
            animatorSetTrigger("StandUp");
            // Getting up also reports a start event for the "Main_tutor" quest and plays the
            // camera stand-up move.
            Singleton<QuestSystem>.GetInstance().NotifyEvent(QuestDependency.DependencyType.Start, "Main_tutor", 3f);
            CameraMovement.Instance.PlayStandup();
        }
    }

    public void Eating()
    {
        if (animator && animator.isActiveAndEnabled)
        {
            // Only starts when the last movement velocity was zero.
            if (moveVector != Vector3.zero) return;
            animatorSetTrigger("Eating");
        }
    }

    protected virtual void Update()
    {
        // Dodge movement happens every frame between SetDodgeEnable(true) and
        // SetDodgeEnable(false).
        if (isEnable && dodge)
        {
            DodgeMovement();
        }
    }

    public void SetEnable(bool value)
    {
        isEnable = value;
    }

    public void SetBlockAttackAndRotation(bool value)
    {
        // Clears isAttacking first, so blocking does not let a held attack chain.
        Attack(false);
        blockAttackAndRotation = value;
    }

    public void SetLegOrientation(float orientation)
    {
        // Eases the current "legAngle" toward the target by 5 × deltaTime per frame.
        if (animator.isActiveAndEnabled)
            animatorSetFloat("legAngle", Mathf.Lerp(animator.GetFloat("legAngle"), orientation, 5 * Time.deltaTime));
    }

    protected void animatorResetTrigger(string trigger)
    {
        animator.ResetTrigger(trigger);

        // Only forwarded when a NetworkManager exists.
        if (NetworkManager.singleton != null)
        {
            if (animSerialize)
            {
                animSerialize.ResetTrigger(trigger);
            }
            else
            {
                // With no AnimationSerializer, actorLogic must be a CreatureLogic, whose id routes
                // the call through CreatureManager.
                var creature = (CreatureLogic)actorLogic;
                CreatureManager manager = CreatureManager.GetManager();
                manager.ResetAnimationTrigger(creature.CreatureID, trigger);
            }
        }
    }
    
    protected void animatorSetBool(string param, bool value)
    {
        animator.SetBool(param, value);
        if (NetworkManager.singleton != null)
        {
            if (animSerialize)
            {
                animSerialize.SetBool(param, value);
            }
        }
    }
    protected void animatorSetTrigger(string trigger)
    {
        animator.SetTrigger(trigger);

        if (NetworkManager.singleton != null)
        {
            if (trigger.Equals("Lie"))
                return;
           
            if (animSerialize)
            {
                animSerialize.SetTrigger(trigger);
            }
            else
            {
                var creature = (CreatureLogic)actorLogic;
                CreatureManager manager = CreatureManager.GetManager();
                manager.SetAnimationTrigger(creature.CreatureID, trigger);
            }
        }
    }
    protected void animatorSetFloat(string param, float value)
    {
        if (NetworkManager.singleton != null)
        {
            // In network mode, values equal to the last one sent are skipped. The first value for
            // a parameter is always applied.
            if (!AnimLastFloats.ContainsKey(param))
            {
                AnimLastFloats[param] = value;
            }
            else
            {
                // An unchanged value returns before even the local animator is set.
                if (AnimLastFloats[param] == value)
                    return;
            }

            AnimLastFloats[param] = value;
            animator.SetFloat(param, value);


            if (animSerialize)
            {
                animSerialize.SetFloat(param, value);
            }
            else if (CreatureManager.GetManager())
            {
                var creature = (CreatureLogic)actorLogic;
                CreatureManager manager = CreatureManager.GetManager();
                manager.SetAnimationFloat(creature.CreatureID, param, value);
            }
        }
        else
        {
            animator.SetFloat(param, value);
        }
    }

    /// <summary>
    /// Last value sent per animator float; used only when a NetworkManager exists.
    /// </summary>
    private Dictionary<string, float> AnimLastFloats = new Dictionary<string, float>();

    private void OnDestroy()
    {
    }
}
