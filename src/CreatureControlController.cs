/*
 * Moves, rotates and attacks a creature and keeps its tile position up to date. Each frame Update
 * hands the local position to the tile seed and assigns the current tile to CreatureLogic, whose
 * setter moves the creature between tiles. Attack locks movement and attacking under the "Attack"
 * key, and a coroutine unlocks movement when the attack animation ends and unlocks attacking after
 * attackDelay.
 */
using UnityEngine;
using System.Collections;

public class CreatureControlController : ControlController
{
    private Transform creatureTr;
    private Vector3 lastSyncedPosition;

    private CreatureLogic m_CreatureLogic;

    /// <summary>
    /// Looks up the CreatureLogic component on first use and then keeps the cached reference.
    /// </summary>
    public CreatureLogic creatureLogic
    {
        get
        {
            if (!m_CreatureLogic)
            {
                m_CreatureLogic = this.GetComponent<CreatureLogic>();
            }

            return m_CreatureLogic;
        }
    }

    private WorldGeneration.Vector2i m_CurrentTilePosition = new global::WorldGeneration.Vector2i();

    protected override void Awake()
    {
        base.Awake();
        creatureTr = creatureLogic.myTransform;
    }

    protected override void Start()
    {
        base.Start();
        // Overrides the base delay: after an attack ends, a creature waits one second before it
        // may attack again.
        attackDelay = 1f;
    }

    protected override void Update()
    {
        base.Update();
        creatureLogic.tileSeed.UpdateTransform(gameObject.name, creatureTr.localPosition);
        // Assigning this every frame runs CreatureLogic's setter, which changes tiles only when
        // the tile indices differ from the previous ones.
        creatureLogic.currentTilePos = GetCurrentTilePosition();
    }

    public override void Rotation(float angle)
    {
        if (isEnable)
        {
            // No rotation happens while the base animator layer is in a state tagged DontMove or
            // while attack and rotation are blocked.
            if (!animator.GetCurrentAnimatorStateInfo(0).IsTag("DontMove") && !blockAttackAndRotation)
            {
                // Lerps toward the target yaw by 10 times deltaTime per frame, so the turn eases
                // in over several frames.
                creatureTr.rotation = Quaternion.Lerp(creatureTr.rotation, Quaternion.Euler(Vector3.up * angle), 10f * Time.deltaTime);
            }
        }
    }

    private WorldGeneration.Vector2i GetCurrentTilePosition()
    {
        // Position and tile size are both cast to int before dividing, so x 37.8 with a tile width
        // of 10 gives 37 / 10 = 3.
        m_CurrentTilePosition.x = (int)creatureTr.position.x / (int)AdapterWorldManager.GetInstance().tileWidth;
        m_CurrentTilePosition.y = (int)creatureTr.position.z / (int)AdapterWorldManager.GetInstance().tileHeight;
        return m_CurrentTilePosition;
    }

    public void InitTilePositions()
    {
        creatureTr = transform;
        // Sets the previous and current tiles to the same value, so the first assignment of
        // currentTilePos does not count as a tile change.
        creatureLogic.currentTilePos = creatureLogic.prevTilePos = GetCurrentTilePosition();
    }

    public void Attack(AttackEnd _attackEnd)
    {
        if (CanAttack && isEnable && animator && !blockAttackAndRotation)
        {
            // These flags go into the per-reason dictionaries under the key "Attack", so other
            // reasons that block moving or attacking are kept separately.
            canMove["Attack"] = false;
            canAttack["Attack"] = false;
            isAttacking = true;
            animatorSetTrigger("Attack");
            StartCoroutine(WaitAttackEnd(_attackEnd));
        }
    }

    private IEnumerator WaitAttackEnd(AttackEnd _attackEnd)
    {
        // Waits each frame until isAttacking is cleared outside this coroutine, then allows
        // movement again.
        while (isAttacking)
        {
            yield return new WaitForEndOfFrame(); ;
        }

        float time = 0f;
        canMove["Attack"] = true;
        while (time <= attackDelay)
        {
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // The callback runs before attacking is unlocked, so it cannot start a new attack through
        // Attack in the same call.
        _attackEnd();
        canAttack["Attack"] = true;
    }
}
