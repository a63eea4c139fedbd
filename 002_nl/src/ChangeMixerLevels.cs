/*
 * Binds one UI slider to one exposed AudioMixer parameter chosen by the enum, applying the level
 * and saving it in PlayerPrefs under the same name. Start restores the saved value to both the
 * mixer and the slider. SetMusicLevel handles later changes, and releasing the slider plays a test
 * sound through AudioManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Audio;
using nl.SOLLETIX.Utils.Behaviours;

/// <summary>
/// Guarantees the Slider that Start reads through GetComponent.
/// </summary>
[RequireComponent(typeof(Slider))]

public class ChangeMixerLevels : MonoBehaviour, IPointerUpHandler
{
    [SerializeField]
    private AudioMixer mixer;

    /// <summary>
    /// The member names match the mixer parameter and PlayerPrefs key strings used below.
    /// </summary>
    private enum ParameterName{SFX, MUSIC, MASTER};

    [SerializeField]
    private ParameterName parameterName;

    //adjust volume if levels are not 0.
    public void SetMusicLevel(float a_musicLevel)
    {
        // A level of exactly 0 is ignored: neither the mixer nor the saved value changes, so the
        // previous level remains.
        if(a_musicLevel != 0f)
        {
            if (parameterName == ParameterName.SFX)
            {
                mixer.SetFloat("SFX", a_musicLevel);
                PlayerPrefs.SetFloat("SFX", a_musicLevel);
            }
            if (parameterName == ParameterName.MUSIC)
            {
                mixer.SetFloat("MUSIC", a_musicLevel);
                PlayerPrefs.SetFloat("MUSIC", a_musicLevel);
            }
            if(parameterName == ParameterName.MASTER)
            {
                mixer.SetFloat("MASTER", a_musicLevel);
                PlayerPrefs.SetFloat("MASTER", a_musicLevel);
            }               
        }
    }

    //Private functions

    //Sets the saved values on the sliders. Called at start
    private void Start()
    {
        // PlayerPrefs.GetFloat returns 0 for a missing key, so on a first run both the mixer
        // parameter and the slider are set to 0.
        if(parameterName == ParameterName.SFX)
        {
            mixer.SetFloat("SFX", PlayerPrefs.GetFloat("SFX"));
            
            GetComponent<Slider>().value = PlayerPrefs.GetFloat("SFX");
        }
            
        if(parameterName == ParameterName.MUSIC)
        {
            mixer.SetFloat("MUSIC", PlayerPrefs.GetFloat("MUSIC"));
            GetComponent<Slider>().value = PlayerPrefs.GetFloat("MUSIC");
        }
            
        if (parameterName == ParameterName.MASTER)
        {
            mixer.SetFloat("MASTER", PlayerPrefs.GetFloat("MASTER"));
            GetComponent<Slider>().value = PlayerPrefs.GetFloat("MASTER");
        }
            
    }

    //Play a sound when client stops pressing on slider
    public void OnPointerUp(PointerEventData eventData)
    {
        AudioManager.Instance.PlayOneShotSoundCheck();
    }
}
