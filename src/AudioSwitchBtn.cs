using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mute state starts off and is not saved, so every Start shows sound on.
/// </summary>
public class AudioSwitchBtn : MonoBehaviour {
    public Image soundWave;

    bool mute = false;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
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
