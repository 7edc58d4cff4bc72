/*
 * Runs the main menu. On startup it applies the saved resolution and frame settings, waits a short
 * delay shown as connecting, may show an ad and a free coins banner, and loads settings and stats
 * into the UI. Each frame it swaps the connection screen for the menu once connected, copies
 * slider values into their labels and writes every setting back to PlayerPrefs, where Look reads
 * them when the game starts. Play repeats the delay and then loads the World scene. The panel
 * methods switch panels with a click sound, and a finished rewarded ad adds 500 coins through
 * ZPlayerPrefs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour {

    public GameObject connection;
    public GameObject menu;
    public GameObject mainMenu;
    public GameObject settings;
    public GameObject loadout;
    public GameObject shop;

    public AudioClip buttonClickSound;

    public GameObject freeCoinsBanner;

    public InputField usernameField;
    public Slider graphicsQualitySlider;
    public Slider lookSensitivitySlider;
    public Slider renderingDistanceSlider;
    public Slider resolutionScaleSlider;
    public Text graphicsQualityValue;
    public Text lookSensitivityValue;
    public Text renderingDistanceValue;
    public Text resolutionScaleValue;
    public Text info;
    public Text networkStatusText;
    public Text matchesWonValue;
    public Text matchesLossValue;
    public Text playersKilledValue;
    public Text headshotsKilledValue;
    public Text bcCoins;

    private bool connected;
    private float connectingTime;

    private void Awake() {
        
        // ZPlayerPrefs is set up in Awake, before the reads in Start and Update.
        ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");

        // Applies a saved resolution in full screen. On the first run it instead stores the
        // current screen resolution and a 100 percent scale.
        if (PlayerPrefs.HasKey("Resolution Width") && PlayerPrefs.HasKey("Resolution Height")) {
            Screen.SetResolution(PlayerPrefs.GetInt("Resolution Width"), PlayerPrefs.GetInt("Resolution Height"), true);
        } else { 
            PlayerPrefs.SetInt("Resolution Width", Screen.currentResolution.width);
            PlayerPrefs.SetInt("Resolution Height", Screen.currentResolution.height);
            PlayerPrefs.SetFloat("Resolution Scale", 100);
        }

        // The int overload of Random.Range excludes its upper bound, so this delay is 1 second.
        connectingTime = UnityEngine.Random.Range(1, 2);

        // Caps the frame rate at 60 with vsync off, because targetFrameRate is ignored while
        // vSyncCount is non-zero; the screen is also kept awake.
        Application.targetFrameRate = 60;
        QualitySettings.vSyncCount = 0;
        QualitySettings.antiAliasing = 0;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void Start() {

        StartCoroutine(Connect());

        if (PlayerPrefs.HasKey("NoAds")) {
            Debug.Log("VIP");
        } else {
            Debug.Log("NO VIP");
        }

        // Sessions is read before it is increased, so the ad shows in session 0 and every second
        // session after that, unless NoAds is set.
        if (PlayerPrefs.GetInt("Sessions") % 2 == 0 && !PlayerPrefs.HasKey("NoAds")) {
            ShowAd();
        }

        PlayerPrefs.SetInt("Sessions", PlayerPrefs.GetInt("Sessions") + 1);

        LoadSettings();
        LoadStats();

        // Gives roughly a 30 percent chance of the banner on each menu load.
        if (UnityEngine.Random.value < 0.3f) {
            ShowFreeCoinsBanner();
        }
    }

    private void Update() {

        // connected is set by the Connect and JoinGame coroutines, so the connection screen shows
        // again while JoinGame waits.
        if (connected) {
            connection.SetActive(false);
            menu.SetActive(true);
        } else {
            connection.SetActive(true);
            menu.SetActive(false);
        }

        graphicsQualityValue.text = graphicsQualitySlider.value.ToString();
        lookSensitivityValue.text = lookSensitivitySlider.value.ToString("F1");
        renderingDistanceValue.text = renderingDistanceSlider.value.ToString();
        resolutionScaleValue.text = resolutionScaleSlider.value.ToString() + "%";
        bcCoins.text = ZPlayerPrefs.GetInt("BC Coins").ToString();

        // Settings are saved every frame, so slider changes persist at once and the quality level
        // follows the slider.
        SaveSettings();
    }

    private void LoadSettings() {

        // Until First Play is stored as "no", defaults are applied: a random name from Player0 to
        // Player998, quality 3, sensitivity 0.5, distance 1000 and scale 100.
        if (PlayerPrefs.GetString("First Play") != "no") {
            usernameField.text = "Player" + UnityEngine.Random.Range(0, 999).ToString();
            graphicsQualitySlider.value = 3.0f;
            lookSensitivitySlider.value = 0.5f;
            renderingDistanceSlider.value = 1000.0f;
            resolutionScaleSlider.value = 100.0f;
            PlayerPrefs.SetString("First Play", "no");
        } else {
            usernameField.text = PlayerPrefs.GetString("Username");
            graphicsQualitySlider.value = PlayerPrefs.GetFloat("Graphics Quality");
            lookSensitivitySlider.value = PlayerPrefs.GetFloat("Look Sensitivity");
            renderingDistanceSlider.value = PlayerPrefs.GetFloat("Rendering Distance");
            resolutionScaleSlider.value = PlayerPrefs.GetFloat("Resolution Scale");
        }
    }

    private void LoadStats() {
        matchesWonValue.text = ZPlayerPrefs.GetInt("Matches Won").ToString();
        matchesLossValue.text = ZPlayerPrefs.GetInt("Matches Loss").ToString();
        playersKilledValue.text = ZPlayerPrefs.GetInt("Players Killed").ToString();
        headshotsKilledValue.text = ZPlayerPrefs.GetInt("Headshots").ToString();
    }

    private void SaveSettings() {

        PlayerPrefs.SetString("Username", usernameField.text);
        PlayerPrefs.SetFloat("Graphics Quality", graphicsQualitySlider.value);
        PlayerPrefs.SetFloat("Look Sensitivity", lookSensitivitySlider.value);
        PlayerPrefs.SetFloat("Rendering Distance", renderingDistanceSlider.value);
        PlayerPrefs.SetFloat("Resolution Scale", resolutionScaleSlider.value);
        // The quality level is the slider value cut to an int, so 3.0 becomes level 3.
        QualitySettings.SetQualityLevel((int)PlayerPrefs.GetFloat("Graphics Quality"));
    }

    public void Play() {

        StartCoroutine(JoinGame());
        ClickSound();
    }

    private IEnumerator Connect() {

        connected = false;
        yield return new WaitForSeconds(connectingTime);
        connected = true;
    }

    private IEnumerator JoinGame() {

        connected = false;
        yield return new WaitForSeconds(connectingTime);
        SceneManager.LoadScene("World");
    }

    public void OpenMainMenu() {
        mainMenu.SetActive(true);
        settings.SetActive(false);
        loadout.SetActive(false);
        shop.SetActive(false);

        // Going back to the main menu and opening the loadout both call ResetWeapons on the
        // LoadoutManager of this object.
        GetComponent<LoadoutManager>().ResetWeapons();

        ClickSound();
    }

    public void OpenSettings() {
        // This hides only the main menu; the other panels are hidden when OpenMainMenu runs.
        mainMenu.SetActive(false);
        settings.SetActive(true);
        ClickSound();
    }

    public void OpenLoadout() {
        mainMenu.SetActive(false);
        loadout.SetActive(true);

        GetComponent<LoadoutManager>().ResetWeapons();

        ClickSound();
    }

    public void OpenShop() {
        mainMenu.SetActive(false);
        shop.SetActive(true);
        ClickSound();
    }

    public void ShowAd() {
        // Uses the default placement; if it is not ready, nothing is shown.
        if (Advertisement.IsReady()) {
            Advertisement.Show();
        } else {
            Debug.Log("Ads not ready for default placement");
        }
    }

    public void ClickSound() {
        AudioSource audioSource = GetComponent<AudioSource>();
        audioSource.clip = buttonClickSound;
        audioSource.Play();
    }

    public void OpenTwitterPage() {
        Application.OpenURL("https://twitter.com/example_studio");
    }

    public void ShowFreeCoinsBanner() {
        freeCoinsBanner.SetActive(true);
    }

    public void CloseFreeCoinsBanner() {
        freeCoinsBanner.SetActive(false);
    }

    public void FreeCoinsAd() {

        // Check if UnityAds ready before calling Show method:
        if (Advertisement.IsReady("rewardedVideo")) {

            // HandleShowResult receives the outcome, and only a fully watched ad grants coins.
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    void HandleShowResult(ShowResult result) {

        switch (result) {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // Adds 500 to the stored coin count, which Update shows on the next frame.
                ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") + 500);
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
