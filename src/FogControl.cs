/*
 * Controls the scene-wide fog in RenderSettings, either from a trigger volume or from the player's
 * distance, and acts only while isOpen is set. In Continuous mode, Update polls about every 0.2
 * seconds and scales density by how close the player is to this object. The trigger types do one
 * of two things: they fade fog in or out through LeanTween and then remove their collider, or they
 * switch other FogControl instances on or off. Every instance writes the same global fog settings,
 * so whichever instance writes last decides the fog.
 */
using UnityEngine;
using System;

public class FogControl : MonoBehaviour
{
    public bool isOpen = false;
    public MyFogControlType Type;
    public float Density;
    public Color FogColor;
    public FogMode FogMode;
    public float Dis;
    public float FadeTimr;
    public FogControl[] FogControls;
    /// <summary>
    /// Counts down only while isOpen is true, so starting at 10 delays the first distance check by
    /// about ten seconds of open time.
    /// </summary>
    private float m_timer = 10;
    private BoxCollider m_trigger;

    void Start()
    {
        m_trigger = GetComponent<BoxCollider>();
    }

    void Update()
    {
        if (!isOpen)
        {
            return;
        }
        if (m_timer < 0)
        {
            if (Type == MyFogControlType.Continuous)
            {
                if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player != null)
                {
                    float distance = Vector3.Distance(MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player.transform.position, this.transform.position);
                    if (distance <= Dis)
                    {
                        // When fog is off, it is first switched on at density 0, and the scaled
                        // density is applied on the next 0.2 second tick.
                        if (!RenderSettings.fog)
                        {
                            RenderSettings.fogDensity = 0;
                            RenderSettings.fogMode = FogMode;
                            RenderSettings.fogColor = FogColor;
                            RenderSettings.fog = true;
                        }
                        else
                        {
                            // Density falls linearly from full Density at this object's position
                            // to 0 at distance Dis. With Dis 20, distance 5 and Density 0.8, the
                            // result is 0.8 * 15 / 20 = 0.6.
                            RenderSettings.fogDensity = Density * ((Dis - distance) / Dis);
                        }
                    }
                    else
                    {
                        if (RenderSettings.fog)
                        {
                            RenderSettings.fog = false;
                        }
                    }
                }
            }
            // Reset after every check, so the distance test runs about five times a second rather
            // than every frame.
            m_timer = 0.2f;
        }
        else
        {
            m_timer -= Time.deltaTime;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (!isOpen)
        {
            return;
        }
        if (col.CompareTag("Player"))
        {
            switch (Type)
            {
                case MyFogControlType.FogFadeIn:
                    {
                        SetFog(true);
                        // Removing the trigger collider makes a fade in or fade out fire at most
                        // once for this object.
                        Destroy(m_trigger);
                        break;
                    }
                case MyFogControlType.FogFadeOut:
                    {
                        SetFog(false);
                        Destroy(m_trigger);
                        break;
                    }
                case MyFogControlType.CloseOtherFog:
                    {
                        // Null slots in FogControls are skipped; the other instances only have
                        // their isOpen flag changed.
                        for (int i = 0; i < FogControls.Length; i++)
                        {
                            if (FogControls[i] != null)
                            {
                                FogControls[i].isOpen = false;
                            }
                        }
                        break;
                    }
                case MyFogControlType.OpenOtherFog:
                    {
                        for (int i = 0; i < FogControls.Length; i++)
                        {
                            if (FogControls[i] != null)
                            {
                                FogControls[i].isOpen = true;
                            }
                        }
                        break;
                    }
            }
        }
    }

    private void SetFog(bool isOn)
    {
        RenderSettings.fogMode = FogMode;
        RenderSettings.fogColor = FogColor;
        if (isOn)
        {
            RenderSettings.fog = true;
            // Fade in always starts from 0, whatever the current density is.
            LeanTween.value(this.gameObject, 0, Density, FadeTimr).setOnUpdate((float obj) =>
            {
                RenderSettings.fogDensity = obj;
            });
        }
        else
        {
            // Fade out starts from the current density, and fog is switched off only when the
            // tween completes.
            LeanTween.value(this.gameObject, RenderSettings.fogDensity, 0, FadeTimr).setOnUpdate((float obj) =>
            {
                RenderSettings.fogDensity = obj;
            }).setOnComplete(() =>
            {
                RenderSettings.fog = false;
            });
        }
    }
}
