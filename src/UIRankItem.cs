/*
 * Fills one leaderboard row, showing a medal sprite for top positions and a number for the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIRankItem : UIView
{
    [SerializeField]
    private Image medal;
    [SerializeField]
    private Text rank;
    [SerializeField]
    private Text nickname;
    [SerializeField]
    private Text point;
    [SerializeField]
    private List<GameObject> rankTypeMarks;
    [SerializeField]
    private List<Sprite> medals = new List<Sprite>();

    public void SetInfo(int index, RankData data, int type)
    {
        // Index is 1-based: positions 1 through the medal count use medals[index-1] and hide the
        // number. With three medals, index 4 hides the medal and shows the text 4.
        if (index >= 1 && index <= medals.Count)
        {
            medal.sprite = medals[index-1];
            rank.enabled = false;
        }
        else
        {
            medal.enabled = false;
            rank.text = string.Format("{0}", index);
        }

        nickname.text = data.name;
        point.text = string.Format("{0}", data.value);

        // Every rank-type mark is turned off.
        for (int i = 0; i < rankTypeMarks.Count; i++) {
            rankTypeMarks[i].SetActive(false);
        }
    }
}
