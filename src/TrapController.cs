/*
 * Runs a pooled trap that arms when a collider on layer 9 enters it and kills a listed, living
 * actor that comes close. Arming turns the parent's light red, moves the trap to layer 18, levels
 * its rotation and widens the sphere trigger to radius 5. The armed flag is saved and restored
 * with the pooled object's data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bson;
using UnityEngine;

public class TrapController : UnityPoolObject
{
  /// <summary>
  /// ActorID values the trap reacts to; actors on layer 11 are skipped even if listed.
  /// </summary>
  [SerializeField]
  List<String> AvailvableIds;
  [SerializeField]
  Collider coll;

  public MainLogic playerLogic;

  private Transform parentTrans;
  // Actors a WaitForTarget coroutine already polls; the engine stops those coroutines when the trap is disabled.
  private List<ActorLogic> m_Targets = new List<ActorLogic>();
  
  void Start()
  {
    playerLogic = GUICanvasSoul.Instance.GUICanvasPlayerLogic;
    this.parentTrans = this.transform.parent;
  }

  IEnumerator StayStill()
  {
    while (true)
    {
      this.transform.rotation = Quaternion.Euler(0f, this.transform.eulerAngles.y, 0f);

      yield return new WaitForEndOfFrame();
    }

  }
  private bool m_TrapErrectted = false;
  void OnTriggerEnter(Collider other)
  {
    ActorLogic actor = (ActorLogic)ComponentSeeker.FindComponentInGameObject(other.gameObject,typeof(ActorLogic), ComponentSeeker.SeekPriority.Child);
    if (actor && other.gameObject.layer != 11 && AvailvableIds.Contains(actor.ActorID) && !actor.IsDead && !this.m_Targets.Contains(actor))
    {
      this.m_Targets.Add(actor);
      StartCoroutine(this.WaitForTarget(actor));
    }
    
    
    if (other.gameObject.layer == 9)
    {
      Light trapLight = (Light)ComponentSeeker.FindComponentInGameObject(this.transform.parent.gameObject, typeof(Light), ComponentSeeker.SeekPriority.Child);
      trapLight.color = Color.red;
      this.gameObject.layer = 18;
      this.transform.rotation =Quaternion.Euler(0f, this.transform.eulerAngles.y, 0f);
      ((SphereCollider) this.coll).radius = 5f;
      // The flag limits the arming sound to one play until OnPush clears it.
      if (!this.m_TrapErrectted)
      {
        BackgroundSound.instance.PlaySound("Trap",0);
        this.m_TrapErrectted = true;
      }
    }
  }
  IEnumerator WaitForTarget(ActorLogic target)
  {
    // Polls every half second until the squared distance is 3 or less, about 1.73 units, then
    // deals 999 damage with playerLogic as the source and destroys the trap's parent. A target
    // that dies meanwhile ends the wait.
    while (!target.IsDead && (this.transform.position - target.transform.position).sqrMagnitude > 3)
    {
      yield return new WaitForSeconds(0.5f);
    }
    this.m_Targets.Remove(target);
    if (target.IsDead)
    {
      yield break;
    }
    target.GetDamage(playerLogic, 999f,ItemSystem.WeaponType.NONE);
    BackgroundSound.instance.PlaySound("Trap", 0);
    this.transform.parent.gameObject.AddComponent<DestroyObject>().DestroyObj();
  }
  void OnDisable()
  {
    this.m_Targets.Clear();
  }
  public override BSONObject GetData()
  {
    var res = base.GetData();
    res["Errected"] = new BSONValue(this.m_TrapErrectted);
    return res;
  }

  public override void SetData(BSONObject p_NewData)
  {
    base.SetData(p_NewData);
    this.m_TrapErrectted = p_NewData["Errected"].boolValue;
  }
  public override void OnPush()
  {
    base.OnPush();
    this.m_TrapErrectted = false;
  }
}
