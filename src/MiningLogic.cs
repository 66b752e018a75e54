/*
 * Gives minable scene objects their fall and removal sequence. GetDamage with a plain value
 * records the hitter's position, which Died uses to knock the object away with a rigidbody. After
 * fallThrowFloorTimer seconds the collider is turned off, and two seconds later the original
 * material is restored and DestroyObject takes over. Push reverses this for reuse, and InitData
 * and OnPush reload the resource name from scene data.
 */
using MindClasses;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiningLogic : MainLogic, IDamagable
{
    Rigidbody rigidBody;
    Vector3 hitterPosition;
    Renderer thisRenderer;
    Material oldMaterial;
    public float fallThrowFloorTimer = 3.0f;

    public override void Died()
    {
        base.Died();
        // Unity's null check also reports a rigidbody destroyed by Push as null, so each death
        // adds a fresh one.
        if (rigidBody == null)
        {
            rigidBody = gameObject.AddComponent<Rigidbody>();
            rigidBody.constraints = RigidbodyConstraints.FreezeRotationY;
            // Pushes 30 along the direction away from the last hitter plus 30 along local up,
            // applied 5 units above the pivot so it also tips.
            rigidBody.AddForceAtPosition((transform.position - hitterPosition).normalized * 30 + transform.up * 30, transform.position + Vector3.up * 5);
            StartCoroutine(DisableCollider());
        }
        thisRenderer = GetComponentInChildren<Renderer>();
        oldMaterial = thisRenderer.material;
        GetMainSound.PlaySound(MainSound.SoundType.Death);
        if (ActorID == "Tree")
        {
            Singleton<MindSystem>.GetInstance().ShowMind("FirstWood", true, 100, 4f);
        }
    }

    public void TreeFallSound ()
    {
        if (IsDead)
        {
            GetMainSound.PlaySound(MainSound.SoundType.Fall, true);
        }
    }

    public void GetDamage(MainLogic sender, float value)
    {
        hitterPosition = sender.myTransform.position;
    }
    public void GetDamage(MainLogic sender, float damage, ItemSystem.WeaponType weaponType)
    {

    }

    IEnumerator DisableCollider()
    {
        yield return new WaitForSeconds(fallThrowFloorTimer);
        GetComponent<Collider>().enabled = false;
        yield return StartCoroutine(DestroyAfter(2.0f));
    }

    IEnumerator DestroyAfter(float time)
    {
        yield return new WaitForSeconds(time);
        thisRenderer.material = oldMaterial;
        gameObject.AddComponent<DestroyObject>().DestroyObj();
    }
    public override void Push()
    {
        // Health is refilled to a fixed 30 for the reused object.
        Stat.GetStat(MainStats.HealthStatName).Value = 30;
        GetComponent<Collider>().enabled = true;
        Destroy(rigidBody);
        base.Push();
    }
    public override void Create()
    {
        base.Create();
    }
    protected override void InitData()
    {
        // Any failure, such as a Stat that is not MiningStats or a missing ActorID entry, is
        // logged and leaves the previous name.
        try
        {
            ((MiningStats)Stat).MiningResName = Singleton<SceneObjectSystem>.GetInstance().GetData[ActorID].GetField("MiningResName").str;
        }
        catch
        {
            Debug.LogError("Cannot load balance for object: " + gameObject.name);
        }
        base.InitData();
    }
    private void ResetStats()
    {
        try
        {
            ((MiningStats)Stat).MiningResName = Singleton<SceneObjectSystem>.GetInstance().GetData[ActorID].GetField("MiningResName").str;
        }
        catch
        {
            Debug.LogError("Cannot load balance for object: " + gameObject.name);
        }
    }
    public override void OnPush()
    {
        base.OnPush();
        ResetStats();
    }
}
