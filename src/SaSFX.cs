using UnityEngine;

/// <summary>
/// Sound manager on the persistent "SFX" object. Music and effects play on two AudioSources of
/// this object; the clips are set on the component. Effects obey PlayerPrefs keySound and music
/// obeys keyAudio (1 = on, the default), as SettingPanel writes them.
/// </summary>
public class SaSFX : MonoBehaviour
{
    public AudioClip bgm;
    public AudioClip buttonSound;
    public AudioClip buttonClose;
    public AudioClip dialogPop;
    public AudioClip panelShow;
    public AudioClip seal;
    public AudioClip getReward;
    public AudioClip retry;
    public AudioClip win;
    public AudioClip lose;
    public AudioClip bubble;
    public AudioClip getToolAgain;
    public AudioClip getToolBarOpen;
    public AudioClip getToolBarClose;
    public AudioClip spinLoop;
    public AudioClip spinEnd;
    public AudioClip spendCoins;
    public AudioClip star1;
    /// <summary>
    /// Clips played by name through PlaySound(string, float), e.g. "grow".
    /// </summary>
    public AudioClip[] namedClips;

    AudioSource musicSource;
    AudioSource soundSource;

    static SaSFX sCurrent = null;

    public static SaSFX Current
    {
        get { return sCurrent; }
    }

    public static bool IsSoundOn()
    {
        return PlayerPrefs.GetInt("keySound", 1) == 1;
    }

    public static bool IsMusicOn()
    {
        return PlayerPrefs.GetInt("keyAudio", 1) == 1;
    }

    void Awake()
    {
        sCurrent = this;
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
        soundSource = gameObject.AddComponent<AudioSource>();
    }

    void Start()
    {
        PlayBGM();
    }

    void OnDestroy()
    {
        if (sCurrent == this)
        {
            sCurrent = null;
        }
    }

    #region music
    /// <summary>
    /// A null clip plays the music last asked for (at first the default background music), as the
    /// music switches do; with music off the clip is kept for when it is switched on.
    /// </summary>
    public void PlayMusic(AudioClip clip = null)
    {
        AudioClip target = clip != null ? clip : musicSource.clip != null ? musicSource.clip : bgm;
        if (target == null)
        {
            return;
        }
        bool changed = musicSource.clip != target;
        musicSource.clip = target;
        if (IsMusicOn() && (changed || !musicSource.isPlaying))
        {
            musicSource.Play();
        }
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }

    public void PlayBGM()
    {
        PlayMusic(bgm);
    }
    #endregion

    #region effects
    public void PlaySound(AudioClip clip, float volume = 1f)
    {
        if (IsSoundOn() && clip != null)
        {
            soundSource.PlayOneShot(clip, volume);
        }
    }

    public void PlaySound(string clipName, float volume = 1f)
    {
        if (namedClips == null)
        {
            return;
        }
        foreach (AudioClip clip in namedClips)
        {
            if (clip != null && clip.name == clipName)
            {
                PlaySound(clip, volume);
                return;
            }
        }
    }

    /// <summary>
    /// Stops the effect source, which ends the looping spin sound and any effect in progress.
    /// </summary>
    public void StopSound()
    {
        soundSource.loop = false;
        soundSource.Stop();
    }

    public void PlaySpinLoop()
    {
        if (IsSoundOn() && spinLoop != null)
        {
            soundSource.clip = spinLoop;
            soundSource.loop = true;
            soundSource.Play();
        }
    }

    public void PlayButtonSound() { PlaySound(buttonSound); }
    public void PlayButtonClose() { PlaySound(buttonClose); }
    public void PlayDialogPop() { PlaySound(dialogPop); }
    public void ShowPanelSound() { PlaySound(panelShow); }
    public void PlaySealSound() { PlaySound(seal); }
    public void PlayGetRewardSound() { PlaySound(getReward); }
    public void PlayRetrySound() { PlaySound(retry); }
    public void PlayWinSound() { PlaySound(win); }
    public void PlayLoseSound() { PlaySound(lose); }
    public void PlayBubbleSound() { PlaySound(bubble); }
    public void PlayGetToolAgainn() { PlaySound(getToolAgain); }
    public void PlayGetToolBarOpen() { PlaySound(getToolBarOpen); }
    public void PlayGetToolBarClose() { PlaySound(getToolBarClose); }
    public void PlaySpinEnd() { PlaySound(spinEnd); }
    public void PlaySpendCoinsSound() { PlaySound(spendCoins); }
    public void PlayStar1() { PlaySound(star1); }
    #endregion
}
