/*
 * Turns its own Button into a panel switch: a click activates every ShowPanel entry and
 * deactivates every HidePanel entry. When CloseAni is set, it is activated first and the switch
 * waits 0.6 seconds through Invoke, which finds ShowTrue by its name.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WindowsClose : MonoBehaviour {

    //按钮
    private Button Btn;
    //显示的面板
    public GameObject[] ShowPanel;
    //隐藏面板
    public GameObject[] HidePanel;
    //移动的面板
    public GameObject CloseAni;

    private void Start()
    {
        Btn = transform.GetComponent<Button>();
        Btn.onClick.AddListener(()=> { ShowWindow(); });
    }

    //显示面板
    void ShowWindow()
    {
        if (CloseAni)
        {
            CloseAni.SetActive(true);
            Invoke("ShowTrue", 0.6f);
        }
        else
        {
            ShowTrue();
        }
    }


    void ShowTrue()
    {
        for (int i = 0; i < ShowPanel.Length; i++)
        {
            ShowPanel[i].SetActive(true);
        }

        for (int i = 0; i < HidePanel.Length; i++)
        {
            HidePanel[i].SetActive(false);
        }
    }
}
