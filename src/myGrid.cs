/*
 * A board cell whose child transform is its gem. AddElement destroys any existing children before
 * taking in the new gem and resetting its local position and scale; DestroyElement only clears
 * them. isHaveElement tracks occupancy, and myElement also clears it on removal.
 */
using UnityEngine;
using UnityEngine.UI;

public class myGrid : MonoBehaviour
{
    public bool isHaveElement;

    //添加元素
    public void AddElement(Transform element)
    {
        Transform[] children = transform.GetComponentsInChildren<Transform>();
        if (children.Length > 1)
        {
            for (int i = 0; i < children.Length; i++)
            {
                //判断是否是自己
                if (children[i] != transform)
                {
                    //摧毁子物体
                    Destroy(children[i].gameObject);
                }
            }
        }
        // The children were captured before this reparent and Destroy is deferred to the end of
        // the frame, so the incoming gem is not among those destroyed.
        element.SetParent(transform);
        element.localPosition = Vector3.zero;
        element.localScale = Vector3.one;
        isHaveElement = true;
    }

    //销毁元素
    public void DestroyElement()
    {
        Transform[] children = transform.GetComponentsInChildren<Transform>();
        if (children.Length > 1)
        {
            for (int i = 0; i < children.Length; i++)
            {
                //判断是否是自己
                if (children[i] != transform)
                {
                    //摧毁子物体
                    Destroy(children[i].gameObject);
                }
            }
        }
        isHaveElement = false;
    }

}
