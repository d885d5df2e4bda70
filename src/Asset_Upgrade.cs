/*
 * Downloads a queue of URLs one after another into the app's persistent data folder and shows
 * progress on a slider and a percent label. Create hands over the queue and the finish callback.
 * Each finished coroutine saves its file, then either starts the next download or calls the
 * callback. Update polls the active request every frame to refresh the display.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class Asset_Upgrade : MonoBehaviour {


	protected  string PATH{
		get{
			return Application.persistentDataPath;
		}
	}

	[SerializeField]
	private Button close;

    [SerializeField]
    private Slider progress;

    [SerializeField]
    private Text percent;

    [SerializeField]
    private Text tips;

    void Awake()
    {
        close.onClick.AddListener(OnUpgradeCancel);
        progress.value = 0;
        percent.text = "0%";
    }

    void OnUpgradeCancel()
    {
        onUpgradeCancel();
    }

	private Queue<string> list;
	
	public event Action onFinish = delegate {};

	public event Action onUpgradeCancel = delegate {};

	public void Create (Queue<string> queue,Action callback)
    {
        gameObject.SetActive(true);

        list = queue;

		// Assigning the callback replaces every handler already added to onFinish.
		onFinish = callback;

		if (queue.Count > 0) {
			DownloadQueue ();
		} else if (onFinish != null) {
			onFinish ();
		}
	}

    public void Hide()
    {
        gameObject.SetActive(false);
    }
	
	private void DownloadQueue()
	{
		// Dequeue runs before the coroutine starts, so list.Count afterwards counts only the URLs
		// still waiting.
		StartCoroutine (DownloadFile (list.Dequeue ()));
	}

	IEnumerator DownloadFile (string url)
	{
		using (WWW www = new WWW (url)) {
            _www = www;
			yield return www;
			// A failed download stops the queue with its error, so onFinish never reports it done.
			if (SaveFile (www) == null) {
				_www = null;
				tips.text = www.error;
				yield break;
			}
			if (list.Count > 0) {
				DownloadQueue ();
			}else {
                _www = null;
                if (onFinish != null) {
                    onFinish();
                }
			}
		}
	}

    WWW _www;
    void Update()
    {
        if(_www != null)
        {
            // Floor keeps the label below 100% until the request is done; a progress of 0.996
            // shows 99%.
            percent.text = $"{System.Math.Floor(_www.progress * 100)}%";
            progress.value = _www.progress * 100;
        }
    }

	private string SaveFile (WWW www)
	{
		if (www == null || !string.IsNullOrEmpty (www.error)) {
			return null;
		}
		
		Uri uri = new Uri (www.url);
		// Example: for the URL path /a/b/c/d/x.bin, arr is [a,b,c,d,x.bin]. The file name is
		// x.bin, and the loop below creates PATH/c and then PATH/c/d, so the first two segments
		// are not mirrored locally.
		string[] arr = uri.AbsolutePath.Split (new char[]{'/'}, StringSplitOptions.RemoveEmptyEntries);
		
		string filename = arr [arr.Length - 1];
		
		string file = PATH;
		
		DirectoryInfo downloadPath = new DirectoryInfo (file);
		if (!downloadPath.Exists) {
			downloadPath.Create ();
		}
		
		for (int i = 2; i < arr.Length-1; i++) {
			file += "/" + arr [i];
			
			DirectoryInfo subDir = new DirectoryInfo (file);
			if (!subDir.Exists) {
				subDir.Create ();
			}
		}
		
		FileInfo fileInfo = new FileInfo (file + "/" + filename);
		// An existing file with the same name is deleted so the new bytes replace it rather than
		// being appended.
		if (fileInfo.Exists) {
			fileInfo.Delete ();
		}
		
		var fs = fileInfo.Create ();
		
		BinaryWriter bw = new BinaryWriter (fs);
		
		bw.Write (www.bytes);
		
		bw.Close ();
		
		return fileInfo.FullName;
	}
}
