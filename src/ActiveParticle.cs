/*
 * Switches a group of child effects on and off together. Particle systems, legacy emitters,
 * lights, weapon trails and sprites are collected once, then started or stopped as a set, and
 * lights and sprites are faded by tweens. A switch-off schedules a delayed turn-off that either
 * despawns the object to a SpawnPool or deactivates it. After that first turn-off, re-enabling the
 * object replays the switch-on automatically.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using Xft;

public class ActiveParticle : MonoBehaviour
{
    /// <summary>
    /// Emit() 무시
    /// </summary>
    public bool isIgnoreEmit;

    /// <summary>
    /// Seconds used for the switch-off: the trail stop time, the fade-out length and the delay
    /// before OnTurnOffTimed. The float overloads of OnActivate and OnDisactivate overwrite it, so
    /// the new value also applies to later calls.
    /// </summary>
    public float time = 1.0f;

    private bool isDoOn;
    private bool isDoOff;
    /// <summary>
    /// Becomes true only after the first delayed turn-off. The first enable, right after Awake,
    /// therefore does nothing, while any later enable, such as a pool respawn, reruns OnActivate.
    /// </summary>
    private bool isFuncWork;

    /// <summary>
    /// These three are set only by the pooled SetActive overload and are never cleared, so once a
    /// pool is given, every later turn-off despawns instead of deactivating.
    /// </summary>
    private SpawnPool pool;
    private bool isPoolManager;
    private bool useParent;

    private ParticleSystem[] particles;
    private Light[] lights;
    private MeshParticleEmitter[] oldMeshParticles;
    private ParticleEmitter[] oldParticles;
    private XWeaponTrail[] trails;
    private SpriteRenderer[] sprites;

    private bool isInit;

    private void Awake()
    {
        OnInit();
    }

    private void Start()
    {
        
    }

    private void OnEnable()
    {
        if (isFuncWork)
        {
            OnActivate();
        }
    }

    private void OnTurnOnTimed()
    {
        isDoOn = false;
    }

    /// <summary>
    /// Runs from the Invoke in OnDisactivate unless OnActivate cancels it first. The pool's group
    /// transform is passed only when the pooled overload asked for it.
    /// </summary>
    private void OnTurnOffTimed()
    {
        if (isPoolManager)
        {
            if (useParent)
            {
                pool.Despawn(transform, pool.group);
            }
            else
            {
                pool.Despawn(transform);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }

        isDoOff = false;
        isFuncWork = true;
    }

    private void OnInit()
    {
        if (isInit)
        {
            return;
        }

        // Marked before collecting, so the dictionary Adds below run once and never meet a
        // duplicate key.
        isInit = true;

        // The GetComponentsInChildren calls use the overload that skips inactive objects, so the
        // root is switched on first. Children that are themselves inactive are still left out.
        gameObject.SetActive(true);

        particles = GetComponentsInChildren<ParticleSystem>();
        lights = GetComponentsInChildren<Light>();
        oldMeshParticles = GetComponentsInChildren<MeshParticleEmitter>();
        oldParticles = GetComponentsInChildren<ParticleEmitter>();
        trails = GetComponentsInChildren<XWeaponTrail>();
        sprites = GetComponentsInChildren<SpriteRenderer>();

        // Base values are stored once, so each fade scales from the authored intensity or colour
        // rather than from a value a previous fade left behind.
        foreach (var light in lights)
        {
            m_LightIntensities.Add(light, light.intensity);
        }

        foreach (var sprite in sprites)
        {
            m_SpriteColors.Add(sprite, sprite.color);
        }
    }

    public void SetActive(bool isOn)
    {
        if (isOn)
        {
            OnActivate();
        }
        else
        {
            OnDisactivate();
        }
    }

    public void SetActive(bool isOn, SpawnPool spawnPool, bool despawnToGroup)
    {
        pool = spawnPool;
        isPoolManager = true;
        useParent = despawnToGroup;

        if (isOn)
        {
            OnActivate();
        }
        else
        {
            OnDisactivate();
        }
    }

    public void OnActivate()
    {
        // Switched on again within a switch-off's fade: its pending turn-off and fade tweens end here.
        CancelInvoke("OnTurnOffTimed");
        LeanTween.cancel(gameObject);
        gameObject.SetActive(true);

        if (!isInit)
        {
            OnInit();
        }

        // With isIgnoreEmit, the emitter objects are switched on and off instead of toggling
        // emission, so live particles vanish at once. Null entries, for emitters destroyed since
        // init, are skipped.
        foreach (var item in oldParticles)
        {
            if (isIgnoreEmit && item != null)
            {
                item.gameObject.SetActive(true);
            }
            else if (item != null)
            {
                item.emit = true;
            }
        }

        foreach (var item in oldMeshParticles)
        {
            if (isIgnoreEmit && item != null)
            {
                item.gameObject.SetActive(true);
            }
            else if (item != null)
            {
                item.emit = true;
            }
        }

        foreach (ParticleSystem item in particles)
        {
            if (isIgnoreEmit)
            {
                item.gameObject.SetActive(true);
            }
            else
            {
                item.Play();
            }
        }

        // Lights that carry a FadeInOutLight are skipped inside OnFadeInOutLight.
        foreach (var item in lights)
        {
            OnFadeInOutLight(item, true);
        }

        foreach (var item in trails)
        {
            item.Activate();
        }

        foreach (var sr in sprites)
        {
            OnFadeInOutSprite(sr, true);
        }

        // OnTurnOnTimed runs one frame's length later and only clears isDoOn.
        Invoke("OnTurnOnTimed", Time.deltaTime);
    }

    public void OnActivate(float time)
    {
        this.time = time;
        OnActivate();
    }

    /// <summary>
    /// Before OnInit has run, nothing has been collected or stored, so the call does nothing.
    /// </summary>
    public void OnDisactivate()
    {
        if (!isInit)
        {
            return;
        }

        foreach (var item in oldParticles)
        {
            if (isIgnoreEmit && item != null)
            {
                item.gameObject.SetActive(false);
            }
            else if (item != null)
            {
                item.emit = false;
            }
        }

        foreach (var item in oldMeshParticles)
        {
            if (isIgnoreEmit && item != null)
            {
                item.gameObject.SetActive(false);
            }
            else if (item != null)
            {
                item.emit = false;
            }
        }

        foreach (ParticleSystem item in particles)
        {
            if (isIgnoreEmit)
            {
                item.gameObject.SetActive(false);
            }
            else
            {
                item.Stop();
            }
        }

        foreach (var item in lights)
        {
            OnFadeInOutLight(item, false);
        }

        foreach (var item in trails)
        {
            item.StopSmoothly(time);
        }

        foreach (var sr in sprites)
        {
            OnFadeInOutSprite(sr, false);
        }

        // Turn-off fires one frame's length before time ends. With time 1 and a 0.02 s frame it
        // runs at 0.98 s, while a fade-out lasting the full time is still at about 2% of its
        // start; with isIgnoreEmit the fade took 0.1 s and finished long before.
        Invoke("OnTurnOffTimed", time - Time.deltaTime);
    }

    public void OnDisactivate(float time)
    {
        this.time = time;
        OnDisactivate();
    }

    private void OnTurnOnOffLight(Light lt, bool isOn)
    {
        if (lt.GetComponent<FadeInOutLight>() != null) return;

        lt.gameObject.SetActive(false);

        Light newLight = Instantiate(lt);
        newLight.gameObject.SetActive(true);
        newLight.transform.SetParent(lt.transform.parent);
        newLight.transform.localPosition = lt.transform.localPosition;
        newLight.transform.rotation = lt.transform.rotation;
        newLight.transform.localScale = lt.transform.localScale;

        float fadeOutTime = isIgnoreEmit ? time * 0.1f : time;

        if (isOn)
        {
            LeanTween.value(gameObject, 0.0f, 1.0f, time * Time.deltaTime)
                .setLoopOnce().setEase(LeanTweenType.linear)
                .setOnUpdate((float f) =>
                {
                    newLight.intensity = lt.intensity * f;
                })
                .setOnComplete(obj =>
                {
                    Destroy(newLight);
                });
        }
        else
        {
            LeanTween.value(gameObject, 1.0f, 0.0f, fadeOutTime)
                .setLoopOnce().setEase(LeanTweenType.linear)
                .setOnUpdate((float f) =>
                {
                    newLight.intensity = lt.intensity * f;
                })
                .setOnComplete(obj =>
                {
                    Destroy(newLight);
                });
        }
    }

    private Dictionary<Light, float> m_LightIntensities = new Dictionary<Light, float>();
    /// <summary>
    /// Fades the light between zero and the intensity stored at init. The tween is registered on
    /// this object, so LeanTween.cancel in OnActivate stops it.
    /// </summary>
    private void OnFadeInOutLight(Light lt, bool isOn)
    {
        if (lt.GetComponent<FadeInOutLight>() != null) return;

        // isIgnoreEmit shortens the fade-out to a tenth of time, so time 2 gives 0.2 s.
        float fadeOutTime = isIgnoreEmit ? time * 0.1f : time;

        if (isOn)
        {
            // The fade-in lasts time multiplied by the frame delta, so with time 1 and a 0.016 s
            // frame it completes in about 0.016 s.
            LeanTween.value(gameObject, 0.0f, 1.0f, time * Time.deltaTime)
                .setLoopOnce().setEase(LeanTweenType.linear)
                .setOnUpdate((float f) =>
                {
                    lt.intensity = m_LightIntensities[lt] * f;
                })
                .setOnComplete(obj => { });
        }
        else
        {
            LeanTween.value(gameObject, 1.0f, 0.0f, fadeOutTime)
                .setLoopOnce().setEase(LeanTweenType.linear)
                .setOnUpdate((float f) =>
                {
                    lt.intensity = m_LightIntensities[lt] * f;
                })
                .setOnComplete(obj => { });
        }
    }

    private Dictionary<SpriteRenderer, Color> m_SpriteColors = new Dictionary<SpriteRenderer, Color>();
    private void OnFadeInOutSprite(SpriteRenderer sr, bool isOn)
    {
        // Multiplying the stored colour by f scales red, green, blue and alpha together, so the
        // sprite darkens as it turns transparent. A sprite must have been collected at init, or
        // the dictionary lookup has no entry.
        float fadeOutTime = isIgnoreEmit ? time * 0.1f : time;

        if (isOn)
        {
            LeanTween.value(gameObject, 0.0f, 1.0f, time * Time.deltaTime)
                .setLoopOnce().setEase(LeanTweenType.linear)
                .setOnUpdate((float f) =>
                {
                    sr.color = m_SpriteColors[sr] * f;
                })
                .setOnComplete(obj => { });
        }
        else
        {
            LeanTween.value(gameObject, 1.0f, 0.0f, fadeOutTime)
                .setLoopOnce().setEase(LeanTweenType.linear)
                .setOnUpdate((float f) =>
                {
                    sr.color = m_SpriteColors[sr] * f;
                })
                .setOnComplete(obj => { });
        }
    }
}
