/*
 * Rotates banner images inside a clipped content rect, sliding to the next one every 5 seconds or
 * in response to a horizontal swipe. Start requests one texture per banner entry, and each texture
 * that loads is cropped into a sprite and appended to textures. The Slide coroutine moves the
 * content between currentBanner and nextBanner and then schedules itself again. running blocks
 * clicks and swipes while a slide is in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlideBanner : MonoBehaviour
{
    [SerializeField] private RectTransform content;
	[SerializeField] private BannerItem currentBanner;
	[SerializeField] private BannerItem nextBanner;
	/// <summary>
	/// Loaded banners as (list index, texture) pairs, in the order their loads complete.
	/// </summary>
	[SerializeField] private List<KeyValuePair<long, Texture2D>> textures = new List<KeyValuePair<long, Texture2D>>();

    /// <summary>
    /// Index into textures of the banner currently shown.
    /// </summary>
    private int cursor;
    private float startTime;
    /// <summary>
    /// True from the end of a slide's delay until the slide finishes.
    /// </summary>
    private bool running;
    private Vector2 startPos = Vector2.zero;

    protected void Start()
    {
		currentBanner.SetSize (new Vector2 (content.rect.width, content.rect.height));

		nextBanner.SetSize (new Vector2 (content.rect.width, content.rect.height));
		nextBanner.gameObject.SetActive (false);

		List<string> list = MixDataManager.getInstance ().Banners;
		for (int i = 0; i < list.Count; i++) {
			// The list index is passed as the id, and the callback hands it on to AddItem.
			FileManager.getInstance ().LoadTexture (i, list [i], true, (long _id, Texture2D texture) => {
				if (texture != null)
				{
					AddItem (_id, texture);
				}
			});
		}

		cursor = 0;
    }

    void OnEnable()
    {
        running = false;
        // Enabling the object again starts a fresh 5-second timer toward the next banner.
        StartCoroutine(Slide(5f, -1));
    }

	public void AddItem(long id, Texture2D tex)
	{
		Rect rc = content.rect;
		// Crops the centre of the texture to at most the content size. For example, an 800x300
		// texture in a 600x200 rect gives a crop of 600x200 starting at (100, 50).
		float width = Mathf.Min(content.rect.width, tex.width);
		float height = Mathf.Min(rc.height, tex.height);
		float x = Mathf.Max((tex.width - width) / 2, 0);
		float y = Mathf.Max((tex.height - height) / 2, 0);
		Rect size = new Rect(x, y, width, height);
		Sprite sp = Sprite.Create(tex, size, new Vector2(0.5f,0.5f));
		// The first banner that loads is shown at once in both slots.
		if (textures.Count == 0)
        {
			currentBanner.SetImage (id, sp);
			nextBanner.SetImage (id, sp);
        }
		textures.Add(new KeyValuePair<long, Texture2D>(id, tex));
	}

	IEnumerator Slide(float delay, int dir)
    {
        yield return new WaitForSeconds(delay);

        running = true;

		if (textures.Count > 0)
		{
			// dir -1 moves forward and dir 1 moves back, with wraparound. For example, with 4
			// banners and cursor 3, dir -1 gives (3+4+1)%4 = 0 and dir 1 gives (3+4-1)%4 = 2.
			cursor = (cursor + textures.Count - dir) % textures.Count;

			Rect rc = content.rect;
			Texture2D tex = textures[cursor].Value;
			float width = Mathf.Min(content.rect.width, tex.width);
			float height = Mathf.Min(rc.height, tex.height);
			float x = Mathf.Max((tex.width - width) / 2, 0);
			float y = Mathf.Max((tex.height - height) / 2, 0);
			Rect size = new Rect(x, y, width, height);
			Sprite sp = Sprite.Create(tex, size, new Vector2(0.5f,0.5f));

			nextBanner.gameObject.SetActive(true);
            if (dir < 0)
            {
				content.anchoredPosition = Vector2.zero;
				nextBanner.SetImage (textures [cursor].Key, sp);
			}
			else
			{
				// When moving back, nextBanner takes the old image, currentBanner receives the new
				// one, and the content starts one width to the left before sliding back to 0.
				content.anchoredPosition = new Vector2(-content.rect.width, 0f);
				nextBanner.Copy(currentBanner);
				currentBanner.SetImage (textures [cursor].Key, sp);
			}

            float time = 0.0f;
			// The slide lasts about one second of frame time, and Lerp clamps the final step to
			// its end value.
			while (time < 1.0f)
 			{
                time += Time.deltaTime;
				float xPos = dir < 0 ? Mathf.Lerp(0f, - content.rect.width, time) : Mathf.Lerp(- content.rect.width, 0f, time);
				content.anchoredPosition = new Vector2(xPos, 0f);
                yield return new WaitForEndOfFrame();
			}
			// Resets the content and places the new sprite in currentBanner, so every slide ends
			// in the same layout.
			content.anchoredPosition = Vector2.zero;
			currentBanner.SetImage (textures [cursor].Key, sp);
			nextBanner.gameObject.SetActive(false);
        }

        running = false;
		// Each slide schedules the next automatic forward slide.
		StartCoroutine(Slide(5f, -1));
    }

	void Update()
	{
		// Keeps both banners sized to the content rect every frame.
		currentBanner.SetSize (new Vector2 (content.rect.width, content.rect.height));
		nextBanner.SetSize (new Vector2 (content.rect.width, content.rect.height));
	}

    public void onPressed()
    {
        startTime = Time.realtimeSinceStartup;
        if (Input.touchCount >= 1)
        {
            Touch touch = Input.GetTouch(0);
            startPos = touch.position;
        }
        else if(Input.GetMouseButtonDown(0))
        {
            startPos = Input.mousePosition;
        }
    }

    public void onRelease()
    {
        Vector2 endPos = startPos;
        if (Input.touchCount >= 1)
        {
            Touch touch = Input.GetTouch(0);
            endPos = touch.position;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            endPos = Input.mousePosition;
        }

        // A release within 1 second after moving more than 50 pixels horizontally counts as a
        // swipe; anything else counts as a tap. For example, 0.4 s and -120 px slides forward.
        if (1f > (Time.realtimeSinceStartup - startTime) && 50f < Mathf.Abs(endPos.x - startPos.x))
        {
            onDrag(endPos.x - startPos.x);
        }
        else
        {
            onClick();
        }
    }

    void onClick()
    {
        if (!running)
		{
			currentBanner.onClick ();
		}
    }

    void onDrag(float dir)
    {
        if (!running)
        {
            // Cancels the pending timed slide so that the swipe slides at once.
            StopAllCoroutines();
            StartCoroutine(Slide(0f, dir < 0f ? -1 : 1));
        }
    }

}
