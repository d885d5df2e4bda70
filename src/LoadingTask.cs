/*
 * Hands each item of a list to a callback, running some of them at once and the rest one per frame
 * while the component stays enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadingTask : MonoBehaviour
{
    public delegate bool DoTaskCallback(object data);

    private List<object> tasks = null;
    private DoTaskCallback callback = null;

    /// <summary>
    /// The list is consumed in place, so the caller's list shrinks as items run.
    /// </summary>
    public void RunTask(List<object> tasks, DoTaskCallback callback, int initCnt)
    {
        this.tasks = tasks;
        this.callback = callback;
        enabled = true;

        // 바로 실행할 cnt
        for (int i = 0; i < initCnt;)
        {
            if (DoTask())
                i++;
        }
    }

    private bool DoTask()
    {
        if (callback == null || tasks == null)
        {
            enabled = false;
            return true;
        }

        if (tasks.Count <= 0)
            return true;

        object o = tasks[0];

        bool ret = callback(o);

        tasks.RemoveAt(0);

        // Disabling on an empty list stops Update from polling.
        enabled = tasks.Count != 0;

        return ret;
    }

    private void Update()
    {
        DoTask();
    }
}
