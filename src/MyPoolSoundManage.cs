/*
 * Plays background music and short effect sounds through two object pools, one for each kind,
 * keyed by the sound's name. Sounds are preloaded asynchronously by enum name after startup, or
 * loaded synchronously and pooled on first request. m_soundMap records which names already have a
 * pool, so neither path creates a second one. Effect sounds are throttled per name for RepeatTime
 * seconds by a timer dictionary that Update counts down, and each spawned effect goes back to its
 * pool once it stops playing. One music track is current at a time: starting another fades the old
 * one out while the new one fades in, and OnCloseAll disables playback and returns spawned objects
 * to their pools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyPoolSoundManage : MonoBehaviour
{
    public bool PoolEnabled = true;
    /// <summary>
    /// Static handle assigned in Awake, so the instance that awoke most recently is the one it
    /// refers to.
    /// </summary>
    public static MyPoolSoundManage m_MyPoolSoundManage;
    [SerializeField]
    private AudioSource m_BGM;
    /// <summary>
    /// Track that is fading out after OnStopBGM. Only one is kept: when another stop begins, an
    /// older fading track is despawned at once.
    /// </summary>
    AudioSource m_BGMFadeOut;  

    [SerializeField]
    private float m_BGMVolume = 0.25f;
    [SerializeField]
    private float m_volume = 1;

    /// <summary>
    /// Path string passed with every asset lookup in this class.
    /// </summary>
    string m_audioPath = "AudioSource";

    /// <summary>
    /// Names that already have a pool; music and effect names share this one list, and it is
    /// checked before loading so each name gets one pool.
    /// </summary>
    List<string> m_soundMap = new List<string>();

    /// <summary>
    /// Every spawned sound object, kept so OnCloseAll can reparent them. Entries are removed only
    /// there, and only when their object no longer exists.
    /// </summary>
    List<GameObject> m_SoundList = new List<GameObject>();
    /// <summary>
    /// Seconds left before an effect of that name may play again.
    /// </summary>
    Dictionary<string, float> m_SoundTimer = new Dictionary<string, float>();
    /// <summary>
    /// Scratch key list reused by Update, so the dictionary is not changed while its own keys are
    /// being enumerated.
    /// </summary>
    List<string> m_SoundTimerName = new List<string>();

    /// <summary>
    /// Track to resume on the next OnStopBGM(true); None means there is nothing to resume.
    /// </summary>
    MyBGM m_LastBGM;
    MyGamePoolManager.PoolEffectSound m_PoolEffectSound = new MyGamePoolManager.PoolEffectSound();
    MyGamePoolManager.PoolBMGSource m_PoolBMGSource = new MyGamePoolManager.PoolBMGSource();

    /// <summary>
    /// Fade-in takes FadeTime seconds and fade-out takes half of it, so 2 and 1 seconds by default.
    /// </summary>
    public float FadeTime = 2.0f;
    /// <summary>
    /// Minimum gap between two plays of the same effect.
    /// </summary>
    public float RepeatTime = 0.3f;

    void Awake()
    {
        m_MyPoolSoundManage = this;
        m_BGMVolume = PlayerSaveData.s_PlayerData.BGMVolume;
        m_BGMVolume = 0.25f;
        m_volume = PlayerSaveData.s_PlayerData.Volume;
        // Both pools are created under this object here, before any sound can be spawned.
        m_PoolEffectSound.Inital(transform, "EffectSoundPool");
        m_PoolBMGSource.Inital(transform, "BMGSourcePool");
    }

    void Start()
    {
        // Preloads at start only when IsDownload is false; Init is public, so it can be started
        // later instead.
        if (PlayerSaveData.s_PlayerData.IsDownload == false)
            Init();
    }

    bool IsInitFinished;
    public void Init()
    {
        StartCoroutine(IInit());
    }

    IEnumerator IInit()
    {
        // Each enum name except None loads in its own coroutine, started 0.05 s apart, so loads
        // overlap but do not all begin in the same frame.
        string[] Soundarray = Enum.GetNames(typeof(MyEffectSound));
        for (int i = 0; i < Soundarray.Length; i++)
        {
            if (Soundarray[i] != MyEffectSound.None.ToString())
                StartCoroutine(GetPrefabTransfromAsync(Soundarray[i], false));
            yield return Yielders.GetWaitForSeconds(0.05f);
        }
        
        string[] BGMarray = Enum.GetNames(typeof(MyBGM));
        for (int i = 0; i < BGMarray.Length; i++)
        {
            if (BGMarray[i] != MyBGM.None.ToString())
                StartCoroutine(GetPrefabTransfromAsync(BGMarray[i], true));
            yield return Yielders.GetWaitForSeconds(0.05f);
        }
        // Set once every load has been started, not when all of them have finished; OnCloseAll
        // checks it.
        IsInitFinished = true;
    }

    IEnumerator GetPrefabTransfromAsync(string prefabname, bool isBGM)
    {
        bool IsLoad;
        bool OutputIsAssetBund;
        AsyncOperation Asy;
        MyGameTools.GetAssetAsyncRequest(prefabname, m_audioPath, true, out IsLoad, out OutputIsAssetBund, out Asy);

        // Skips names that failed to start loading or already have a pool, before and again after
        // the wait, so a clip played on demand before preload finishes is not pooled twice.
        if (IsLoad == false || m_soundMap.Contains(prefabname) == true)
            yield break;

        if (OutputIsAssetBund == true)
        {
            // The cast follows the flag: bundle loads give an AssetBundleRequest, and the others
            // give a ResourceRequest.
            AssetBundleRequest Arequest = Asy as AssetBundleRequest;
            while (Arequest.isDone == false)
                yield return null;

            if (m_soundMap.Contains(prefabname) == true)
                yield break;
            m_soundMap.Add(prefabname);
            if (isBGM == true)
                m_PoolBMGSource.OnCreatePrefabPool((Arequest.asset as GameObject).transform);
            else
                m_PoolEffectSound.OnCreatePrefabPool((Arequest.asset as GameObject).transform);
        }
        else
        {
            ResourceRequest Rrequest = Asy as ResourceRequest;
            while (Rrequest.isDone == false)
                yield return null;

            if (m_soundMap.Contains(prefabname) == true)
                yield break;
            m_soundMap.Add(prefabname);
            
            if (isBGM == true)
                m_PoolBMGSource.OnCreatePrefabPool((Rrequest.asset as GameObject).transform);
            else
                m_PoolEffectSound.OnCreatePrefabPool((Rrequest.asset as GameObject).transform);
        }
    }

    void Update()
    {
        if (m_SoundTimer.Count > 0)
        {
            m_SoundTimerName.Clear();
            m_SoundTimerName.AddRange(m_SoundTimer.Keys);
            for (int i = 0; i < m_SoundTimerName.Count; i++)
            {
                // Example: with RepeatTime 0.3 at 60 frames per second, a name stays blocked for
                // about 18 frames and is then removed, so it can play again.
                m_SoundTimer[m_SoundTimerName[i]] -= Time.deltaTime;
                if (m_SoundTimer[m_SoundTimerName[i]] <= 0)
                {
                    m_SoundTimer.Remove(m_SoundTimerName[i]);
                }
            }
        }
    }

    public void SetEffectSoundVolume(float vol)
    {
        // Only stores the value; no playing source is changed here.
        PlayerSaveData.s_PlayerData.EffectSoundVolume = vol;
    }

    public void SetVolume(float vol)
    {
        m_volume = vol;
        PlayerSaveData.s_PlayerData.Volume = vol;
        if (m_BGM != null)
        {
            // Music volume is the product of both settings, e.g. 0.25 × 0.8 = 0.2. Effect sources
            // are not touched.
            m_BGM.volume = m_BGMVolume * m_volume;
        }
    }

    Transform GetPrefabTransfrom(string prefabname)
    {
        // Loads synchronously, and logs the name and path when the lookup yields null.
        if (MyGameTools.GetAsset(prefabname, m_audioPath, true) == null)
        {
            Debug.Log(prefabname);
            Debug.Log(m_audioPath);
        }
        return MyGameTools.GetAsset(prefabname, m_audioPath, true).transform;
    }

    public AudioSource OnPlayBMGSound(MyBGM inMode, bool IsSetLastBGM = false)
    {
        // With IsSetLastBGM, the current track's name up to the first '(' is parsed as a MyBGM so
        // OnStopBGM can resume it later. For example, X(Clone) gives X, and an unknown name gives
        // None.
        if (m_BGM != null && IsSetLastBGM == true)
        {
            string bgmName = m_BGM.name;
            bgmName = bgmName.Substring(0, bgmName.IndexOf('('));

            m_LastBGM = bgmName.ToEnum<MyBGM>(MyBGM.None);
        }
        else
        {
            m_LastBGM = MyBGM.None;
        }

        // Fades out the current track without resuming the saved one, then spawns the new track
        // from the music pool.
        OnStopBGM(false);
        return OnSound(inMode.ToString(), null, true);
    }

    public AudioSource OnPlayEffectSound(MyEffectSound inMode)
    {
        
        if (inMode == MyEffectSound.None)
        {
            return null;
        }

        // A name that is still in the timer is dropped, and null is returned.
        if (m_SoundTimer.ContainsKey(inMode.ToString()))
        {
            return null;
        }


        return OnSound(inMode.ToString(), null);
    }

    public AudioSource OnPlayEffectSound(MyEffectSound inMode,Transform parent)
    {

        if (inMode == MyEffectSound.None)
        {
            return null;
        }

        // When a parent is given, Audio205 skips the repeat check, so it can overlap itself.
        if (inMode == MyEffectSound.Audio205)
        {
            return OnSound(inMode.ToString(), parent);
        }

        if (m_SoundTimer.ContainsKey(inMode.ToString()))
        {
            return null;
        }


        return OnSound(inMode.ToString(), parent);
    }

    AudioSource OnSound(string inSoundName, Transform parent ,bool isBGM = false)
    {        
        // False after OnCloseAll; nothing in this class sets it back.
        if (PoolEnabled == false)
        {
            return null;
        }

        // Null or empty names and a single space are rejected.
        if (string.IsNullOrEmpty(inSoundName) || inSoundName == " ")
        {
            return null;
        }
        // A known name spawns from its existing pool. An unknown name is loaded synchronously,
        // registered, given a pool, and then spawned.
        if (m_soundMap.Contains(inSoundName))
        {
            Transform target;
            if (isBGM == true)
                target = parent == null ? m_PoolBMGSource.OnSpawn(inSoundName) : m_PoolBMGSource.OnSpawn(inSoundName, parent);
            else
                target = parent == null ? m_PoolEffectSound.OnSpawn(inSoundName) : m_PoolEffectSound.OnSpawn(inSoundName, parent);

            if (target != null)
            {
                // Kept for OnCloseAll even after the pool takes the object back.
                m_SoundList.Add(target.gameObject);
                AudioSource audio = target.GetComponent<AudioSource>();
                OnPlaySound(audio, isBGM, inSoundName);
                return audio;
            }
            else
                return null;
            
        }
        else
        {
            Transform target = GetPrefabTransfrom(inSoundName);
            m_soundMap.Add(inSoundName);

            if (isBGM == true)
            {
                m_PoolBMGSource.OnCreatePrefabPool(target);
                target = parent == null ? m_PoolBMGSource.OnSpawn(inSoundName) : m_PoolBMGSource.OnSpawn(inSoundName, parent);
            }
            else
            {
                m_PoolEffectSound.OnCreatePrefabPool(target);
                target = parent == null ? m_PoolEffectSound.OnSpawn(inSoundName) : m_PoolEffectSound.OnSpawn(inSoundName, parent);
            }
            

            if (target != null)
            {
                m_SoundList.Add(target.gameObject);
                AudioSource audio = target.GetComponent<AudioSource>();
                OnPlaySound(audio, isBGM, inSoundName);
                return audio;
            }
            else
                return null;
        }
    }

    void OnPlaySound(AudioSource audio, bool isBGM, string inSoundName)
    {
        // Effects play at once, start the repeat timer if none is running, and return to the pool
        // when they finish.
        if (isBGM == false)
        {
            audio.Play();
            if (m_SoundTimer.ContainsKey(inSoundName) == false)
            {
                m_SoundTimer.Add(inSoundName, RepeatTime);
            }
            StartCoroutine(AudioStop(audio));
        }
        else
        {
            // Music becomes the current track and starts silent, so BGMFadeIn can raise its
            // volume.
            m_BGM = audio;
            audio.volume = 0;
            audio.Play();
            BGMFadeIn();
        }
    }

    IEnumerator AudioStop(AudioSource src)
    {
        // Waits one frame before polling isPlaying, then polls every frame. Only effect sounds
        // start this, so the object always returns to the effect pool.
        yield return null;
        while (src.isPlaying)
        {
            yield return null;
        }
        m_PoolEffectSound.OnDespawn(src.transform);
    }

    public void OnStopBGM(bool IsPlayLastBGM = true)
    {
        if (m_BGM != null)
        {
            // An earlier fade that is still running is cut short, and its track is despawned now.
            if (m_BGMFadeOut != null)
            {
                m_BGMFadeOut.transform.SetParent(transform);
                m_PoolBMGSource.OnDespawn(m_BGMFadeOut.transform);
            }

            m_BGMFadeOut = m_BGM;
            m_BGM = null;
            AudioSource fadeOut = m_BGMFadeOut;

            // The old track is reparented to this manager before despawning, since it may have
            // been spawned under another transform. A fade whose track was already returned by a
            // later stop leaves the newer one alone.
            BGMFadeOut(() => 
            {
                if (m_BGMFadeOut != fadeOut)
                    return;
                m_BGMFadeOut.transform.SetParent(transform);
                m_PoolBMGSource.OnDespawn(m_BGMFadeOut.transform);
                m_BGMFadeOut = null;
            });
        }

        // Resumes the saved track. That call resets m_LastBGM to None, so a saved track is resumed
        // only once.
        if (IsPlayLastBGM && m_LastBGM != MyBGM.None)
        {
            OnPlayBMGSound(m_LastBGM);
        }
    }

    public void BGMFadeOut(Action CompleteCallBack = null)
    {
        // Tweens from the current volume to 0 in FadeTime/2 seconds; m_BGMFadeOut must be non-null
        // when this is called.
        LeanTween.value(m_BGMFadeOut.gameObject, m_BGMFadeOut.volume, 0, FadeTime / 2).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
        {
            if (m_BGMFadeOut != null)
            {
                m_BGMFadeOut.volume = obj;
            }
        }).setOnComplete(CompleteCallBack); 
    }

    public void BGMFadeIn()
    {
        if (m_BGM != null)
        {
            // Tweens from 0 to m_BGMVolume × m_volume over FadeTime, e.g. from 0 to 0.25 in 2 s
            // with default settings.
            LeanTween.value(m_BGM.gameObject, 0, m_BGMVolume * m_volume, FadeTime).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((obj) =>
            {
                if (m_BGM != null)
                {
                    m_BGM.volume = obj;
                }
            });
        }
    }

    public void OnCloseAll()
    {
        PoolEnabled = false;
        // Coroutines are stopped only once every preload has been started. Stopping them also ends
        // any AudioStop waits still pending.
        if (IsInitFinished)
            StopAllCoroutines();
        m_BGM = null;
        // Drops entries whose object no longer exists before reparenting the rest.
        m_SoundList.RemoveAll(MyGameTools.IsGameObjectEmpty);

        for (int i = 0; i < m_SoundList.Count; i++)
        {
            // Spawned sounds may sit under other parents, so they are moved back under this
            // manager before both pools despawn everything.
            m_SoundList[i].transform.SetParent(transform);
        }
        m_PoolBMGSource.OnDespawnAll();
        m_PoolEffectSound.OnDespawnAll();
    }
}
