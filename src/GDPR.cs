/*
 * Decides once per enable whether to show a consent panel or go straight to loading the next
 * scene. Consent is asked only when no earlier agreement is stored and the device region code is
 * in a fixed list. The panel text follows the device language. Closing the panel stores the
 * agreement in three places and then starts the same loading path. That path loads scene index 1
 * after a five-second wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class GDPR : MonoBehaviour {

    public GameObject GDPRPanel;
    public TextMeshProUGUI GDPRTitle;
    public TextMeshProUGUI GDPRBody;
    public TextMeshProUGUI GDPRLink;

    /// <summary>
    /// Runs every time the component is enabled, so enabling it again repeats the check and can
    /// start another loading coroutine.
    /// </summary>
    private void OnEnable() {

        if (ShouldAskConsent()) {
            ShowGDPR();
        }
        else {
            StartLoadingGame();
        }
    }

    /// <summary>
    /// Matched against PreciseLocale.GetRegion() by exact, case-sensitive string comparison. Both
    /// "UK" and "GB" are listed, so either form of the code asks for consent.
    /// </summary>
    private static readonly string[] gdpr_zones = {"AT", "BE", "BG", "CH", "CY", "CZ", "DE", "DK", "EE", "ES", "FI", "FR", "GR", "HR",
        "HU", "IE", "IT", "LT", "LU", "LV", "MT", "NL", "PL", "PT", "RO", "SE", "SI", "SK", "UK", "GB"};

    public void StartLoadingGame() {
        StartCoroutine(LoadGame());
    }

    IEnumerator LoadGame() {
        // This three-second wait plus the two seconds in LoadingRoutine give five seconds before
        // the scene load begins.
        yield return new WaitForSeconds(3);
        // Started by name, so the string must match the method name exactly.
        StartCoroutine("LoadingRoutine");
    }

    IEnumerator LoadingRoutine() {
        yield return new WaitForSeconds(2);
        // Index 1 refers to the scene order in Unity's Build Settings.
        AsyncOperation _async = SceneManager.LoadSceneAsync(1);
        while (!_async.isDone) {
            yield return null;
        }
    }

    void ShowGDPR() {

        GDPRPanel.SetActive(true);
        // Only "fr", "de", "it" and "es" have their own text. Any other code, including an empty
        // one, falls through to the English branch.
        if (PreciseLocale.GetLanguage() == "fr") {
            GDPRTitle.text = "Importante mise à jour de la politique de confidentialité";
            GDPRBody.text = "Nous avons mis à jour notre politique de confidentialité et nos conditions de service pour être en conformité avec le règlement général sur la protection des données de l'UE (GDPR).\nVous trouverez plus d'informations ici:";
            GDPRLink.text = "Politique de confidentialité et conditions";
        }
        else if (PreciseLocale.GetLanguage() == "de") {
            GDPRTitle.text = "Wichtige Aktualisierungen der Richtlinien";
            GDPRBody.text = "Wir haben unsere Datenschutzrichtlinien und Nutzungsbedingungen aktualisiert, damit sie der EU-Datenschutz-Grundverordnung (DSGVO) entsprechen.\nMehr Informationen dazu hier:";
            GDPRLink.text = "Datenschutzrichtlinien und Geschäftsbedingungen";
        }
        else if (PreciseLocale.GetLanguage() == "it") {
            GDPRTitle.text = "Aggiornamenti importanti della Policy";
            GDPRBody.text = "Abbiamo aggiornato la nostra policy sulla privacy e le nostre condizioni, in conformità con il Regolamento generale sulla protezione dei dati (GDPR).Per maggiori informazioni, consulta questa pagina:";
            GDPRLink.text = "Informativa sulla privacy e termini";
        }
        else if (PreciseLocale.GetLanguage() == "es") {
            GDPRTitle.text = "Importantes actualizaciones de nuestra política";
            GDPRBody.text = "Hemos actualizado nuestra política y nuestras condiciones de servicio, para asegurar el cumplimiento de las leyes de protección de datos (RGPD).\nMás información en:";
            GDPRLink.text = "Política de privacidad y condiciones de servicio";
        }
        else {
            GDPRTitle.text = "Important Policy Updates";
            GDPRBody.text = "We have updated our privacy policy and terms of service to be in compliance with EU’s General Data Protection Regulation (GDPR).\nMore information may be found here:";
            GDPRLink.text = "Privacy Policy and terms";
        }
    }

    /// <summary>
    /// Stores the agreement in PlayerPrefs so ShouldAskConsent returns false on later launches. It
    /// also sets the in-memory flag that GameMaster saves and notifies the SDK manager before
    /// loading starts.
    /// </summary>
    public void CloseGDPR() {
        GDPRPanel.SetActive(false);
        GameMaster.GDPRAnswer = true;
        PlayerPrefs.SetInt("agreed_gdpr", 1);
        SDKBundleManager.Instance.GDPRConsent();

        StartLoadingGame();
    }

    public void OpenURL() {
        Application.OpenURL("http://studio.example/en/privacy_policy");
    }

    /// <summary>
    /// Static, so it can be called without a panel instance. A stored value of 1 returns false
    /// before the region is looked up. Region "DE" gives an index of 0 or more, so it returns true.
    /// "US" gives -1, so it returns false.
    /// </summary>
    public static bool ShouldAskConsent() {

        if(PlayerPrefs.GetInt("agreed_gdpr", 0) == 1) {
            return false;
        }

        string country = PreciseLocale.GetRegion();
        return System.Array.IndexOf(gdpr_zones, country) >= 0;
    }
}
