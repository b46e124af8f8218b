using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mute state is not saved; each Start reads it from the global listener volume.
/// </summary>
public class AudioSwitchBtn : MonoBehaviour {
    public Image soundWave;

    bool mute = false;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
        mute = AudioListener.volume == 0f;
        SetImage(mute);
    }

    void OnClick()
    {
        mute = !mute;
        SetVolume(mute);
        SetImage(mute);
    }

    void SetVolume(bool mute)
    {
        // Sets the global listener volume, which affects all audio.
        AudioListener.volume = mute ? 0f : 1f;
    }

    void SetImage(bool mute)
    {
        soundWave.enabled = !mute;
    }
}
