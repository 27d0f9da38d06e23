/*
 * Settings screen built entirely in code from localized rows: language, audio sliders, visual and
 * push-notification toggles, a copyable player id, the version and a feedback button. Start waits
 * frame by frame until GameProgress.IsLoaded, then registers the panel for localization events.
 * Each OnLocalize call runs UpdateLayout, which destroys the existing rows and rebuilds them from
 * current settings values. Every control writes straight back to LocalSettings, Sound, Music or
 * VibrationService when changed.
 */
using JetBrains.Annotations;
using Brimedor;
using Polyglot;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : UGUIComponentPanel<SettingsPanel>, ILocalize
{
    [SerializeField]
    private LocalizedText title;

    [SerializeField]
    private GameObject userIdPrefab;

    private Dropdown languageDropdown;

    [UsedImplicitly]
    public IEnumerator Start()
    {
        // Unity runs this IEnumerator Start as a coroutine, and yield return null resumes next
        // frame. So no localization rebuild is registered before progress data is loaded.
        while (!GameProgress.IsLoaded)
        {
            yield return null;
        }

        Localization.Instance.AddOnLocalizeEvent(this);
    }

    public void UpdateLayout()
    {
        title.Key = "SETTINGS_TITLE";

        // Rows from the previous build are removed first so repeated localize events do not stack
        // duplicate controls.
        DestroyItems();

        List<string> languages = Localization.Instance.EnglishLanguageNames;
        // The language dropdown is shown only when more than one language exists; the current one
        // is preselected by its enum name.
        if (languages.Count > 1)
        {
            languageDropdown = AddDropdown("MENU_LABEL_LANGUAGE", languages, OnLanguageChanged, System.Enum.GetName(typeof(Language), Localization.Instance.SelectedLanguage));
            AddSeparator();
        }

        AddTitle("SETTINGS_AUDIO_TITLE");
        AddSlider("SETTINGS_AUDIO_SOUND", OnSoundVolumeChanged, Sound.Instance.SfxVolume, 0, 1, false);
        AddSlider("SETTINGS_AUDIO_MUSIC", OnMusicVolumeChanged, Music.Instance.Volume, 0, 1, false);
        AddSlider("SETTINGS_AUDIO_UI", OnUIVolumeChanged, Sound.Instance.UIVolume, 0, 1, false);
        AddSeparator();

        AddTitle("SETTINGS_VISUAL_TITLE");
        // Vibration is offered only on devices that report it possible.
        if (VibrationService.Instance.IsVibratePossible)
        {
            AddToggle("SETTINGS_VIBRATION", OnVibrationToggled, VibrationService.Instance.IsVibrateEnabled);
            AddSeparator();
        }
        AddToggle("SETTINGS_HEALTH_BARS", (v) => { LocalSettings.Instance.Healthbars = v; }, LocalSettings.Instance.Healthbars); 
        AddToggle("SETTINGS_DAMAGE_NUMBERS", (v) => { LocalSettings.Instance.DamageNumbers = v; }, LocalSettings.Instance.DamageNumbers);
        AddToggle("SETTINGS_MOJO_NUMBERS", (v) => { LocalSettings.Instance.MojoNumbers = v; }, LocalSettings.Instance.MojoNumbers);

        AddSeparator();

        AddTitle("SETTINGS_PUSH_TITLE");
        // Each push toggle captures its own PushType in the lambda and reads its starting state
        // from LocalSettings.
        AddToggle("SETTINGS_PUSH_COLLECTUPGRADE",
                  (c) => OnPushToggled(TrollsModel.Push.PushType.CollectUpgrade, c),
                  LocalSettings.Instance.IsPushEnabled(TrollsModel.Push.PushType.CollectUpgrade));
        AddToggle("SETTINGS_PUSH_HARVESTSUPPLY",
                  (c) => OnPushToggled(TrollsModel.Push.PushType.HarvestSupply, c),
                  LocalSettings.Instance.IsPushEnabled(TrollsModel.Push.PushType.HarvestSupply));
        AddToggle("SETTINGS_PUSH_HARVESTGOLD",
                  (c) => OnPushToggled(TrollsModel.Push.PushType.HarvestGold, c),
                  LocalSettings.Instance.IsPushEnabled(TrollsModel.Push.PushType.HarvestGold));
        AddToggle("SETTINGS_PUSH_HARVESTGEMS",
                  (c) => OnPushToggled(TrollsModel.Push.PushType.HarvestGems, c),
                  LocalSettings.Instance.IsPushEnabled(TrollsModel.Push.PushType.HarvestGems));
        AddToggle("SETTINGS_PUSH_LEAGUE",
                  (c) => OnPushToggled(TrollsModel.Push.PushType.CollectLeague, c),
                  LocalSettings.Instance.IsPushEnabled(TrollsModel.Push.PushType.CollectLeague));

        AddSeparator();

        AddCopyLabel("SETTINGS_USERID", LoginSettings.PlayerId, () => CopyToClipboard(LoginSettings.PlayerId));

        AddLabel("SETTINGS_VERSION", ClientVersion.CurrentVerbose);

        AddButton("FEEDBACK", "SEND FEEDBACK", HockeyAppUtil.ShowFeedback);
    }

    private void OnPushToggled(TrollsModel.Push.PushType type, bool enabled)
    {
        LocalSettings.Instance.SetPushEnabled(type, enabled);
    }

    private Button AddCopyLabel(string labelKey, string valueText, UnityEngine.Events.UnityAction copy)
    {
        // The prefab must contain a child named Background with a Button and an Animator, and a
        // Text child under it; these lookups depend on that hierarchy.
        Transform obj = CreateItem(userIdPrefab).transform;
        Button button = obj.FindComponent<Button>("Background");
        button.onClick.AddListener(copy);
        UpdateLabelText(obj, labelKey);
        Transform background = button.transform;
        Text text = background.FindComponent<Text>("Text");
        text.text = valueText;
        
        Animator animator = obj.FindComponent<Animator>("Background");
        // A second click listener plays the Copied trigger on the same Background animator
        // alongside the clipboard copy.
        button.onClick.AddListener(() => { animator.SetTrigger("Copied"); });
        return button;
    }

    private void CopyToClipboard(string copy)
    {
        GUIUtility.systemCopyBuffer = copy;
    }

    private void OnSocialConnect()
    {
    }

    private void OnLanguageChanged(int value)
    {
        // No dropdown is built when only one language exists, and then this guard makes the
        // callback do nothing.
        if (languageDropdown != null)
        {
            // This panel is removed from the localize listeners around SelectLanguage, so a
            // notification sent during the switch cannot reach OnLocalize. That call would destroy
            // and rebuild every row, including the dropdown raising this callback.
            Localization.Instance.RemoveOnLocalizeEvent(this);
            Localization.Instance.SelectLanguage(value);
            Localization.Instance.AddOnLocalizeEvent(this);
        }
    }

    private void OnVibrationToggled(bool value)
    {
        VibrationService.Instance.IsVibrateEnabled = value;
    }

    private void OnSoundVolumeChanged(float value)
    {
        Sound.Instance.SfxVolume = value;
    }

    private void OnUIVolumeChanged(float value)
    {
        Sound.Instance.UIVolume = value;
    }

    private void OnMusicVolumeChanged(float value)
    {
        Music.Instance.Volume = value;
    }

    public void OnLocalize()
    {
        UpdateLayout();
    }
}
