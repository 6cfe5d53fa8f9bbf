/*
 * Switches between the old and new offer panels and their inner objects. VIP members always get
 * the subscriber object; everyone else gets the old or new variant.
 */
using UnityEngine;

public class OldOrNewScript : MonoBehaviour
{
    public GameObject oldObj;
    public GameObject newObj;
    public GameObject subObj;

    public GameObject oldPanel;
    public GameObject newPanel;

    public GameObject newSubObj;
    public GameObject newOldObj;

    public void ShowOldObj()
    {
        if (PurchaseHandler._Instance.IsVIPMember())
        {
            subObj.SetActive(true);
            oldObj.SetActive(false);
            newObj.SetActive(false);
        }
        else
        {
            subObj.SetActive(false);
            oldObj.SetActive(true);
            newObj.SetActive(false);
        }
    }

    public void ShowNewObj()
    {
        // Showing the new object opens the old panel and hides the new one before choosing
        // objects.
        oldPanel.SetActive(true);
        newPanel.SetActive(false);

        if (PurchaseHandler._Instance.IsVIPMember())
        {
            subObj.SetActive(true);
            oldObj.SetActive(false);
            newObj.SetActive(false);
        }
        else
        {
            subObj.SetActive(false);
            oldObj.SetActive(false);
            newObj.SetActive(true);
        }            
    }

    public void ShowNewPanel()
    {
        // Opens the new panel and picks its subscriber or old-style object based on VIP status.
        oldPanel.SetActive(false);
        newPanel.SetActive(true);

        if (PurchaseHandler._Instance.IsVIPMember())
        {
            newSubObj.SetActive(true);
            newOldObj.SetActive(false);
        }
        else
        {
            newSubObj.SetActive(false);
            newOldObj.SetActive(true);
        }
    }
}
