/*
 * Delivers a stored message to the first agent this object touches, then moves its pooled object's
 * registration to the ground tile beneath it and removes this component. SetMessage must run
 * first, or agent contacts do nothing.
 */
using UnityEngine;

public class MessageDeliverer : MonoBehaviour
{
    private MainLogic sender;
    private Message message;
    /// <summary>
    /// When false, every collision and trigger contact is ignored.
    /// </summary>
    public bool isEnabled = true;

    public void SetMessage(Message message, MainLogic sender)
    {
        this.sender = sender;
        this.message = message;
    }

    public void OnCollisionEnter(Collision collision)
    {
        touch(collision.transform);
    }

    public void OnTriggerEnter(Collider other)
    {
        touch(other.transform);
    }

    private void touch(Transform tr)
    {
        // Vision-tagged colliders are skipped, so sensing volumes never count as contact.
        if (!isEnabled ||tr.CompareTag("Vision"))
        {
            return;
        }

        if (tr.CompareTag ("Floor"))
        {
            FindFloor();
            Destroy(this);
            return;
        }

        MainLogic targetLogic = (MainLogic)ComponentSeeker.FindComponentInGameObject(tr.gameObject,
            typeof(MainLogic), ComponentSeeker.SeekPriority.Child);

        if (sender == targetLogic)
        {
            return;
        }

        
        // If any of the three is null, nothing is delivered and the component stays, waiting for
        // another touch.
        if (targetLogic != null && targetLogic.Communication != null && message != null)
        {   
            targetLogic.Communication.ReceiveCommand(this.message);
            FindFloor();
            Destroy(this);
        }

    }

    private void FindFloor()
    {
        // Only Ground-layer colliders within 0.5 units are found, and the first one's tile is
        // used.
        LayerMask mask = 1 << LayerMask.NameToLayer("Ground");
        Collider[] grounds = Physics.OverlapSphere(
          transform.position, 0.5F, mask);
        UnityPoolObject poolObject = gameObject.GetComponent<UnityPoolObject>();
        if (grounds.Length > 0)
        {
            // A missing WorldTile or UnityPoolObject is logged rather than thrown, so the caller's
            // Destroy still runs.
            try
            {
                WorldGeneration.TileSeed tile =
                  grounds[0].GetComponent<WorldGeneration.WorldTile>().tileSeed;
                poolObject.tileSeed.PopTileObject(poolObject.name);
                tile.MovingTileObject(poolObject);
            }
            catch
            {
                Debug.LogError("Error register at floor, object: " + gameObject.name);
            }
        }
    }


}
