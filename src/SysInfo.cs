/*
 * Shows the current time as HH:mm and the date as MM-dd in two Text fields, using a coroutine
 * started in Awake that redraws them once a minute.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SysInfo : MonoBehaviour
{
    // Text not TextMesh
    [SerializeField]
    private Text dateBar;

    [SerializeField]
    private Text timeBar;

    void Awake()
    {
        StartCoroutine(UpdataTime());
    }

    IEnumerator UpdataTime()
    {
        var now = System.DateTime.Now;
        timeBar.text = string.Format("{0:D2}:{1:D2}", now.Hour, now.Minute);
        dateBar.text = string.Format("{0:D2}-{1:D2}", now.Month, now.Day);
        // The first wait lines up with the next minute, so at 10:15:42 it waits 18 seconds, and
        // later waits last 60 seconds.
        yield return new WaitForSeconds(60 - now.Second);
        while (true)
        {
            now = System.DateTime.Now;
            timeBar.text = string.Format("{0:D2}:{1:D2}", now.Hour, now.Minute);
            dateBar.text = string.Format("{0:D2}-{1:D2}", now.Month, now.Day);
            yield return new WaitForSeconds(60);
        }
    }
}
