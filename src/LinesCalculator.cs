/*
 * Builds and maintains the vertical stack of gun lines. Awake picks the line order from the A/B
 * test settings and numbers and colours each line. It also sets each line's unlock level, sums the
 * per-second earnings of unlocked lines and scrolls the list to the last unlocked line. Later
 * calls re-sum earnings, re-run line checks, push new earning multipliers to every unlocked line,
 * or toggle the all-lines shooting mode. A line counts as unlocked when its index is a key in
 * GameMaster.levelsInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LinesCalculator : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake, so other scripts can use it only after this object has woken.
    /// </summary>
    public static LinesCalculator _Instance;

    public List<LineManager> lines;
    public List<LineManager> orderOne;
    public List<LineManager> orderTwo;
    public TMPro.TextMeshProUGUI perSecTxt;

    public BigInteger earningPerSec = new BigInteger(); // Earnings per second
    public int coeficient = 1;
    public int nukeCoeficient = 1;
    //multi upgrade variables
    public GameObject multiUpgradeBtn;
    public int multiCount = 0;
    public BigInteger multiUpgradePrice = new BigInteger();

    //random attack variables
    
    public bool AllShot
    {
        get { return allShot; }
        set {
            allShot = value;
            if (!allShot)
            {
                SetAllLineControl(-1, false);
            }
        }
    }

    public bool allShot = false;
    public Color evenColor;
    public Color oddColor;

    public GameObject randomUAButtonPrefab;
    public GameObject allOneUAButtonPrefab;
    
    public bool reload = true;

    void Awake()
    {
        _Instance = this;

        if (ABTest_Save._Instance.boostPosition)
        {
            // Keeps the layout's left, right and top padding and sets only the bottom padding to
            // 133.
            GetComponent<VerticalLayoutGroup>().padding = new RectOffset(GetComponent<VerticalLayoutGroup>().padding.left, GetComponent<VerticalLayoutGroup>().padding.right,
                GetComponent<VerticalLayoutGroup>().padding.top, 133);
        }

            int x = 1, y = 1;

        
        if (ABTest_Save._Instance.IsGunOrder)
        {
            // GunsOrder values other than 1 or 2 keep the serialized list unchanged.
            switch (ABTest_Save._Instance.GunsOrder)
            {
                case 1:
                    lines = orderOne;
                    // Each line is moved to sibling index 1 in turn, so the last line in the list
                    // ends up highest, just below the first child.
                    for (int i = 0; i < lines.Count; i++)
                        lines[i].transform.SetSiblingIndex(1);
                    break;

                case 2:
                    lines = orderTwo;
                    for (int i = 0; i < lines.Count; i++)
                        lines[i].transform.SetSiblingIndex(1);
                    break;
            }
        }
        else
        {
            // Without an A/B gun order, the serialized list is reversed in place, so index 0
            // becomes the last line assigned in the Inspector.
            lines.Reverse();
        }

        for (int i = 0; i < lines.Count; i++)
        {
            lines[i].lineNumber = i;
            if (i % 2 == 0)
                lines[i].GetComponent<Image>().color = evenColor;
            else
                lines[i].GetComponent<Image>().color = oddColor;

            if (i == 0)
                lines[i].levelToOpen = 0;
            else
            {
                x += y;
                y += 2;
                lines[i].levelToOpen = x;
            }

            if (i == 0)
                lines[i].levelToOpen = 0;
            else if (i == 1)
                lines[i].levelToOpen = 2;
            else
                lines[i].levelToOpen = (i - 1) * 5;
            lines[i].StartChecking();

            // Only lines whose index is a key in levelsInfo add to the income.
            if (GameMaster.levelsInfo.ContainsKey(i))
                earningPerSec += lines[i].earningPerSec;
        }

        perSecTxt.text = GameController._Instance.GetNumber(earningPerSec.ToString()) + "/s";

        // Scrolls up 257 units per unlocked line beyond the first; with 3 unlocked lines the y
        // position is -514.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -((GameMaster.levelsInfo.Count - 1) * 257));
        
    }

    public void CheckEarningPerSec()
    {
        // Resets the total before re-summing, so calling this repeatedly does not double-count.
        earningPerSec = new BigInteger();
        for (int i = 0; i < lines.Count; i++)
        {
            if (GameMaster.levelsInfo.ContainsKey(i))
            {
                earningPerSec += lines[i].earningPerSec;
            }
        }
        perSecTxt.text = GameController._Instance.GetNumber(earningPerSec.ToString()) + "/s";
    }

    public void CheckAllLines()
    {
        for (int i = 0; i < lines.Count; i++)
        {
            lines[i].StartChecking();
        }
    }

    public void CheckAllEarningsToShow(int val)
    {
        coeficient = val;
        // Loops over the first levelsInfo.Count lines, assuming there are never more unlocked
        // levels than lines.
        for (int i = 0; i < GameMaster.levelsInfo.Count; i++)
        {
            lines[i].lineControll.CheckEarningToShow();
        }
    }

    public void CheckAllEarningsNuclearedToShow(int val)
    {
        nukeCoeficient = val;
        for (int i = 0; i < GameMaster.levelsInfo.Count; i++)
        {
            lines[i].lineControll.CheckEarningToShow();
        }
    }

    /// <summary>
    /// A lineNumber of -1 matches no index, so every eligible line is affected. Only lines
    /// currently in view, plus the last line, are changed.
    /// </summary>
    public void SetAllLineControl(int lineNumber, bool shoot)
    {
        for (int i = 0; i < lines.Count; i++)
        {
            if (i != lineNumber)
            {
                if (lines[i].isInView || i == lines.Count - 1)
                {
                    if (shoot)
                    {
                        // Turning shooting on also sets each line's tmpRate to 5.
                        lines[i].lineControll.tmpRate = 5;
                        lines[i].lineControll.allShot = true;
                    }
                    else
                    {
                        lines[i].lineControll.allShot = false;
                    }
                }
            }
        }
    }

    public void SetAllTargetsProcess()
    {
        // Non-VIP players get no change; for VIPs, only lines whose unlock holder is active run
        // their target process.
        if (PurchaseHandler._Instance.IsVIPMember())
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].unLockHolder.activeInHierarchy)
                {
                    lines[i].lineControll.target.VIPTargetsProcess();
                }
            }
        }
    }
}
