/*
 * Each frame, moves this object onto PosToCopy and turns it in the 2D plane so its up axis points
 * at LookAtObject; either target may be null.
 */
using UnityEngine;

public class CopyPos : MonoBehaviour
{

    GameObject PosToCopy;
    GameObject LookAtObject;

    bool Done;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (!Done)
        {
            if (PosToCopy != null)
            {
                transform.position = PosToCopy.transform.position;
            }

            if (LookAtObject != null)
            {
                Vector3 adjacent = LookAtObject.transform.position - transform.position;
                // Atan2(x, y) is the angle clockwise from up, and negating it for the z rotation
                // turns up toward the target; for example, a target to the right gives 90° and a z
                // rotation of -90.
                float rotation = Mathf.Atan2(adjacent.x, adjacent.y) * Mathf.Rad2Deg;

                transform.rotation = Quaternion.Euler(new Vector3(0, 0, -rotation));
            }
        }
    }

    public void SetPosToCopy(GameObject ObjectToMimic)
    {
        PosToCopy = ObjectToMimic;
    }

    public void SetLookAtObject(GameObject ObjectToLookAt)
    {
        LookAtObject = ObjectToLookAt;
    }

    public void DoneCounting()
    {
        gameObject.SetActive(false);
    }
}
