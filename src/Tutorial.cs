using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steps through the first-play hints, one per GameMaster.tutLevel: tap the gun, upgrade its rate,
/// then buy the second row.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public static Tutorial _Instance;

    public List<GameObject> hints;

    void Awake()
    {
        _Instance = this;
    }

    void Start()
    {
        ShowHint(true);
    }

    void Update()
    {
        // The step from 2 to 3 is the tutorial's own: once the second row can be bought, its hint
        // shows, and buying the row (LineManager.BuyLine) moves on.
        if (GameMaster.tutLevel == 2)
        {
            LineManager row = LinesCalculator._Instance.lines[1];
            if (row.lockBtn.gameObject.activeInHierarchy && GameController._Instance.money >= row.unlockPrice)
                CheckNextTutorial(1, true);
        }
    }

    public void CheckNextTutorial(int step, bool show)
    {
        GameMaster.tutLevel += step;
        ShowHint(show);
        GameMaster._Instance.Save();
    }

    void ShowHint(bool show)
    {
        for (int i = 0; i < hints.Count; i++)
            hints[i].SetActive(show && i == GameMaster.tutLevel);
    }
}
