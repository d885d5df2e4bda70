/*
 * Download panel that fetches a file from a URL with WWW, polls its progress every 0.1 s to update
 * a slider and percent label, then saves it via NorvelinSDK.SaveApkFile and hands the saved path
 * to the installer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Norvelin_Upgrade : MonoBehaviour
{
    public event Action onUpgradeCancel      = delegate {};
    
    [SerializeField]
    private Button close;
    [SerializeField]
    private Slider progress;
    [SerializeField]
    private Text   percent;
    [SerializeField]
    private Text   tips;

    private void Awake()
    {
        close.onClick.AddListener(OnUpgradeCancel);
        progress.value = 0.0f;
        percent.text = "0%";
    }
    
    private void OnUpgradeCancel()
    {
        onUpgradeCancel();
    }
    
    public void Show(string url)
    {
        this.gameObject.SetActive(true);
        StartCoroutine(DownloadFile(url));
    }
    
    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    IEnumerator DownloadFile(string url)
    {
        // 文件下载会阻塞主线程,这里绕个弯
        WWW www = new WWW(url);
        // Waits one fixed step before polling starts.
        yield return new WaitForFixedUpdate();
        StartCoroutine(ShowProgress(www));
    }

    IEnumerator ShowProgress(WWW www)
    {
        // Each pass starts a new ShowProgress coroutine until progress reaches 1, so polling
        // repeats about ten times a second.
        yield return new WaitForSeconds(0.1f);
        progress.value = www.progress * 100;
        // Floored, so progress 0.456 shows as "45%".
        percent.text   = string.Format("{0}%", Math.Floor(www.progress * 100));
        
        if (www.progress >= 1.0f)
        {
            // SaveApkFile returns null when the download reported an error, which leads to the
            // error tip below.
            string file = NorvelinSDK.getInstance().SaveApkFile(www);
            if (!string.IsNullOrEmpty(file))
            {
                Debug.Log("apk path:"+file);
                UniAndroidPermission.InstallAPK(file);
            }
            else
            {
                tips.text = "文件下载遇到问题了";
            }
        }
        else
        {
            StartCoroutine(ShowProgress(www));
        }
    }
}
