/*
 * Gives lazy access to a single JobMaker component, creating a new "JobMaker" GameObject to hold
 * it on first use.
 */
using UnityEngine;

public class JobMaker : MonoBehaviour {

    static JobMaker jobMakerObject;
    public static JobMaker jobMaker {
        get {
            if (!jobMakerObject) {
                GameObject jobMakerGameObject = new GameObject("JobMaker");
                jobMakerObject = jobMakerGameObject.AddComponent<JobMaker>();
            }
            return jobMakerObject;
        }
    }
}
