/*
 * Each time the object is enabled, it eases its local position toward the origin; within 10 units
 * it snaps to y -200 and disables itself, ready for the next enable.
 */
using UnityEngine;

public class TextMove : MonoBehaviour {

    private bool isMove;
    private void OnEnable()
    {
        isMove = true;
    }

    void Update()
    {
        if(Vector3.Distance(transform.localPosition, Vector3.zero) <= 10)
        {
            isMove = false;
            transform.localPosition= new Vector3(0,-200,0);
            transform.gameObject.SetActive(false);
            return;
        }
        if (isMove)
        {
            transform.localPosition=Vector3.Lerp(transform.localPosition, Vector3.zero, Time.deltaTime *2);
        }
    }
}
