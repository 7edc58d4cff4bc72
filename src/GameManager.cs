/*
 * Runs one match scene: on start it spawns the local player and 29 bots at random raised points,
 * then each frame grows the gas zone, checks for a win and copies the local player's health,
 * medkits, weapon and ammo into the HUD. Win and Death both show the end-match panel, but the
 * gameEnded flag lets only the first of them record the result, pay coins and schedule an ad. The
 * pause, map, attachments and equipment methods hide the HUD and set paused, and their Resume or
 * Hide counterparts undo both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public GameObject player;
    public GameObject bot;
    /// <summary>
    /// Bots spawned by SpawnBots; botCount + 1 is the full player total used by the start check and
    /// by the place text at match end.
    /// </summary>
    int botCount;
    public Transform[] spawnPoints;

    /// <summary>
    /// The spawned instance, not the prefab in player; Update skips all player HUD work while it is
    /// null.
    /// </summary>
    public GameObject localPlayer;
    public GameObject gas;
    public GameObject localGas;
    public bool matchEnded;

    public AudioClip hitPlayerSound;
    public AudioClip hitPlayerHeadshotSound;
    public AudioClip painSound;

    public GameObject hud;
    public GameObject pause;
    public GameObject pickUp;
    public Text pickUpText;
    public GameObject endMatch;
    public GameObject map;

    public Slider healthBar;
    public Image healthBarFill;
    public Text weaponNameText;
    public Text weaponAmmoText;
    public Image painImage;
    public Text playersAliveCount;
    public Text playersKilledCount;
    /// <summary>
    /// Shown by the kill feed and end-match text, and worth 200 coins each in the Death and Win
    /// rewards.
    /// </summary>
    public int playersKilled;
    public Text killFeed;
    public Text medkitCountText;

    public Crosshair crosshair;
    public GameObject hitMarker;
    public RectTransform damageIndicator;

    public GameObject attachments;
    public GameObject attachmentsMenu;
    public GameObject equipment;
    public GameObject[] attachmentsButtons;

    public GameObject saveHudButton;
    public GameObject resetHudButton;
    public GameObject customizationHint;
    public GameObject[] customizableHudButtons;

    public Text endMatchUsernameText;
    public Text endMatchPlaceText;
    public Text endMatchText;
    public Text endMatchPlayersKilledText;
    public Text endMatchCoinsText;
    public Animator killFeedAnimator;

    private ControlManager control;
    public bool paused;
    public bool hudCustomization;
    /// <summary>
    /// Stays false until the number of objects tagged Player reaches botCount + 1, so the win check
    /// can't fire before everyone is counted.
    /// </summary>
    bool gameStarted;
    /// <summary>
    /// Stops GasManagement from starting a second SpawnGas coroutine while the first is still
    /// waiting.
    /// </summary>
    bool gasStarted;
    /// <summary>
    /// Set by the first Death or Win call, so repeated calls redraw the panel but never add stats
    /// or coins twice.
    /// </summary>
    bool gameEnded;
    /// <summary>
    /// While this stays Vector3.zero, Update leaves the damage indicator's orientation alone.
    /// </summary>
    Vector3 lastDamagerDirection;

    void Awake()
    {
        // Must run before any ZPlayerPrefs read or write, including those in Death and Win.
        ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");

        Application.targetFrameRate = 60; //Hacks for better performance
        QualitySettings.vSyncCount = 0;
        QualitySettings.antiAliasing = 0;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins")); //Coins legacy
    }

    void Start()
    {
        // Set here, before SpawnBots reads it, giving 30 players in all.
        botCount = 29;
        control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();
        SpawnPlayer();
        SpawnBots();

        Terrain terrain = Terrain.activeTerrain;
        // Terrain details appear only at quality 3 or above; a missing setting reads as 0 and
        // turns them off.
        if (PlayerPrefs.GetFloat("Graphics Quality") >= 3) terrain.detailObjectDensity = 0.6f; else terrain.detailObjectDensity = 0;
    }

    void Update()
    {
        GasManagement();

        // The length of this array is both the alive count in the HUD and the input to the win
        // check.
        GameObject[] playersAlive = GameObject.FindGameObjectsWithTag("Player");
        if (gameStarted)
        {
            // After the last bot is gone, this keeps calling Win each frame while the player stays
            // active; gameEnded stops the rewards from repeating.
            if (playersAlive.Length == 1 && localPlayer.activeInHierarchy) Win();
        }
        else if (playersAlive != null && playersAlive.Length == (botCount + 1)) gameStarted = true;

        if(localPlayer != null)
        {
            healthBar.value = localPlayer.GetComponent<Player>().health;
            // Blends by health out of 100, so 25 health gives a colour a quarter of the way from
            // red to white.
            healthBarFill.color = Color.Lerp(Color.red, Color.white, healthBar.value / 100);
            medkitCountText.text = localPlayer.GetComponent<Player>().medkitCount.ToString();

            Weapon weapon = localPlayer.GetComponent<Player>().currentWeapon;
            if(weapon != null)
            {
                // Four weapons show a display name that differs from their object name;
                // ShowPickupButton uses the same mapping, so the two lists should stay in sync.
                if (weapon.name == "M-16") weaponNameText.text = "Mr-16";
                else if (weapon.name == "Ump-45") weaponNameText.text = "Pmu-45";
                else if (weapon.name == "M1911") weaponNameText.text = "1911";
                else if (weapon.name == "As Val") weaponNameText.text = "Sr Val";
                else weaponNameText.text = weapon.name;
                // Magazine count over reserve bullets, for example "30/90".
                weaponAmmoText.text = weapon.currentMagazine + "/" + weapon.totalBullets;
                 // Shows the crosshair only when not aiming; while aiming it is left in whatever
                 // state it already had.
                 if(!GetComponent<ControlManager>().aiming) ShowCrosshair();
            }
            else
            {
                weaponNameText.text = "-";
                weaponAmmoText.text = "-/-";
                HideCrosshair();
            }

            if (lastDamagerDirection != Vector3.zero)  damageIndicator.LookAt(lastDamagerDirection);
            // With t equal to deltaTime, each frame removes about 1/60 of the remaining colour at
            // 60 fps, so the overlay fades gradually rather than vanishing at a fixed time.
            painImage.color = Color.Lerp(painImage.color, new Color(0, 0, 0, 0), Time.deltaTime);
            damageIndicator.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(damageIndicator.GetComponent<CanvasGroup>().alpha, 0, Time.deltaTime);
        }

        // Hides the crosshair visually while the pick-up prompt is shown, without deactivating it.
        if (pickUp.activeInHierarchy) crosshair.GetComponent<CanvasGroup>().alpha = 0;
        else crosshair.GetComponent<CanvasGroup>().alpha = 1;

        // The end-match panel fades in and out at the same deltaTime rate as the pain overlay.
        if (endMatch.activeInHierarchy) endMatch.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(endMatch.GetComponent<CanvasGroup>().alpha, 1, Time.deltaTime);
        else endMatch.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(endMatch.GetComponent<CanvasGroup>().alpha, 0, Time.deltaTime);

        playersAliveCount.text = playersAlive.Length.ToString();
    }

    void GasManagement()
    {
        // Looks the gas up by tag each frame, so an object spawned later by SpawnGas is picked up
        // on the next frame.
        localGas = GameObject.FindGameObjectWithTag("Gas");
        // The first frame with no gas starts the two-minute timer; gasStarted blocks further
        // timers while it waits.
        if (localGas == null && !gasStarted) //check if the gas hasn't been spawned
        {
            gasStarted = true;
            StartCoroutine(SpawnGas()); //if not spawned, spawn gas with a timer
        }

        if (localGas != null) //if gas is spawned
        {
            // Also covers gas that already exists in the scene, so no second one is spawned for
            // it.
            gasStarted = true;

            Vector3 finalSize = localGas.transform.localScale;
            // Each frame closes 0.008 × deltaTime of the gap to (200, 500, 200), which is about
            // 0.8% of the remaining gap per second.
            finalSize = Vector3.Lerp(finalSize, new Vector3(200, 500, 200), 0.008f * Time.deltaTime);
            localGas.transform.localScale = finalSize;
        }
    }

    /// <summary>
    /// Restores the panel layout; ResetHUD further down does something else and moves the
    /// customizable buttons back instead.
    /// </summary>
    public void ResetHud() //reset the hud after a match
    {
        hud.SetActive(true);
        pause.SetActive(false);
        endMatch.SetActive(false);
        painImage.color = new Color(0, 0, 0, 0);
        paused = false;
    }

    public void SpawnPlayer() //spawnar o jogador
    {
        // The integer Range excludes its maximum, so x and z fall in -350 to 349 and the height
        // falls in 300 to 319.
        Vector3 randomPoint = new Vector3(Random.Range(-350, 350), Random.Range(300, 320), Random.Range(-350, 350)); //spawn the player in a random position
        localPlayer = Instantiate(player, randomPoint, Quaternion.identity);
        ResetHud(); //places all the UI in its original place (game reset)
    }
    public void SpawnBots() //spawnar os bots
    {
        for (int x = 0; x < botCount; x++)
        {
             Vector3 randomPoint = new Vector3(Random.Range(-350, 350), Random.Range(300, 320), Random.Range(-350, 350)); //spawn the player in a random position
            Instantiate(bot, randomPoint, Quaternion.identity); //spawn a bot
        }
    }
    public IEnumerator SpawnGas()
    {
        // The zone appears at a random x and z from -250 to 249, at height 0.
        yield return new WaitForSeconds(120); //spawn gas in 2 minutes
         Vector3 spawnPosition = new Vector3(Random.Range(-250, 250), 0f, Random.Range(-250, 250));
        localGas = Instantiate(gas, spawnPosition, Quaternion.identity);
    }

    /// <summary>
    /// Pause, ShowMap, ShowAttachmentsMenu and ShowEquipment all hide the HUD and set paused; each
    /// matching Resume or Hide call reverses both.
    /// </summary>
    public void Pause()
    {
        hud.SetActive(false);
        pause.SetActive(true);
        paused = true;
    }

    public void Resume()
    {
        hud.SetActive(true);
        pause.SetActive(false);
        paused = false;
    }

    public void Disconnect()
    {
        SceneManager.LoadScene("Menu");
    }

    public void ShowMap()
    {
        hud.SetActive(false);
        map.SetActive(true);
        paused = true;
    }

    public void HideMap()
    {
        hud.SetActive(true);
        map.SetActive(false);
        paused = false;
    }

    /// <summary>
    /// username is the killer shown in the message, while the player's own name comes from the
    /// stored "Username"; a place of 12 reads "12/30".
    /// </summary>
    public void Death(string username, int place)
    {
        hud.SetActive(false);
        pause.SetActive(false);
        endMatch.SetActive(true);
        endMatchUsernameText.text = PlayerPrefs.GetString("Username");
        endMatchPlaceText.text = place + "/" + (botCount + 1);
        endMatchText.text = "YOU HAS BEEN KILLED BY " + username;
        endMatchPlayersKilledText.text = "YOU KILLED " + playersKilled + " PLAYERS";
        // Resets the control input so no held action carries past the end of the match.
        GetComponent<ControlManager>().Reset();

        if (!gameEnded) 
        { 
            ZPlayerPrefs.SetInt("Matches Loss", ZPlayerPrefs.GetInt("Matches Loss") + 1);
            ZPlayerPrefs.Save();

            if (!PlayerPrefs.HasKey("NoAds"))
            {
                // Waits 1 second before trying an ad; the NoAds key, which IAPManager sets after a
                // purchase, skips this.
                StartCoroutine(ShowAd(1f));
            }

            // Loss reward is 100 plus 200 per kill, for example 3 kills gives 700.
            int earnedCoins = playersKilled * 200 + 100;
            ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") + earnedCoins);
            endMatchCoinsText.text = "+" + earnedCoins;
            gameEnded = true; 
        }

        // Deactivating the player also keeps the win check in Update, which needs the player to be
        // active, from firing after death.
        if (localPlayer != null) localPlayer.SetActive(false);
    }
    public void Win()
    {
        hud.SetActive(false);
        pause.SetActive(false);
        endMatch.SetActive(true);
        endMatchUsernameText.text = PlayerPrefs.GetString("Username");
        endMatchPlaceText.text = "1/" + (botCount + 1);
        endMatchText.text = "CONGRATULATIONS, YOU ARE THE LONE SURVIVOR!";
        endMatchPlayersKilledText.text = "YOU KILLED " + playersKilled +" PLAYERS";
        GetComponent<ControlManager>().Reset();

        if (!gameEnded)
        { 
            ZPlayerPrefs.SetInt("Matches Won", ZPlayerPrefs.GetInt("Matches Won") + 1);
            ZPlayerPrefs.Save();

            if(!PlayerPrefs.HasKey("NoAds")) StartCoroutine(ShowAd(2f));

            // Win reward is 1100 plus 200 per kill, for example 3 kills gives 1700; the ad waits 2
            // seconds here.
            int earnedCoins = playersKilled * 200 + 1100;
            ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") + earnedCoins);
            endMatchCoinsText.text = "+" + earnedCoins;
            gameEnded = true; 
        }

        // Unlike Death, the player object stays active and is only disabled through Unable.
        if (localPlayer != null) localPlayer.GetComponent<Player>().Unable();
    }

    public void ShowKillFeed(string killed)
    {
        // Each kill restarts the animation and starts a new five-second clear timer.
        killFeedAnimator.SetTrigger("Show");
        killFeed.text = "KILLED " + killed;
        playersKilledCount.text = playersKilled.ToString() + " KILLS";
        StartCoroutine(HideKillFeed());
    }

    IEnumerator HideKillFeed()
    {
        yield return new WaitForSeconds(5);
        killFeed.text = string.Empty;
        playersKilledCount.text = string.Empty;
    }

    public void ShowPickupButton(string itemName)
    {
        pickUp.SetActive(true);
        if (itemName == "M-16") pickUpText.text = "Mr-16";
        else if (itemName == "Ump-45") pickUpText.text = "Pmu-45";
        else if (itemName == "M1911") pickUpText.text = "1911";
        else if (itemName == "As Val") pickUpText.text = "Sr Val";
        else pickUpText.text = itemName;
    }

    public void HidePickupButton()
    {
        pickUp.SetActive(false);
    }

    public void ShowCrosshair()
    {
        crosshair.gameObject.SetActive(true);
    }

    public void HideCrosshair()
    {
        crosshair.gameObject.SetActive(false);
    }

    public void ShowAttachmentsButton()
    {
        attachments.SetActive(true);
    }

    public void HideAttachmentsButton()
    {
        attachments.SetActive(false);
    }

    public void ShowAttachmentsMenu()
    {
        hud.SetActive(false);
        attachmentsMenu.SetActive(true);
        paused = true;
    }

    public void HideAttachmentsMenu()
    {
        hud.SetActive(true);
        attachmentsMenu.SetActive(false);
        paused = false;
    }

    public void ShowEquipment()
    {
        hud.SetActive(false);
        equipment.SetActive(true);
        paused = true;
    }

    public void HideEquipment()
    {
        hud.SetActive(true);
        equipment.SetActive(false);
        paused = false;
    }

    //Applying attachments

    public void EquipAcogSight()
    {
        localPlayer.GetComponent<Player>().currentWeapon.Attachment("Acog");
    }

    public void EquipRedDot()
    {
        localPlayer.GetComponent<Player>().currentWeapon.Attachment("Red Dot");
    }
    public void EquipScope()
    {
        localPlayer.GetComponent<Player>().currentWeapon.Attachment("Scope");
    }
    public void EquipHolographic()
    {
        localPlayer.GetComponent<Player>().currentWeapon.Attachment("Holographic");
    }
    public void EquipSilencer()
    {
        localPlayer.GetComponent<Player>().currentWeapon.Attachment("Silencer");
    }

    /// <summary>
    /// Shows the first button whose object name exactly equals attachmentName; a name with no match
    /// changes nothing.
    /// </summary>
    public void AddAttachment(string attachmentName)
    {
        foreach(GameObject attachmentButton in attachmentsButtons)
        {
            if (attachmentName == attachmentButton.name)
            {
                attachmentButton.SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// Callers must run this with StartCoroutine; the marker appears after 0.2 seconds and hides
    /// 0.2 seconds later, 0.4 seconds after the call.
    /// </summary>
    public IEnumerator ShowHitMarker(Color color)
    {
        yield return new WaitForSeconds(0.2f);
        hitMarker.SetActive(true);
        hitMarker.GetComponent<Image>().color = color;
        StartCoroutine(HideHitMarker());
    }

    public IEnumerator HideHitMarker()
    {
        yield return new WaitForSeconds(0.2f);
        hitMarker.SetActive(false);
    }

    public void ShowDamageIndicator(Vector3 direction)
    {
        // Moves the world direction into the player's local space, where Atan2(-x, z) gives 0 for
        // straight ahead and 90 degrees for a hit from the left (x = -1, z = 0).
        Vector3 localHit = localPlayer.transform.InverseTransformDirection(direction);
        float angle = Mathf.Atan2(-localHit.x, localHit.z) * Mathf.Rad2Deg;
        damageIndicator.eulerAngles = new Vector3(0, 0, angle);

        // Starts fully visible; Update then fades the alpha toward 0.
        damageIndicator.GetComponent<CanvasGroup>().alpha = 1;
    }

    public void HideHUD()
    {
        hud.SetActive(false);
        // Brings the HUD back after 6 seconds.
        StartCoroutine(ShowHUD());
    }
    IEnumerator ShowHUD()
    {
        yield return new WaitForSeconds(6);
        hud.SetActive(true);
    }

    /// <summary>
    /// The HUD stays visible, but each customizable button stops responding as a Button until
    /// SaveHUD undoes every step here.
    /// </summary>
    public void CustomizeHUD()
    {
        hud.SetActive(true);
        pause.SetActive(false);

        saveHudButton.SetActive(true);
        resetHudButton.SetActive(true);
        customizationHint.SetActive(true);

        foreach (GameObject customizableButtonObj in customizableHudButtons)
        {
            customizableButtonObj.GetComponent<Button>().interactable = false;
        }

        paused = true;
        hudCustomization = true;
    }

    public void ResetHUD()
    {
        foreach (GameObject customizableButtonObj in customizableHudButtons)
        {
            customizableButtonObj.GetComponent<CustomizableButton>().ResetPosition();
        }
    }

    public void SaveHUD()
    {
        saveHudButton.SetActive(false);
        resetHudButton.SetActive(false);
        customizationHint.SetActive(false);

        foreach (GameObject customizableButtonObj in customizableHudButtons)
        {
            customizableButtonObj.GetComponent<Button>().interactable = true;
        }

        paused = false;
        hudCustomization = false;
    }

    

    public IEnumerator HitPlayerSound()
    {
        yield return new WaitForSeconds(0.2f);
        // Both hit sounds and PainSound share one AudioSource, so a new clip cuts off any clip
        // still playing.
        AudioSource source = GetComponent<AudioSource>();
        source.clip = hitPlayerSound;
        source.Play();
    }

    public IEnumerator HitPlayerHeadshotSound()
    {
        yield return new WaitForSeconds(0.2f);
        AudioSource source = GetComponent<AudioSource>();
        source.clip = hitPlayerHeadshotSound;
        source.Play();
    }

    public void PainSound()
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = painSound;
        source.pitch = Random.Range(0.8f, 1f);
        source.Play();
    }

    public void DamagePain()
    {
        // Opaque dark red that Update then fades to transparent.
        painImage.color = new Color(0.25f, 0, 0, 1);
        // Random.Range(-1, 2) returns -1, 0 or 1; the second argument is 0 or 1 with even odds.
        if (Random.value > 0.5f) localPlayer.GetComponent<Look>().Recoil(Random.Range(-1, 2), 0);
        else localPlayer.GetComponent<Look>().Recoil(Random.Range(-1, 2), 1);
        PainSound();
    }

    public void OnLeftRoom()
    {
        SceneManager.LoadScene("Menu");
    }

    /// <summary>
    /// True only while the action is held, a weapon is equipped, its magazine is not empty and its
    /// type is neither semiAutomatic nor shotgun.
    /// </summary>
    public bool PlayerShooting()
    {
        Player player = localPlayer.GetComponent<Player>();
        if (control.actionPressed && player.currentWeapon != null)
        {
            if (player.currentWeapon.currentMagazine > 0 && player.currentWeapon.type != Weapon.WeaponType.semiAutomatic && player.currentWeapon.type != Weapon.WeaponType.shotgun) return true;
            else return false;
        }
        else return false;
    }

    IEnumerator ShowAd(float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowRewardedAd();
    }

    public void ShowRewardedAd()
    {
        // When no ad is ready, the call only logs and returns; it is not retried.
        if (!Advertisement.IsReady("rewardedVideo"))
        {
            Debug.Log(string.Format("Ads not ready for placement '{0}'", "rewardedVideo"));
            return;
        }

        var options = new ShowOptions { resultCallback = HandleShowResult };
        Advertisement.Show("rewardedVideo", options);
    }

    /// <summary>
    /// Only logs the outcome; no result of the ad grants anything.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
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
