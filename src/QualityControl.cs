/*
 * Adjusts rendering quality during a match by checking the smoothed frame rate once a second.
 * After four checks in a row below 20 fps it steps down one preset, and after four above 40 it
 * steps up one. The index of the active preset is saved to "qualitySetting" and restored, within
 * range, on the next Awake.
 */
using UnityEngine;

public class QualityControl : MonoBehaviour
{
    [System.Serializable]
    public class QualityPreset
    {
        public string name;
        public bool lowQualityCanopies;
        public bool lowQualityShaders;
        public bool noShadows;
    }

    /// <summary>
    /// Ordered from cheapest at index 0 to richest at the last index; LowerQuality moves toward
    /// index 0.
    /// </summary>
    [SerializeField]
    QualityPreset[] qualityPresets;

    QualityPreset currentQuality;

    /// <summary>
    /// For example, at a steady 15 fps, four one-second checks below 20 trigger LowerQuality after
    /// about four seconds.
    /// </summary>
    const int perfCountLimit = 4;
    const float fpsLowerLimit = 20, fpsUpperLimit = 40;
    const float perfCheckPeriod = 1;

    const float perfCheckSpinUp = 1;
    float spinUpTime;

    float avgFps, nextPerfCheckTime;
    int badPerfCount, goodPerfCount;

    private void Awake()
    {
        // Defaults to the last (richest) preset. A stored value out of range is clamped: 7 with
        // three presets becomes 2, and -1 becomes 0.
        int setting = PlayerPrefs.GetInt("qualitySetting", qualityPresets.Length - 1);
        if (setting <= 0)
        {
            setting = 0;
        }
        else if (setting >= qualityPresets.Length)
        {
            setting = qualityPresets.Length - 1;
        }
        ApplyPreset(qualityPresets[setting]);
    }

    private void Update()
    {
        // Outside a match or in AR mode, both counters reset and the spin-up delay restarts, so
        // streaks never carry over between matches.
        if (!MatchManager.InGame() || ArMatchManager.inArMode)
        {
            badPerfCount = goodPerfCount = 0;
            spinUpTime = perfCheckSpinUp;
            return;
        }

        if (spinUpTime > 0)
        {
            spinUpTime -= Time.deltaTime;
            return;
        }

        if (Time.time < nextPerfCheckTime)
        {
            return;
        }

        // Avoid division by zero
        if (Time.smoothDeltaTime > 0)
        {
            // For example, a smoothDeltaTime of 0.05 gives exactly 20 fps, which is inside the
            // band and resets both counters.
            avgFps = 1f/Time.smoothDeltaTime;
        }
        else
        {
            return;
        }

        if (avgFps < fpsLowerLimit)
        {
            ++badPerfCount;
            goodPerfCount = 0;
        }
        else if (avgFps > fpsUpperLimit)
        {
            ++goodPerfCount;
            badPerfCount = 0;
        }
        else
        {
            // A reading inside the band resets both counters, so only consecutive bad or good
            // checks count.
            badPerfCount = goodPerfCount = 0;
        }

        if (badPerfCount >= perfCountLimit)
        {
            LowerQuality();
            badPerfCount = goodPerfCount = 0;
        }
        else if (goodPerfCount >= perfCountLimit)
        {
            RaiseQuality();
            badPerfCount = goodPerfCount = 0;
        }

        nextPerfCheckTime = Time.time + perfCheckPeriod;
    }

    /// <summary>
    /// Has no break, but the loop cannot step down twice: the new preset sits at i-1, behind the
    /// loop. At index 0 nothing changes.
    /// </summary>
    void LowerQuality()
    {
        for (int i=0; i<qualityPresets.Length; ++i)
        {
            if (currentQuality == qualityPresets[i] && i > 0)
            {
                ApplyPreset(qualityPresets[i-1]);
            }
        }
        // Waits five periods before the next check, so the new preset is measured only after it
        // settles.
        nextPerfCheckTime = Time.time + perfCheckPeriod * 5;
    }

    void RaiseQuality()
    {
        for (int i=0; i<qualityPresets.Length; ++i)
        {
            if (currentQuality == qualityPresets[i] && i < qualityPresets.Length - 1)
            {
                ApplyPreset(qualityPresets[i+1]);
                break;
            }
        }
        nextPerfCheckTime = Time.time + perfCheckPeriod * 5;
    }

    /// <summary>
    /// Sets canopy detail, turns shadows off or to hard-only, and sets the shader LOD cap to 125 or
    /// 200. It then saves the index of the preset.
    /// </summary>
    void ApplyPreset(QualityPreset preset)
    {
        Util.LogFormat("APPLYING QUALITY PRESET '{0}'", preset.name);
        PerformanceCutoffObject.useLowQualityObjects = preset.lowQualityCanopies;

        QualitySettings.shadows = preset.noShadows ? ShadowQuality.Disable : ShadowQuality.HardOnly;
        Shader.globalMaximumLOD = preset.lowQualityShaders ? 125 : 200;
        currentQuality = preset;

        for (int i=0; i<qualityPresets.Length; ++i)
        {
            if (currentQuality == qualityPresets[i])
            {
                PlayerPrefs.SetInt("qualitySetting", i);
            }
        }
    }
}
