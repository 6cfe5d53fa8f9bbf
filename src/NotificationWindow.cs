/*
 * Fills a title and body pair of text fields, either from literal strings or from one of three
 * subscription restore outcomes.
 */
using UnityEngine;
using TMPro;

public class NotificationWindow : MonoBehaviour
{
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI bodyText;

    //------------------------------------------------------------------------------
    // Text Setter
    //------------------------------------------------------------------------------
    public void SetText(alertMode _mode)
    {
        switch (_mode)
        {
            // The no-connection case and the nothing-to-restore case show the same failure text.
            case alertMode.noInternet:
                SetText("Restore Failed", "Please check your connection and make sure that you are using the apple ID that was used for this subscription.");
                break;
            case alertMode.nothingToRestore:
                SetText("Restore Failed", "Please check your connection and make sure that you are using the apple ID that was used for this subscription.");
                break;
            case alertMode.restoreDone:
                SetText("Restore Done", "Subscription successfully restored.");
                break;
            // An unlisted mode leaves both texts as they were.
            default:
                break;
        }
    }

    public void SetText(string _title, string _body)
    {
        titleText.text = _title;
        bodyText.text = _body;
    }

    public enum alertMode
    {
        noInternet,
        nothingToRestore,
        restoreDone
    }
}
