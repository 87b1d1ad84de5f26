/*
 * Each frame, places this object at Offset from Target and aims its forward axis along the line
 * from the main camera through it.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour
{
    public GameObject Target;
    public Vector3 Offset = new Vector3(0, 3, 0);

    void Update()
    {
        transform.position = Target.transform.position + Offset;
        Vector3 pos = transform.position * 2 - Camera.main.transform.position;
        transform.LookAt(pos);
        OnUpdate();
    }

    protected virtual void OnUpdate()
    {
    }
}
