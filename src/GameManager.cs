/*
 * Shared helpers reached through a lazily created singleton: toggling objects, linear DOTween
 * moves and fades with an optional completion callback, picking random items without reusing a
 * position, formatting a number as two padded parts, and playing a clip on a source.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager
{
    private static GameManager instance;
    public static GameManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameManager();
            }
            return instance;
        }
    }

    public void SetActives(GameObject Obj, bool SetBool)
    {
        if (Obj == null)
            return;

        if (Obj.activeSelf != SetBool)
        {
            Obj.SetActive(SetBool);
        }
    }

    public void Move(Transform Pos, Vector3 Trans, float Times, Action action = null)
    {
        var tween = Pos.transform.DOMove(Trans, Times).SetEase(Ease.Linear);
        tween.onComplete = () =>
        {
            action?.Invoke();
        };
    }

    public void Fade(CanvasGroup Pos, float Trans, float Times, Action action = null)
    {
        var tween = Pos.DOFade(Trans, Times).SetEase(Ease.Linear);
        tween.onComplete = () =>
        {
            action?.Invoke();
        };
    }


    /// <summary>
    /// 取指定个数的不重复的随机数
    /// </summary>
    /// <param name="nums"> 原始数组 </param>
    /// <param name="count">要取的个数</param>
    /// <returns> 去的随机书的数组 </returns>
    public List<int> MyRandom(List<int> nums, int count)
    {
        // Asking for more items than exist logs an error and returns null, so callers must handle
        // null.
        if (count > nums.Count)
        {
            Debug.LogError("要取的个数大于数组长度！");
            return null;
        }

        List<int> newNums = new List<int>();
        List<int> index = new List<int>();
        for (int i = 0; i < nums.Count; i++)
        {
            index.Add(i);
        }

        int randomIndex = 0;
        // Each pass draws a random remaining position and removes it, stopping once count items
        // are taken. With nums [4,7,9] and count 2 the loop runs while more than one position is
        // left, giving for example [9,4]; equal values in nums can still both appear.
        while (index.Count > nums.Count - count)
        {
            randomIndex = UnityEngine.Random.Range(0, index.Count); //取出第i个随机数
            newNums.Add(nums[index[randomIndex]]);
            index.Remove(index[randomIndex]);
        }

        return newNums;
    }


    public string UpdateTime(int inputTime)
    {
        int hours = inputTime / 60;
        int minutes = inputTime % 60;
        // Both parts are padded to two digits and joined without a separator, so 125 gives "02"
        // and "05" and returns "0205".
        string hoursText = hours < 10 ? "0" + hours : hours.ToString();

        string minutesText = minutes < 10 ? "0" + minutes : minutes.ToString();
        return hoursText + minutesText;
    }

    public void Sound(AudioSource source,AudioClip Cilp)
    {
        if (source == null)
            return;
        if(source.clip !=Cilp)
        {
            source.clip = Cilp;
        }
        // Plays only when the saved Sound value is 0, which is also what GetInt returns when the
        // key was never set.
        if (PlayerPrefs.GetInt("Sound") == 0)
            source.Play();
    }
}
