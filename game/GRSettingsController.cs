using UnityEngine;

/// <summary>
/// Controller used to manage the settings.
/// </summary>
public class GRSettingsController : MonoBehaviour {
    #region Inspector properties
    /// <summary>
    /// Button used to open the setting dialog.
    /// </summary>
    [SerializeField]
    private F2UUIBaseButton _portraitOpenSettingsButton;

    /// <summary>
    /// Button used to open the setting dialog.
    /// </summary>
    [SerializeField]
    private F2UUIBaseButton _landscapeOpenSettingsButton;

    /// <summary>
    /// Checkbox used to mute/unmute game sounds.
    /// </summary>
    [SerializeField]
    private F2UUICheckBox _portraitSoundCheckbox;

    /// <summary>
    /// Checkbox used to mute/unmute game sounds.
    /// </summary>
    [SerializeField]
    private F2UUICheckBox _landscapeSoundCheckbox;

    /// <summary>
    /// Button used to close the settings popup.
    /// </summary>
    [SerializeField]
    private F2UUIBaseButton _portraitSettingsCloseButton;

    /// <summary>
    /// Button used to close the settings popup.
    /// </summary>
    [SerializeField]
    private F2UUIBaseButton _landscapeSettingCloseButton;

    /// <summary>
    /// Button used to open the how to play info popup.
    /// </summary>
    [SerializeField]
    private F2UUIBaseButton _portraitHowToPlayButton;

    /// <summary>
    /// Button used to open the how to play info popup.
    /// </summary>
    [SerializeField]
    private F2UUIBaseButton _landscapeHowToPlayButton;

    /// <summary>
    /// Checkbox used to disable notifications.
    /// </summary>
    [SerializeField]
    private F2UUICheckBox _portraitNotificationsCheckbox;

    /// <summary>
    /// Checkbox used to disable notifications.
    /// </summary>
    [SerializeField]
    private F2UUICheckBox _landscapeNotificationsCheckbox;

    /// <summary>
    /// Button used to remove ads.
    /// </summary>
    [SerializeField]
    private F2UUIBaseButton _portraitRemoveAdsButton;

    /// <summary>
    /// Button used to remove ads.
    /// </summary>
    [SerializeField]
    private F2UUIBaseButton _landscapeRemoveAdsButton;

    /// <summary>
    /// Text displaying text for remove ads.
    /// </summary>
    [SerializeField]
    private F2UText _portraitRemoveAdsText;

    /// <summary>
    /// Text displaying text for remove ads.
    /// </summary>
    [SerializeField]
    private F2UText _landscapeRemoveAdsText;
    #endregion

    #region Private members
    /// <summary>
    /// Settings sound key prefs.
    /// </summary>
    private const string SOUND_SETTING_KEY = "wt_gr_sound_setting";

    /// <summary>
    /// Settings for urban notifications preferences key.
    /// </summary>
    private const string URBAN_NOTIFICATIONS_KEY = "WTS_URBAN_NOTIFICATIONS_KEY";
    #endregion

    #region Singleton
    /// <summary>
    /// Instance to the GRSettingsController singleton instance.
    /// </summary>
    private static GRSettingsController _instance;

    /// <summary>
    /// Gets the one and only instance of the GRSettingsController.
    /// </summary>
    public static GRSettingsController Instance {
        // Resolved lazily so callers running before this object's Awake still find the scene
        // instance; returns null when none is in the scene.
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<GRSettingsController>();
            }

