// Stands in for the A* Pathfinding Project's AIPath movement script (3.x shape): repaths towards a target and steers; moving is left to the subclass.
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

[RequireComponent(typeof(Seeker))]
public class AIPath : MonoBehaviour
{
    public float repathRate = 0.5f;
    public bool canSearch = true;
    public bool canMove = true;
    public float speed = 3f;
    public float turningSpeed = 5f;
    public float endReachedDistance = 0.2f;

    [SerializeField] Transform m_Target;
    public virtual Transform target { get { return m_Target; } set { m_Target = value; } }

    protected Transform tr;
    protected Seeker seeker;
    protected bool targetReached;
    /// <summary>Flat direction from the position last given to CalculateVelocity to the current waypoint.</summary>
    protected Vector3 targetDirection;
    /// <summary>The point the base SearchPath paths to (this project's addition).</summary>
    protected Vector3 targetDir;

    Path m_Path;
    int m_Waypoint;
    Coroutine m_Repath;
    const float PickNextWaypointDistance = 1f;

    public bool TargetReached { get { return targetReached; } }

    protected virtual void Awake()
    {
        tr = transform;
        seeker = GetComponent<Seeker>();
    }

    protected virtual void Start() { }

    protected virtual void OnEnable()
    {
        seeker.pathCallback -= OnPathComplete;
        seeker.pathCallback += OnPathComplete;
        m_Repath = StartCoroutine(RepeatSearchPath());
    }

    protected virtual void OnDisable()
    {
        if (m_Repath != null) StopCoroutine(m_Repath);
        seeker.pathCallback -= OnPathComplete;
    }

    /// <summary>From the next frame on (Start has run), calls SearchPath every repathRate seconds while canSearch and a target are set.</summary>
    IEnumerator RepeatSearchPath()
    {
        yield return null;
        while (true)
        {
            if (canSearch && target != null) SearchPath();
            yield return new WaitForSeconds(repathRate);
        }
    }

    public virtual void SearchPath()
    {
        seeker.StartPath(GetFeetPosition(), targetDir);
    }

    public virtual Vector3 GetFeetPosition() { return tr.position; }

    /// <summary>An error path is dropped and the old one kept; a found one replaces it from its first waypoint.</summary>
    public virtual void OnPathComplete(Path p)
    {
        if (p.error) return;
        m_Path = p;
        m_Waypoint = 0;
        targetReached = false;
    }

    public virtual void OnTargetReached() { }

    /// <summary>
    /// Velocity (speed, flat) towards the current waypoint, moving on to the next one within a node of it. Within
    /// endReachedDistance of the last point it sets targetReached, calls OnTargetReached once and returns zero.
    /// </summary>
    protected Vector3 CalculateVelocity(Vector3 currentPosition)
    {
        if (m_Path == null || m_Path.vectorPath.Count == 0) return Vector3.zero;
        List<Vector3> points = m_Path.vectorPath;
        while (m_Waypoint < points.Count - 1 && Flat(points[m_Waypoint] - currentPosition).magnitude < PickNextWaypointDistance) m_Waypoint++;
        targetDirection = Flat(points[m_Waypoint] - currentPosition);
        if (m_Waypoint == points.Count - 1 && targetDirection.magnitude <= endReachedDistance)
        {
            if (!targetReached)
            {
                targetReached = true;
                OnTargetReached();
            }
            return Vector3.zero;
        }
        return targetDirection.normalized * speed;
    }

    /// <summary>Turns tr about the vertical axis towards dir at turningSpeed.</summary>
    protected virtual void RotateTowards(Vector3 dir)
    {
        dir = Flat(dir);
        if (dir == Vector3.zero) return;
        Quaternion rot = Quaternion.Slerp(tr.rotation, Quaternion.LookRotation(dir), turningSpeed * Time.deltaTime);
        tr.rotation = Quaternion.Euler(0f, rot.eulerAngles.y, 0f);
    }

    static Vector3 Flat(Vector3 v) { v.y = 0f; return v; }
}
