/*
 * Start reads the player's current audio flags and chooses an icon index. In SingleMode it chooses
 * 0 if any flag of Options[0] is set, otherwise 1. If the index is -1, SetAudioSettings searches
 * for it. Each later change goes through SetAudioSettings, which updates the sprite and writes the
 * flags back to PlayerManager.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Allows you to define sets of audio settings, a sprite per setting, and lets
/// you toggle between all settings or just all or nothing that you have defined.
/// </summary>
public class AudioButton : MonoBehaviour
{
    public AudioButtonElement[] Options;
    public Image Icon;
    public bool SingleMode;
    private int currentIcon = -1;

    private void Start()
    {

        currentIcon = -1;
        var asettings = PlayerManager.Instance.GetAudioSettings();

        if (SingleMode)
        {
            currentIcon = (asettings & Options[0].audioSettings) != 0 ? 0 : 1;
        }

        SetAudioSettings(asettings, currentIcon);

    }


    /// <summary>
    /// An icon of -1 means finding the first Option whose flags equal asettings exactly. If none
    /// matches, neither the sprite nor the stored settings change.
    /// </summary>
    private void SetAudioSettings(GameAudioSettings asettings, int icon = -1)
    {

        currentIcon = icon;

        if (currentIcon == -1)
        {
            for (int i = 0; i < Options.Length; i++)
            {
                if (Options[i].audioSettings == asettings)
                {
                    currentIcon = i;
                    break;
                }
            }
        }

        if (currentIcon != -1)
        {
            Icon.sprite = Options[currentIcon].audioIcon;
            PlayerManager.Instance.SetAudioSettings(asettings);
        }

    }

    public void ToggleAudioSettings()
    {
        if (currentIcon == -1 && Options.Length > 0)
        {
            currentIcon = 0;
        }

        // Advances cyclically, e.g. with 3 Options, index 2 becomes (2+1)%3 = 0. The new index is
        // found again by matching flags.
        if (currentIcon != -1)
            SetAudioSettings(Options[(currentIcon + 1) % Options.Length].audioSettings);
    }

    /// <summary>
    /// Flips only Options[0]'s flags within the current settings. It shows icon 0 when turning them
    /// on and icon 1 when turning them off, so it expects at least two Options.
    /// </summary>
    public void AudioSettingsOnOff()
    {
        var optionsGameAudioSettings = Options[0].audioSettings;
        var currentAudioSettings = PlayerManager.Instance.GetAudioSettings();
        if((currentAudioSettings & optionsGameAudioSettings) == 0)
        {
            SetAudioSettings(currentAudioSettings | optionsGameAudioSettings, 0);
        }
        else
        {
            SetAudioSettings(currentAudioSettings & ~optionsGameAudioSettings, 1);
        }
    }
}