            return _instance;
        }
    }
    #endregion

    #region Unity methods
    /// <summary>
    /// Called when this instance is initialized based on the life cycle.
    /// </summary>
    private void Awake() {
        // Keeps the first registered instance, so a second controller in the scene never replaces
        // it.
        if (_instance == null) {
            _instance = this;
        }
    }

    /// <summary>
    /// Called before the first frame update.
    /// </summary>
    private void Start() {
        // Add delegates
        _portraitSoundCheckbox.OnTap = OnSoundCheckboxTap;
        // Both orientations share one handler, which toggles the opposite checkbox so the portrait
        // and landscape copies stay in step.
        _landscapeSoundCheckbox.OnTap = OnSoundCheckboxTap;

        _portraitSettingsCloseButton.OnClick = OnCloseSettingsButtonClick;
        _landscapeSettingCloseButton.OnClick = OnCloseSettingsButtonClick;

        _portraitHowToPlayButton.OnClick = OnHowToPlayButtonClick;
        _landscapeHowToPlayButton.OnClick = OnHowToPlayButtonClick;

        _portraitOpenSettingsButton.OnClick = OnOpenSettingsButtonClick;
        _landscapeOpenSettingsButton.OnClick = OnOpenSettingsButtonClick;

        // Called before the notification setup, and may be called again after a purchase to
        // refresh the remove-ads buttons.
        UpdateBuyOptions();

        _landscapeNotificationsCheckbox.OnTap = OnNotificationCheckBoxTap;
        _portraitNotificationsCheckbox.OnTap = OnNotificationCheckBoxTap;
        // Re-applies the stored push state to the push service on every start; with no stored
        // value the key reads as 1, so push is enabled.
        SetNotificationsState(IsPushDisabled());
        // The checkbox is checked when push is disabled, the inverse of the stored value (0 means
        // disabled).
        _landscapeNotificationsCheckbox.IsChecked = IsPushDisabled();
        _portraitNotificationsCheckbox.IsChecked = IsPushDisabled();

        InitializeSoundSetting();
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Initializes the sound setting.
    /// </summary>
    private void InitializeSoundSetting() {
        // Stored 0 or a missing key means sound on; any other value means muted, and the checkbox
        // is checked when muted.
        int settingValue = PlayerPrefs.GetInt(SOUND_SETTING_KEY, 0);

        if (settingValue == 0) {
            _portraitSoundCheckbox.IsChecked = false;
            _landscapeSoundCheckbox.IsChecked = false;
            F2USoundManager.Instance.IsMuted = false;
        } else {
            _portraitSoundCheckbox.IsChecked = true;
            _landscapeSoundCheckbox.IsChecked = true;
            F2USoundManager.Instance.IsMuted = true;
        }
    }

    /// <summary>
    /// Delegate called when the sound checkbox is tapped.
    /// </summary>
    /// <param name="sender">Gesture reference that triggers the event.</param>
    private void OnSoundCheckboxTap(F2UUITapGesture sender) {
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
        // The tapped checkbox toggles itself, so only the other orientation's checkbox is flipped
        // here.
        if (sender == _portraitSoundCheckbox) {
            _landscapeSoundCheckbox.IsChecked = !_landscapeSoundCheckbox.IsChecked;
        } else {
            _portraitSoundCheckbox.IsChecked = !_portraitSoundCheckbox.IsChecked;
        }

        // The mute state is toggled from the stored value rather than from the checkbox, so the
        // two must start out in agreement, which InitializeSoundSetting ensures.
        int settingValue = PlayerPrefs.GetInt(SOUND_SETTING_KEY, 0);
        if (settingValue == 0) {
            F2USoundManager.Instance.IsMuted = true;
            PlayerPrefs.SetInt(SOUND_SETTING_KEY, 1);
        } else {
            F2USoundManager.Instance.IsMuted = false;
            PlayerPrefs.SetInt(SOUND_SETTING_KEY, 0);
        }
    }

    /// <summary>
    /// Delegate called when the notification checkbox is tapped.
    /// </summary>
    /// <param name="sender">Gesture reference that triggers the event.</param>
    public void OnNotificationCheckBoxTap(F2UUITapGesture sender) {
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
        if (sender == _portraitNotificationsCheckbox) {
            _landscapeNotificationsCheckbox.IsChecked = !_landscapeNotificationsCheckbox.IsChecked;
        } else {
            _portraitNotificationsCheckbox.IsChecked = !_portraitNotificationsCheckbox.IsChecked;
        }

        // The stored value is read before it is changed: 1 (enabled, also the default) leads to a
        // disable call and 0 leads to an enable call, so each tap flips the state.
        int settingValue = PlayerPrefs.GetInt(URBAN_NOTIFICATIONS_KEY, 1);

        SetNotificationsState(settingValue == 1);
    }

    /// <summary>
    /// Sets the push notification state.
    /// </summary>
    /// <param name="disable">if set to <c>true</c> the notifications will be disabled.</param>
    private void SetNotificationsState(bool disable) {
        // The argument means "disable", so false stores 1 and enables push while true stores 0 and
        // disables it.
        if (!disable) {
            PlayerPrefs.SetInt(URBAN_NOTIFICATIONS_KEY, 1);
            UAirship.EnablePush();
            Debug.Log("NOTIFICATIONS ENABLED.");
        } else {
            PlayerPrefs.SetInt(URBAN_NOTIFICATIONS_KEY, 0);
            UAirship.DisablePush();
            Debug.Log("NOTIFICATIONS DISABLED.");
        }
    }

    /// <summary>
    /// Determines if notifications are disabled.
    /// </summary>
    /// <returns>Returns true if notifications are disabled, otherwise false.</returns>
    private bool IsPushDisabled() {
        return (PlayerPrefs.GetInt(URBAN_NOTIFICATIONS_KEY, 1) == 0);
    }

    /// <summary>
    /// Updates the buy options.
    /// </summary>
    public void UpdateBuyOptions() {
        // When ads are already off, the buttons are only disabled; any OnClick set earlier is left
        // in place.
        if (AdManager.Instance.AdsEnabled) {
            _portraitRemoveAdsButton.IsDisabled = false;
            _landscapeRemoveAdsButton.IsDisabled = false;

            _portraitRemoveAdsText.Text = "REMOVE ADS";
            _landscapeRemoveAdsText.Text = "REMOVE ADS";

            _portraitRemoveAdsButton.OnClick = OnRemovedAdsButtonClick;
            _landscapeRemoveAdsButton.OnClick = OnRemovedAdsButtonClick;
        } else {
            _portraitRemoveAdsText.Text = string.Empty;
            _landscapeRemoveAdsText.Text = string.Empty;

            _portraitRemoveAdsButton.IsDisabled = true;
            _landscapeRemoveAdsButton.IsDisabled = true;
        }
    }

    /// <summary>
    /// Gets tiggered when the remove ad button is clicked.
    /// </summary>
    /// <param name="sender">Reference to the object that invoked the delegate.</param>
    private void OnRemovedAdsButtonClick(F2UUIBaseButton sender) {
        F2USoundManager.Instance.PlaySFX("GR/sounds/sfx/tap");
        // Checked again on click because ads may have been removed after the buttons were last set
        // up.
        if (AdManager.Instance.AdsEnabled) {
            GRPurchaseManager.Instance.Initialize(OnPurchaseInitializeComplete);
        }
    }

    /// <summary>
    /// Gets the called when the GRPurchaseManager finish the initialization.
    /// </summary>
    /// <param name="success">If set to <c>true</c> success, otherwise, <c>false</c>.</param>
    private void OnPurchaseInitializeComplete(bool success) {
        if (success) {
            Debug.Log("Purchase initialization success.");
            // A purchase that already exists removes the ads immediately instead of offering the
            // purchase again.
            if (GRPurchaseManager.Instance.AlreadyPurchased) {
                AdManager.Instance.RemoveAds();
                GRPopupsController.Instance.HideSettingsPopup(true);
                GRPopupsController.Instance.ShowCompletePurchasePopup();
            } else {
                GRPopupsController.Instance.HideSettingsPopup(true);
                GRPopupsController.Instance.ShowConfirmAdsPurchasePopup();
            }
        } else {
            Debug.Log("Purchase initialization failed.");
        }
    }

    /// <summary>
    /// Called when the close settings button was clicked.
    /// </summary>
    /// <param name="sender">Reference to the object that invoked the delegate.</param>
    private void OnCloseSettingsButtonClick(F2UUIBaseButton sender) {
        GRPopupsController.Instance.HideSettingsPopup();
    }


    /// <summary>
    /// Called when the how to play button was clicked.
    /// </summary>
    /// <param name="sender">Reference to the object that invoked the delegate.</param>
    private void OnHowToPlayButtonClick(F2UUIBaseButton sender) {
        // The settings popup is hidden before the how-to-play popup is shown, so the two are never
        // open together.
        GRPopupsController.Instance.HideSettingsPopup(true);
        GRPopupsController.Instance.ShowHowToPlayPopup(true);
    }

    /// <summary>
    /// Called when the open settings button was clicked.
    /// </summary>
    /// <param name="sender">Reference to the object that invoked the delegate.</param>
    private void OnOpenSettingsButtonClick(F2UUIBaseButton sender) {
        GRPopupsController.Instance.ShowSettingsPopup();
    }
    #endregion
}
