/*
 * Scrolls a lottery strip by moving its own RectTransform and brings it to rest on a chosen
 * result. LotteryStart enables Update with a random signed target speed that the current speed
 * eases toward. LotteryEnd stores the result, lowers the target speed and starts a five-step
 * countdown that onItemScrollEnd decrements on each scrolled item. When the countdown reaches
 * zero, the scrolled item becomes the focus. Once that focus is the third child, Update snaps the
 * strip to y 160, raises onLotteryEnd and marks the item selected.
 */
using UnityEngine;

using System;

public class LotteryDelegate : MonoBehaviour {
    [SerializeField]
    private Lottery lottery;

    [SerializeField]
    private float initSpeed;

    [SerializeField]
    private LotteryStep step;

    [SerializeField]
    private LotteryEvent onLotteryEnd;

    private float speed;

    private float tSpeed;

    private float time;

    /// <summary>
    /// -1 means no result is pending; at 0 the next scrolled item is given result_id and becomes
    /// the focus.
    /// </summary>
    private int wait = -1;

    private long result_id;

    private Vector2 focusAnchor = Vector2.zero;

    private Transform focus;

    public float Speed {
        get {
            return tSpeed;
        }
    }

    void Awake() {
        enabled = false;
        focus = null;
    }

    void Update() {
        if(focus == transform.GetChild(2)) {
            RectTransform rt = transform as RectTransform;
            Vector2 ap = rt.anchoredPosition;

            // The snap easing runs thirty times faster than the spin easing, so it finishes in
            // about a third of a second.
            time += Time.deltaTime * 3.0f;
            if(time < 1.0f) {
                ap.y = Mathf.Lerp(focusAnchor.y, 160.0f, Mathf.Clamp01(time));
                rt.anchoredPosition = ap;
            }
            else {
                time = 1.0f;
                ap.y = 160.0f;
                rt.anchoredPosition = ap;

                onLotteryEnd.Invoke(step);
                focus.SendMessage("Selected", true);
                enabled = false;
            }
        }
        else {
            time += Time.deltaTime * 0.1f;
            speed = Mathf.Lerp(speed, tSpeed, Mathf.Clamp01(time));
            (transform as RectTransform).anchoredPosition += Vector2.up * speed * Time.deltaTime;
        }
    }

    public bool onItemScroll(Transform item, ScrollDirection dir) {
        // 选中自动更新数据
        return lottery.onItemScroll(item, wait == 0 ? result_id : 0, dir);
    }

    public bool onItemScrollEnd(Transform item, ScrollDirection dir) {
        if(wait == 0)
            focus = item;
        else
            item.SendMessage("Selected", false);

        // Records where the snap starts when the focus sits one step from the third child in the
        // scroll direction.
        if(focus == transform.GetChild(1) && dir == ScrollDirection.UP || focus == transform.GetChild(3) && dir == ScrollDirection.DOWN) {
            time = 0.0f;
            focusAnchor = (transform as RectTransform).anchoredPosition;
        }

        wait -= 1;
        return true;
    }

    public void LotteryStart() {
        enabled = true;
        speed = 0f;
        time = 0f;
        tSpeed = initSpeed;
        wait = -1;
        result_id = 0;

        if(initSpeed > 0f) {
            tSpeed = UnityEngine.Random.Range(0f, 1f);
        }
        else if(initSpeed < 0f) {
            tSpeed = UnityEngine.Random.Range(-1f, 0f);
        }
        else {
            tSpeed = UnityEngine.Random.Range(-1f, 1f);
        }

        // Maps the random value away from zero, so the spin runs between 2000 and 2400 in either
        // direction: 0.5 gives 2200, and -0.25 gives -2100.
        tSpeed = tSpeed > 0f ? tSpeed * 400f + 2000f : tSpeed * 400f - 2000f;

        focus = null;
        this.gameObject.BroadcastMessage("Selected", false);
    }

    public void LotteryEnd(long result) {
        Debug.Log("LotteryEnd");

        result_id = result;
        enabled = true;
        if(tSpeed > 0f) {
            tSpeed = 450f;
        }
        else {
            tSpeed = -810f;
        }
        time = 0f;
        wait = 5;
        focus = null;
    }
};
