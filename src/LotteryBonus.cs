/*
 * Plays an animation whenever the AccountManager event chosen by type fires, covering coin, ticket
 * and score updates. The handler is attached in Awake and detached in OnDestroy through matching
 * switches, so both switches must change together when a type is added. NULL subscribes to
 * nothing.
 */
using UnityEngine;

public class LotteryBonus : MonoBehaviour {

    [System.Serializable]
    public enum MoniterType
    {
        NULL,
        COIN,
        TICKET,
        SCORE
    }

    [SerializeField] private MoniterType type = MoniterType.NULL;
    [SerializeField] private Animation anim = null;

    // Use this for initialization
    void Awake () {
		
        switch(type)
        {
            case MoniterType.COIN:
                SingletonBehaviour<AccountManager>.getInstance().onMoneyUpdate += OnDataUpdate;
                break;
            case MoniterType.TICKET:
                SingletonBehaviour<AccountManager>.getInstance().onTicketUpdate += OnDataUpdate;
                break;
            case MoniterType.SCORE:
                SingletonBehaviour<AccountManager>.getInstance().onAccumulateUpdate += OnDataUpdate;
                break;
        }
	}

    /// <summary>
    /// Removes the same handler that Awake added, so it is not called after this object is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        switch (type)
        {
            case MoniterType.COIN:
                SingletonBehaviour<AccountManager>.getInstance().onMoneyUpdate -= OnDataUpdate;
                break;
            case MoniterType.TICKET:
                SingletonBehaviour<AccountManager>.getInstance().onTicketUpdate -= OnDataUpdate;
                break;
            case MoniterType.SCORE:
                SingletonBehaviour<AccountManager>.getInstance().onAccumulateUpdate -= OnDataUpdate;
                break;
        }
    }

    void OnDataUpdate()
    {
        if(anim != null)
            anim.Play(PlayMode.StopAll);
    }
}
