/*
 * A three-reel lottery screen. Item icons are downloaded first, and once enough have arrived, six
 * cells of each reel are filled. Play spins all reels and asks the server for a draw, and the
 * reply enables each reel's stop button. onStopGame picks the id each reel lands on and records it
 * in steps. onLotteryEnd marks each reel as settled, and after all three it grants and shows the
 * prize or shows a miss dialog. Reset uses LotteryManager's limit, used count and cooldown to
 * decide whether play is available.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Collections;

public class Lottery : UIView
{
    [SerializeField]
    private RectTransform content;
    [SerializeField]
    private ControlGroup leftGroup;
    [SerializeField]
    private ControlGroup middleGroup;
    [SerializeField]
    private ControlGroup rightGroup;
    [SerializeField]
    private CountDownText tips;
    [SerializeField]
    private ExtButton play;
    [SerializeField]
    private ExtButton close;
    [SerializeField]
    private Text timeLabel;
    [SerializeField]    //返回按钮
    private ExtButton back;
    [SerializeField]
    private Sprite coin;
    [SerializeField]
    private Sprite ticket;
    [SerializeField]
    private Sprite point;
    [SerializeField]
    private Sprite doll;
    [SerializeField]
    private RewardPad rewardPad;

    [SerializeField]
    private ExtButton help;

    /// <summary>
    /// One reel: a scrolling grid driven by its delegate, a mask that blocks touches while the reel
    /// is active, a stop button, and two animations. Its Ready, Start and Finish steps control the
    /// stop button across a spin.
    /// </summary>
    [Serializable]
    public class ControlGroup
    {
        [SerializeField]
        private ScrollGrid grid;
        [SerializeField]
        private LotteryDelegate dele;
        [SerializeField]
        private Image mask;
        [SerializeField]
        private ExtButton tapStop;
        [SerializeField]
        private UVAnimation anim;
        [SerializeField]
        private SpineAnimation spine;

        public void onCreate(UnityAction callback)
        {
            mask.color = new Color(0, 0, 0, 0);
            mask.raycastTarget = false;
            grid.onItemScroll += dele.onItemScroll;
            grid.onItemScrollEnd += dele.onItemScrollEnd;
            // The lottery's stop callback is added before onClick, which disables the button, so
            // each tap stops the reel once per spin.
            tapStop.onClick.AddListener(callback);
            tapStop.onClick.AddListener(onClick);
            Finish();
        }

        public void SetInfo(int idx, long id, string name, Sprite sprite)
        {
            // idx is a child index of the grid, so the grid needs at least six children for
            // InitScene's loop.
            grid.transform.GetChild(idx).GetComponent<UILotteryItem>().SetInfo(id, name, sprite);
        }

        private void onClick()
        {
            tapStop.interactable = false;
        }

        public void LotteryStart()
        {
            dele.LotteryStart();
            anim.FadeIn(dele.Speed);
            spine.Play(true);
        }

        public void LotteryEnd(long bonus)
        {
            dele.LotteryEnd(bonus);
            anim.FadeOut();
            spine.Play(false);
        }

        /// <summary>
        /// The stop button shows with its blink reset but stays disabled until Start runs after the
        /// server reply.
        /// </summary>
        public void Ready()
        {
            mask.raycastTarget = true;
            tapStop.gameObject.SetActive(true);
            tapStop.interactable = false;
            tapStop.GetComponent<Blink>().Reset(0);
        }

        public void Start()
        {
            mask.raycastTarget = true;
            tapStop.gameObject.SetActive(true);
            tapStop.interactable = true;
        }

        public void Finish()
        {
            // Releases the mask and hides the stop button, which returns the reel to idle.
            mask.raycastTarget = false;
            tapStop.gameObject.SetActive(false);
        }
    }

    private class Item
    {
        public long id;
        public Sprite sprite;
    }

    /// <summary>
    /// init makes InitScene run only once; answered counts texture callbacks, failed loads
    /// included.
    /// </summary>
    private bool init = false;
    private int answered = 0;
    private List<Item> items = new List<Item>();
    private HttpMessage.LotteryResult lottery = new HttpMessage.LotteryResult();
    /// <summary>
    /// Reel to landed item id. An id stays positive while the reel is stopping and is negated by
    /// onLotteryEnd when that reel settles.
    /// </summary>
    private Dictionary<LotteryStep, long> steps = new Dictionary<LotteryStep, long>();
    private static int cur = 0;

    protected override void onCreate()
    {
        base.onCreate();
        play.onClick.AddListener(onPlayGame);
        play.transform.Find("Mask/LightBar").gameObject.SetActive(play.interactable);
        
        leftGroup.onCreate(() => onStopGame(LotteryStep.Left));
        middleGroup.onCreate(() => onStopGame(LotteryStep.Middle));
        rightGroup.onCreate(() => onStopGame(LotteryStep.Right));

        back.onClick.AddListener(() => onClose(0));
        close.onClick.AddListener(() => onClose(1));
        help.onClick.AddListener(onHelp);
        foreach (var pair in SingletonBehaviour<LotteryManager>.getInstance().AllItems)
        {
            // The dictionary key is passed as the id and comes back in onTextureLoaded to pair the
            // sprite with its item.
            SingletonBehaviour<FileManager>.getInstance().LoadTexture(pair.Key, pair.Value.icon, true, onTextureLoaded);
        }

        // Dismissing the reward pad prepares the screen for another draw; a finished cooldown
        // countdown enables play.
        rewardPad.onClick += Reset;
        tips.onFinish += () => play.interactable = true;
        Reset();
    }

    protected override void onDestroy()
    {
        base.onDestroy();
        // The sprites built from downloaded textures are destroyed, then a collection is forced.
        foreach (Item item in items)
            Destroy(item.sprite);
        GC.Collect();
    }

    private void onTextureLoaded(long id, Texture2D texture)
    {
        if (texture != null)
        {
            Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            items.Add(new Item() { id = id, sprite = sp });
        }

        // The reels are filled once six icons are loaded, or once every item's icon has answered
        // if fewer items exist. Icons that arrive later only go into the random pool.
        answered++;
        // Example: with four items, three icons loaded and one failed, answered reaches 4 with
        // three sprites, so the reels are filled.
        if (items.Count >= 6 || (answered == SingletonBehaviour<LotteryManager>.getInstance().ItemCount && items.Count > 0))
        {
            if (!init)
            {
                InitScene();
            }
        }
    }

    private void InitScene()
    {
        if (init) { return; }
        init = true;
        for (int i = 0; i < 6; ++i)
        {
            // The modulo repeats items when fewer than six exist: with three, the cells get items
            // 0,1,2,0,1,2.
            Item item = items[i % items.Count];
            string name = SingletonBehaviour<LotteryManager>.getInstance().getItemName(item.id);
            Sprite sprite = item.sprite;
            leftGroup.SetInfo(i, item.id, name, sprite);
            middleGroup.SetInfo(i, item.id, name, sprite);
            rightGroup.SetInfo(i, item.id, name, sprite);
        }
    }

    IEnumerator getLottery()
    {
        // The previous draw's result is cleared, so a refused draw lands as a miss.
        lottery.errcode = 0;
        lottery.id = 0;
        lottery.bonus = 0;
        lottery.count = 0;
        yield return new WaitForEndOfFrame();

        // A zero errcode fills the result; any other code keeps the cleared values. Either way,
        // every reel's stop button is enabled.
        SingletonBehaviour<HttpRequest>.getInstance().Request(new HttpMessage.LotteryRequest(), (HttpMessage.LotteryResult result) =>
        {
            if (result.errcode == 0)
            {
                lottery.itemid = result.itemid;
                lottery.bonus = result.bonus;
                lottery.count = result.count;

                SingletonBehaviour<LotteryManager>.getInstance().AddLog(lottery.bonus, lottery.count);
                // The shown item's id is derived from the bonus type and count.
                lottery.id = SingletonBehaviour<LotteryManager>.getInstance().getItemId(lottery.bonus, lottery.count);
            }
            leftGroup.Start();
            middleGroup.Start();
            rightGroup.Start();
        });
    }

    private void onClose(int type)
    {
        // The shop slides in from the left edge while the lottery slides out to the right and
        // removes itself when its move ends.
        Shop shop = UIRoot.Root.AddView<Shop>("UI/U_Shop", Vector3.zero, Vector3.one, Quaternion.identity);
        shop.ShowInfobar(false);
        shop.Move(new Vector2(-ScreenMonitor.Width, 0), Vector2.zero, null);
        Move(
            Vector2.zero,
            new Vector2(ScreenMonitor.Width, 0),
            RemoveView
        );
    }

    private void onPlayGame()
    {
        // The play button stays hidden until Reset shows it again.
        play.gameObject.SetActive(false);

        leftGroup.Ready();
        leftGroup.LotteryStart();

        middleGroup.Ready();
        middleGroup.LotteryStart();

        rightGroup.Ready();
        rightGroup.LotteryStart();

        // Reels spin right away, before the server answers; stopping becomes possible only after
        // the reply.
        StartCoroutine(getLottery());
    }

    private void onStopGame(LotteryStep step)
    {
        // With a won id every reel lands on it. Otherwise, the first reel stopped gets a random
        // item, the second copies it, and the third gets a different item whenever more than one
        // exists. With ids 5,7,9, for example, the result is 7,7 and then 5 or 9, so it never
        // matches.
        lock (steps)
        {
            long id = lottery.id;
            if (id <= 0)
            {
                if (steps.Count == 0)
                {
                    int idx = UnityEngine.Random.Range(0, items.Count);
                    id = items[idx].id;
                }
                else if (steps.Count == 1)
                {
                    foreach (var pair in steps)
                    {
                        // Math.Abs is needed because the stored id may already be negated if that
                        // reel has settled.
                        id = Math.Abs(pair.Value);
                        break;
                    }
                }
                else if (steps.Count == 2)
                {
                    // With a single item the third reel can only match the first.
                    foreach (var pair in steps)
                    {
                        // Both stored ids share one absolute value here, so whichever entry comes
                        // first gives the same id.
                        id = Math.Abs(pair.Value);
                        break;
                    }
                    if (items.Count > 1)
                    {
                        int idx = 0;
                        do
                        {
                            idx = UnityEngine.Random.Range(0, items.Count);
                        } while(items[idx].id == id);
                        id = items[idx].id;
                    }
                }
                else
                {
                    // A fourth stop during a miss is ignored.
                    return;
                }
            }

            // Add throws if a reel is added twice; the stop button disabling itself keeps each
            // reel to one call per spin.
            steps.Add(step, id);
            if(step == LotteryStep.Left)
            {
                leftGroup.LotteryEnd(id);
            }
            else if(step == LotteryStep.Middle)
            {
                middleGroup.LotteryEnd(id);
            }
            else if(step == LotteryStep.Right)
            {
                rightGroup.LotteryEnd(id);
            }
        }
    }

    public void Reset()
    {
        tips.Text = string.Empty;
        tips.enabled = false;
        // Elapsed time since the last draw, used for the cooldown branch.
        TimeSpan span = DateTime.Now - SingletonBehaviour<LotteryManager>.getInstance().Latest;
        // A limit of zero or less means no daily cap, so no tip is shown.
        if (SingletonBehaviour<LotteryManager>.getInstance().Limit <= 0)
        {
            tips.Text = string.Empty;
            play.interactable = true;
        }
        else if (SingletonBehaviour<LotteryManager>.getInstance().Limit <= SingletonBehaviour<LotteryManager>.getInstance().LogCount)
        {
            tips.Text = "今天机会已经用完";
            play.interactable = false;
        }
        else if(span.TotalSeconds < SingletonBehaviour<LotteryManager>.getInstance().Cooldown)
        {
            // Example: with a 60-second cooldown and 15.7 seconds elapsed, the floor gives 15 and
            // the countdown starts at 45. A negative elapsed time, with Latest in the future, is
            // clamped to 0, which gives the full cooldown.
            int countdown = Mathf.FloorToInt((float)span.TotalSeconds);
            if (countdown < 0)
            {
                countdown = 0;
            }
            tips.StartCount(SingletonBehaviour<LotteryManager>.getInstance().Cooldown - countdown);
            play.interactable = false;
        }
        else
        {
            // Shows the draws left today, for example limit 5 and 2 used gives 3.
            tips.Text = string.Format("今天还有{0}次机会", SingletonBehaviour<LotteryManager>.getInstance().Limit - SingletonBehaviour<LotteryManager>.getInstance().LogCount);
            play.interactable = true;
        }
        play.gameObject.SetActive(true);

        leftGroup.Finish();
        middleGroup.Finish();
        rightGroup.Finish();
    }

    /// <summary>
    /// Called for a reel when its stop finishes. A reel absent from steps is ignored. When all
    /// three are negated, steps is cleared and the draw is settled.
    /// </summary>
    public void onLotteryEnd(LotteryStep step)
    {
        if (!steps.ContainsKey(step))
        {
            return;
        }

        steps[step] = -steps[step];

        if(steps.Count == 3 && steps[LotteryStep.Left] < 0 && steps[LotteryStep.Middle] < 0 && steps[LotteryStep.Right] < 0)
        {
            steps.Clear();
            if (lottery.bonus > 0)
            {
                StartCoroutine(onLotteryBonus());

                // The won item is looked up among the loaded icons. If its icon never loaded, no
                // reward pad is shown and the screen resets, but the prize is still granted.
                Item item = null;
                foreach (var candidate in items)
                {
                    if (candidate.id == lottery.id)
                    {
                        item = candidate;
                        break;
                    }
                }

                if (item != null)
                {
                    string context = SingletonBehaviour<ItemManager>.getInstance().getItemName(lottery.bonus);
                    // The label is the item name, an asterisk and the count, for example a name
                    // followed by *10.
                    context = context + "*" + lottery.count.ToString();
                    // Coins, tickets and points use built-in sprites; other prizes download their
                    // item icon, and a missing item or a failed download resets instead.
                    if (lottery.bonus == ItemManager.MONEY)
                    {
                        rewardPad.SetInfo(coin, context);
                        rewardPad.gameObject.SetActive(true);
                    }
                    else if (lottery.bonus == ItemManager.TICKET)
                    {
                        rewardPad.SetInfo(ticket, context);
                        rewardPad.gameObject.SetActive(true);
                    }
                    else if (lottery.bonus == ItemManager.POINT)
                    {
                        rewardPad.SetInfo(point, context);
                        rewardPad.gameObject.SetActive(true);
                    }
                    else
                    {
                        ItemInfo info = SingletonBehaviour<ItemManager>.getInstance()[lottery.bonus];
                        if (info != null)
                        {
                            SingletonBehaviour<FileManager>.getInstance().LoadTexture(info.id, info.icon, true,
                                (long id, Texture2D texture) =>
                                {
                                    if (texture != null)
                                    {
                                        Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                                        rewardPad.SetInfo(sp, context);
                                        rewardPad.gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        Reset();
                                    }
                                }
                            );
                        }
                        else
                        {
                            Reset();
                        }
                    }
                }
                else
                {
                    Reset();
                }
            }
            else
            {
                StartCoroutine(onLotteryFail());
            }
        }
    }

    /// <summary>
    /// Grants the prize two seconds after the reels settle. Coins add money, tickets add free time,
    /// points add accumulation, and anything else is added as a cart item using itemid.
    /// </summary>
    IEnumerator onLotteryBonus()
    {
        // Kept before the wait: a new draw in the meantime clears lottery.
        HttpMessage.LotteryResult won = new HttpMessage.LotteryResult { itemid = lottery.itemid, bonus = lottery.bonus, count = lottery.count };
        yield return new WaitForSeconds(2);
        if (won.bonus == ItemManager.MONEY)
        {
            SingletonBehaviour<AccountManager>.getInstance().AddMoney(won.count);
        }
        else if (won.bonus == ItemManager.TICKET)
        {
            SingletonBehaviour<AccountManager>.getInstance().AddFreeTime(won.count);
        }
        else if (won.bonus == ItemManager.POINT)
        {
            SingletonBehaviour<AccountManager>.getInstance().AddAccumulate(won.count);
        }
        else
        {
            SingletonBehaviour<CartManager>.getInstance().AddItem(won.itemid, won.bonus, won.count);
        }
    }

    /// <summary>
    /// After two seconds a miss dialog appears, and confirming it closes the lottery to the shop.
    /// </summary>
    IEnumerator onLotteryFail()
    {
        yield return new WaitForSeconds(2);
        MessageDialog.Show(
            "友情提示",
            "亲爱的，还是去抓娃娃吧。",
            new Color(0.4f, 0.4f, 0.4f, 0.4f),
            () => onClose(0),
            null,
            MessageDialog.DialogStyle.Confirm
        );
    }


    /// <summary>
    /// Fills a scrolled reel cell with the requested item, or with a random item when id is 0. An
    /// unknown id, a missing UILotteryItem or an empty item list leaves the cell unchanged. It
    /// returns true in every case.
    /// </summary>
    public bool onItemScroll(Transform item, long id, ScrollDirection dir)
    {
        if (items.Count == 0)
        {
            return true;
        }
        UILotteryItem ulitem = item.GetComponent<UILotteryItem>();
        if (ulitem == null)
        {
            return true;
        }

        Item choose = null;
        if (id != 0)
        {
            foreach (var candidate in items)
            {
                if (candidate.id == id)
                {
                    choose = candidate;
                    break;
                }
            }
        }
        else
        {
            int idx = UnityEngine.Random.Range(0, items.Count);
            choose = items[idx];
        }
        if (choose == null)
        {
            return true;
        }
        ulitem.SetInfo(choose.id, SingletonBehaviour<LotteryManager>.getInstance().getItemName(choose.id), choose.sprite);
        return true;
    }

    private void onHelp()
    {
        // Opens the help view with the lottery help picture and the invite button hidden.
        Help dia = UIRoot.Root.AddView<Help>("UI/U_Help", Vector3.zero, Vector3.one, Quaternion.identity);
        dia.SetInfo(SingletonBehaviour<MixDataManager>.getInstance().HelpLottery, BannerItem.Status.HIDE);
    }
}
