/*
 * Moves and turns a camera rig that follows a target, normally the object tagged Player. The
 * serialized parent transform carries position and yaw, while this object's own local position is
 * eased toward a stored offset. Update runs three independent per-frame blends: following once
 * Standed has been called, turning after ChangeRotation, and raising after IncreaseRadius; each
 * flag clears itself when its blend settles. An Animator plays the opening rise through its
 * StartUpping and Upping triggers until EndUpping disables it.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so when several instances wake the last one wins.
    /// </summary>
    public static CameraMovement Instance { get; private set; }

    [Header("Camera Movement")]
    [SerializeField]
    private Transform m_ParentTran;
    [SerializeField]
    private Transform m_Target; // target of screen scrolling 
    [SerializeField]
    private float m_Damping = 5f; // screen scrolling smooth time

    private Transform m_Transform; // main camera transform
    private bool m_IsTurning; // screen rotation flag 
    private bool m_IsUpCamera;
    private bool m_Standed;

    private float m_NeedAngleY; // required angle of rotation
    private float m_TimeRotation = 4.5f; // screen rotation speed

    /// <summary>
    /// Local offset the camera eases toward in UpCameraAnim; IncreaseRadius replaces it.
    /// </summary>
    private Vector3 m_CamerPos;

    /// <summary>
    /// Must be assigned through compas before any turn, since Turning writes to it every step.
    /// </summary>
    Compas m_Compas;

    Animator m_Animator;

    public Compas compas
    {
        set
        {
            m_Compas = value;
        }
    }

    public Transform target
    {
        get
        {
            return m_Target;
        }
        set
        {
            m_Target = value;
        }
    }
    /// <summary>
    /// Initialize script fields.
    /// </summary>
    void Awake()
    {
        m_Transform = transform;
        
        // The Player tag is only a fallback when nothing was linked in the inspector; with
        // neither, Update does nothing.
        if (!m_Target)
        {
            GameObject lPlayer = GameObject.FindGameObjectWithTag("Player");
            if (lPlayer)
            {
                m_Target = lPlayer.transform;
            }
            else
            {
                Debug.LogError("Target didn't found. Please add link to the target");
            }
        }
        m_CamerPos = m_Transform.position;

        m_Animator = GetComponent<Animator>();

        Instance = this;
    }

    void Start()
    {
        m_Animator.SetTrigger("StartUpping");
    }

    void Update()
    {
        if (m_Target == null)
            return;

        if (m_Standed)
        {
            // Exponential follow: at 60 fps with damping 5 the rig closes about 8% of the
            // remaining gap each frame.
            m_ParentTran.position = Vector3.Lerp(m_ParentTran.position, m_Target.position, Time.deltaTime * m_Damping);
        }

        

        if(m_IsTurning)
        {
            Turning();
        }

        if(m_IsUpCamera)
        {
            UpCameraAnim();
        }
    }

    void Turning()
    {
        Quaternion lRotation = transform.rotation;
        // Only the yaw of this object's rotation is kept; pitch and roll are zeroed in what is
        // written to the parent.
        Vector3 lEuler = new Vector3(0, lRotation.eulerAngles.y);

        // Snap threshold is 0.2 degrees. Example: from 270, ChangeRotation(90) targets 360;
        // eulerAngles stays below 360, so near 359.9 it snaps and the target wraps to 0 for the
        // next turn.
        if (Mathf.Abs((m_NeedAngleY - lEuler.y)) < 0.2f)
        {
            if(m_NeedAngleY == 360)
            {
                m_NeedAngleY = 0;
            }
            lEuler.y = m_NeedAngleY;
            m_IsTurning = false;
        }
        else
        {
            lEuler.y = Mathf.LerpAngle(lEuler.y, m_NeedAngleY, m_TimeRotation * Time.deltaTime);
        }

        m_Compas.rotation = lEuler.y;

        lRotation.eulerAngles = lEuler;
        m_ParentTran.rotation = lRotation;
    }
    void UpCameraAnim()
    {
        m_Transform.localPosition = Vector3.Lerp(m_Transform.localPosition, m_CamerPos, Time.deltaTime * m_Damping);
        // A squared distance under 0.001 is about 0.03 units, where it snaps and clears the flag.
        if((m_Transform.localPosition - m_CamerPos).sqrMagnitude < 0.001f)
        {
            m_Transform.localPosition = m_CamerPos;
            m_IsUpCamera = false;
        }    
    }
    /// <summary>
    /// Change rotation of camera on the given angle value.
    /// </summary>
    /// <param name="p_Angle"> Rotation value on thi angle .</param>
    public void ChangeRotation(float p_Angle)
    {
        // Input during a turn is dropped, not queued.
        if(m_IsTurning)
        {
            return;
        }
        m_IsTurning = true;
        m_NeedAngleY += p_Angle;
        // Only negative totals wrap here, e.g. 0 plus -90 becomes 270; a total of 360 is reset by
        // Turning when it completes.
        if(m_NeedAngleY < 0)
        {
            m_NeedAngleY = 360 + m_NeedAngleY;
        }
    }

    public void IncreaseRadius(float p_Persent)
    {
        // Example: camera 10 units above the target, local z of -8, p_Persent 20: height grows by
        // 2 and z moves back by 1.6 to -9.6, then UpCameraAnim eases there.
        float lHeight = Mathf.Abs(m_Transform.position.y - m_Target.position.y) * (p_Persent / 100);
        float lZdist = Mathf.Abs(transform.localPosition.z) * (p_Persent / 100);
        m_CamerPos = new Vector3(transform.localPosition.x, transform.localPosition.y + lHeight, transform.localPosition.z - lZdist);
        m_IsUpCamera = true;
    }
    public void ResetPosition(bool p_WithUpping = true)
    {
        Vector3 lPos = m_ParentTran.position;
        lPos.x = target.position.x;
        lPos.z = target.position.z;
        m_ParentTran.position = lPos;
    }
    /// <summary>
    /// Say that player is standed and camer should folow to him
    /// </summary>
    public void Standed()
    {
        m_Standed = true;
    }
    /// <summary>
    /// Start upping camera
    /// </summary>
    public void PlayStandup()
    {
        m_Animator.SetTrigger("Upping");
    }
    /// <summary>
    /// Call from animation event end upping
    /// </summary>
    public void EndUpping()
    {
        // A disabled Animator no longer drives the transform, leaving position to this script.
        m_Animator.enabled = false;
    }
}
