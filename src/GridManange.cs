/*
 * Runs a match-three board whose cells are indexed in rows of six, with pieces falling toward
 * higher indices; the vertical checks and the refill assume five rows. Start fills the board in a
 * coroutine, regenerating it until it holds no line of three, then enables the per-frame cycle.
 * Update drives that cycle through flags: a scan marks lines and sets _isOver_back, removal
 * follows in the same frame, and when _isRefresh is set pieces drop down, new ones are spawned
 * above and animated in, and each finished tween sets _isBegin_first so the board is scanned
 * again.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class GridManange : MonoBehaviour
{
    public bool isBegin;

    public GameObject prefabElement;
    public GameObject[] Effectsexplode;

    

    //所有的子节点
    private myGrid[] _myChildelements;

    public bool _isBegin_first = true;
    public bool _isRefresh;
    public bool _isOver_back;

    public EventSystem eventSystem;
    public GameObject Effectflow;

    bool isGameStart=false;

    public string prefixSprite = "effectBall_";

    public int TypeNnmber = 6;

    void Awake()
    {
        _myChildelements = transform.GetComponentsInChildren<myGrid>();
        eventSystem = GameObject.Find("EventSystem").transform.GetComponent<EventSystem>();
    }

    // Use this for initialization
    void Start()
    {
        InitGrid();
    }

    // Update is called once per frame
    void Update()
    {
        if (isGameStart)
        {
            if (_isBegin_first && !_isRefresh)
            {
                SignElement();
            }
            // SignElement sets this flag just above, so removal runs in the same frame as the
            // scan.
            if (_isOver_back)
            {
                RemoveElement();
            }
            if (_isRefresh)
            {
                RefreshElement();
            }

        }

    }


    void InitGrid()
    {
        StartCoroutine( CreatGrid());
    }
    IEnumerator CreatGrid()
    {
        // Up to 50 attempts, each filling empty cells, waiting 0.1 seconds and keeping the board
        // only if it has no line. If every attempt has a line, isGameStart stays false and Update
        // does nothing.
        for (int j = 0; j < 50; j++)
        {
            for (int i = 0; i < _myChildelements.Length; i++)
            {
                if (!_myChildelements[i].isHaveElement)
                {
                    GameObject ele = GameObject.Instantiate(prefabElement, Vector3.zero, Quaternion.identity);
                    _myChildelements[i].AddElement(ele.transform);

                }
            }
            yield return new WaitForSeconds(0.1f);

            if (!IsResetGrid())
            {
                transform.localPosition = new Vector3(0, transform.localPosition.y, 0);
                // Halts this generation loop so no further attempts run, and switches on the
                // Update cycle.
                StopAllCoroutines();
                isGameStart = true;
                yield return null;
            }
            else
            {
                // DestroyElement is called on every cell before the next attempt fills the empty
                // cells again.
                for (int i = 0; i < _myChildelements.Length; i++)
                {
                    _myChildelements[i].DestroyElement();
                }
            }
        }
    }




    /// <summary>
    /// 检查是否需要重置
    /// </summary>
    /// <returns></returns>
    public bool IsResetGrid()
    {
        bool hasLine = false;
        for (int j = 0; j < _myChildelements.Length; j++)
        {
            // Horizontal check, for columns 1 to 4 that have a neighbour on each side; j = 7
            // compares cells 6, 7 and 8.
            if (j % 6 != 0 && j % 6 != 5)
            {
                myElement ele1 = _myChildelements[j - 1].GetComponentInChildren<myElement>();
                myElement ele2 = _myChildelements[j].GetComponentInChildren<myElement>();
                myElement ele3 = _myChildelements[j + 1].GetComponentInChildren<myElement>();

                if (ele1 != null && ele2 != null && ele3 != null && ele2.elementType == ele1.elementType && ele2.elementType == ele3.elementType)
                {
                    hasLine = true;
                }
            }
            // Vertical check, for j from 6 to 23 so a cell exists above and below; j = 10 compares
            // 4, 10 and 16, and j + 6 is at most 29.
            if (j < 24 && j > 5)
            {
                myElement ele1 = _myChildelements[j - 6].GetComponentInChildren<myElement>();
                myElement ele2 = _myChildelements[j].GetComponentInChildren<myElement>();
                myElement ele3 = _myChildelements[j + 6].GetComponentInChildren<myElement>();

                if (ele1 != null && ele2 != null && ele3 != null && ele2.elementType == ele1.elementType && ele2.elementType == ele3.elementType)
                {
                    hasLine = true;
                }
            }
        }


        return hasLine;
    }

    /// <summary>
    /// Same scan as IsResetGrid, but every cell of each line is marked for removal and its score
    /// goes up by one per line it belongs to. It clears _isBegin_first and sets _isOver_back even
    /// when nothing matched.
    /// </summary>
    public bool SignElement()
    {
        bool hasLine = false;
        for (int j = 0; j < _myChildelements.Length; j++)
        {
            if (j % 6 != 0 && j % 6 != 5)
            {
                myElement ele1 = _myChildelements[j - 1].GetComponentInChildren<myElement>();
                myElement ele2 = _myChildelements[j].GetComponentInChildren<myElement>();
                myElement ele3 = _myChildelements[j + 1].GetComponentInChildren<myElement>();

                if (ele1 != null && ele2 != null && ele3 != null && ele2.elementType == ele1.elementType && ele2.elementType == ele3.elementType)
                {
                    ele1.isRemove = true;
                    ele2.isRemove = true;
                    ele3.isRemove = true;
                    ele1.score++;
                    ele2.score++;
                    ele3.score++;
                    hasLine = true;
                }
            }
            if (j < 24 && j > 5)
            {
                myElement ele1 = _myChildelements[j - 6].GetComponentInChildren<myElement>();
                myElement ele2 = _myChildelements[j].GetComponentInChildren<myElement>();
                myElement ele3 = _myChildelements[j + 6].GetComponentInChildren<myElement>();

                if (ele1 != null && ele2 != null && ele3 != null && ele2.elementType == ele1.elementType && ele2.elementType == ele3.elementType)
                {
                    ele1.isRemove = true;
                    ele2.isRemove = true;
                    ele3.isRemove = true;
                    ele1.score++;
                    ele2.score++;
                    ele3.score++;
                    hasLine = true;
                }
            }
        }
        _isBegin_first = false;
        _isOver_back = true;
        return hasLine;
    }


    void RemoveElement()
    {
        for (int i = 0; i < _myChildelements.Length; i++)
        {
            myElement ele = _myChildelements[i].GetComponentInChildren<myElement>();
            if (ele != null)
            {
                ele.OnDestroySelf();
            }
        }
        _isOver_back = false;
    }

    void RefreshElement()
    {
        _isRefresh = false;


        //先把每一列最后一行不为空的元素移到空的格子
        for (int j = _myChildelements.Length - 1; j >= 0; j--)
        {
            if (!_myChildelements[j].isHaveElement)
            {
                for (int k = j - 6; k >= 0; k -= 6)
                {
                    if (_myChildelements[k].isHaveElement)
                    {
                        // The lookup depends on the instantiated piece keeping this exact name; if
                        // nothing is found the search keeps going upward.
                        Transform t = _myChildelements[k].transform.Find("Elememt(Clone)");
                        if (t != null)
                        {
                            _myChildelements[k].isHaveElement = false;
                            _myChildelements[j].isHaveElement = true;
                            t.SetParent(_myChildelements[j].transform);
                            t.GetComponent<myElement>().currentParent = t.parent;

                            break;
                        }
                    }
                }
            }
        }
        //补足每一列空出的元素
        for (int j = _myChildelements.Length - 1; j >= _myChildelements.Length - 6; j--)
        {
            for (int i = 0; i < 5; i++)
            {
                if (!_myChildelements[j - i * 6].isHaveElement)
                {
                    for (int a = 0; a < 5 - i; a++)
                    {
                        GameObject ele = GameObject.Instantiate(prefabElement, Vector3.zero, Quaternion.identity);
                        int index = j - (i + a) * 6;
                        _myChildelements[index].AddElement(ele.transform);
                        // A new piece starts (6 - i) cell heights above its own cell, so with i =
                        // 2 it starts 4 heights up and falls into place.
                        ele.transform.localPosition = new Vector3(0, (6 - i) * ele.GetComponent<RectTransform>().rect.height, 0);
                    }
                    break;
                }
            }
        }

        for (int j = _myChildelements.Length - 1; j >= 0; j--)
        {
            Transform t = _myChildelements[j].transform.Find("Elememt(Clone)");
            if (t != null)
            {
                // Only moved or new pieces have a non-zero offset. Input is disabled while they
                // animate, and each tween's completion sets _isBegin_first and turns input back
                // on.
                if (t.localPosition != Vector3.zero)
                {
                    GuanEventSystem();
                    t.DOLocalMove(Vector3.zero, 1.5f).SetEase(Ease.InOutQuint).OnComplete(DaSign);
                }
            }
        }
        GameCrl.Instance.DeScore(false);
    }

    void DaSign()
    {
        _isBegin_first = true;
        DaEventSystem();
    }

    public void DaEventSystem()
    {
        eventSystem.enabled = true;
    }
    public void GuanEventSystem()
    {
        eventSystem.enabled = false;
    }
}
