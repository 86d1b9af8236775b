/*
 * Cross-fades the scene between theme assets by editing one set of cloned, shared materials that
 * every registered Themeable renders with. The first ApplyTheme call builds those clones and
 * places the sun, moon, weather and mountain caps at once. Later calls with a different theme name
 * start a coroutine that lerps the listed color properties, the sun and the moon toward the target
 * over ShiftDuration. Update advances to the next theme every ThemeChangeInterval while the world
 * character is alive. Themeables registered through AddThemeable get the shared materials
 * immediately, and mountain caps are also tracked so they can be toggled.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;

using WelmeVex.Components.World;
using WelmeVex.Data.Assets;
using WelmeVex.Helpers.Enums;

using UnityEngine;

#endregion

namespace WelmeVex.Components.Managers
{
    public class ThemeManager : BaseComponent
    {

        #region Properties

        /// <summary>
        /// Themes are cycled in list order. Index i of each theme's Materials array is lerped
        /// against index i of the others, so the mappings must be in the same order in every theme.
        /// </summary>
        public List<ThemeAsset> Themes;

        public GameObject Moon;
        public GameObject Sun;

        public float ShiftDuration;
        public float ThemeChangeInterval;

        public AudioSource RainSounds;
        public AudioSource ThunderSounds;

        /// <summary>
        /// Lists, per shader name, the color properties that a shift interpolates; every shader
        /// used by the shared materials needs an entry here.
        /// </summary>
        public List<ShaderProperties> ShaderProperties;
        #endregion

        #region Members

        protected float LastThemeChange;
        protected List<Components.World.Themeable> Themeables = new List<Components.World.Themeable>(20);
        protected List<Components.World.Themeable> MountainCaps = new List<Components.World.Themeable>(20);
        protected int CurrentThemeIndex;
        /// <summary>
        /// The theme being shown or shifted to; SharedTheme holds the live cloned materials, while
        /// CurrentTheme keeps the source asset that the next shift lerps from.
        /// </summary>
        protected ThemeAsset CurrentTheme;
        protected Coroutine ShiftThemeCoroutine;
        #endregion

        #region Accessors

        public static ThemeManager Instance { get; private set; }

        public ThemeAsset SharedTheme { get; protected set; }
        #endregion

        #region Methods

        protected override void Awake()
        {
            base.Awake();

            ThemeManager.Instance = this;
            // Random.Range with ints excludes its upper bound, so with a non-empty list this picks
            // an index from 0 to Count - 1.
            ApplyTheme(Mathf.Min(Random.Range(0, Themes.Count), Themes.Count - 1));
        }

        protected void Update()
        {
            // Cycling themes for dev
            if (Input.GetKeyUp(KeyCode.T))
            {
                NextTheme();
            }

            // Cycling themes
            if (Components.World.WorldManager.Instance.Character.CharacterState == CharacterState.Alive) {
                // Both this timer and the T key call NextTheme, which wraps around: with 4 themes,
                // index 3 moves to (3 + 1) % 4 = 0.
                if (Time.time > LastThemeChange + ThemeChangeInterval)
                {
                    LastThemeChange = Time.time;
                    NextTheme();
                }
            }
        }

        public void AddThemeable(Components.World.Themeable themeable)
        {
            this.Themeables.Add(themeable);
            // Needs SharedTheme, which Awake creates, so themeables must register after this
            // manager's Awake has run.
            this.ApplyCurrentTheme(themeable);
            this.ProcessTag(themeable);
        }

        public void ApplyCurrentTheme(Components.World.Themeable themeable)
        {
            ThemeMaterialMapping materials = this.SharedTheme.GetMaterials(themeable.ThemeKey);
            // Assigning the shared clones rather than copies means the later color edits in
            // DoShiftTheme reach this renderer without further calls.
            themeable.Renderer.sharedMaterials = materials.Materials;
        }

        public void ApplyTheme(int index)
        {
            this.CurrentThemeIndex = index;
            this.ApplyTheme(Themes[index]);
        }

        public void ApplyTheme(ThemeAsset theme)
        {
            if (this.SharedTheme == null)
            {
                this.InitializeSharedTheme(theme);
            }
            else if (this.SharedTheme.Name != theme.Name)
            {
                if (this.ShiftThemeCoroutine != null)
                {
                    // Stopping an unfinished shift leaves the sun and moon mid-way; the new shift
                    // reads their positions from the transforms, so they continue from there.
                    StopCoroutine(this.ShiftThemeCoroutine);
                }

                this.ShiftThemeCoroutine = StartCoroutine(DoShiftTheme(theme));
            }
        }

        public ThemeAsset GetTheme(string name)
        {
            for (int i = 0; i < Themes.Count; i++)
            {
                if (Themes[i].Name == name)
                {
                    return Themes[i];
                }
            }

            return null;
        }

        protected void ProcessTag(Components.World.Themeable themeable)
        {
            switch (themeable.Tag)
            {
                case ThemeableTag.MountainCap:
                    MountainCaps.Add(themeable);
                    themeable.gameObject.SetActive(CurrentTheme.MountainCaps);
                    break;
            }
        }

        protected void EnableMountainCaps(bool enabled)
        {
            for (int i = 0; i < MountainCaps.Count; i++)
            {
                MountainCaps[i].gameObject.SetActive(enabled);
            }
        }

        protected void NextTheme()
        {
            this.ApplyTheme((this.CurrentThemeIndex + 1) % Themes.Count);
        }

        protected void InitializeSharedTheme(ThemeAsset theme)
        {
            this.CurrentTheme = theme;
            this.SharedTheme = ScriptableObject.CreateInstance<ThemeAsset>();
            this.SharedTheme.Materials = new ThemeMaterialMapping[theme.Materials.Length];
            this.SharedTheme.Name = theme.Name;

            for (int i = 0; i < theme.Materials.Length; i++)
            {
                Material[] materials = theme.Materials[i].Materials;
                ThemeMaterialMapping clonedMaterials = new ThemeMaterialMapping()
                {
                    Key = theme.Materials[i].Key,
                    Materials = new Material[materials.Length]
                };

                for (int j = 0; j < materials.Length; j++)
                {
                    // new Material(source) copies the asset so lerping the clone never alters the
                    // theme asset. IndexOrDefault fills null slots with the nearest earlier
                    // material, e.g. slots [A, null] both clone A.
                    clonedMaterials.Materials[j] = new Material(this.IndexOrDefault(materials, j));
                    clonedMaterials.Materials[j].name = "Shared " + theme.Materials[i].Key + " " + j;
                }

                this.SharedTheme.Materials[i] = clonedMaterials;
            }

            SetWeather(theme);

            Moon.transform.localPosition = theme.MoonPosition;
            Sun.transform.localPosition = theme.SunPosition;
            Sun.transform.localScale = theme.SunScale;
            EnableMountainCaps(theme.MountainCaps);
        }

        protected IEnumerator DoShiftTheme(ThemeAsset theme)
        {
            float time = 0f;
            ThemeAsset currentTheme = CurrentTheme;
            CurrentTheme = theme;
            SharedTheme.Name = theme.Name;
            Vector3 moonPosition = Moon.transform.localPosition;
            Vector3 sunPosition = Sun.transform.localPosition;
            Vector3 sunScale = Sun.transform.localScale;
            // Caps stay visible for the whole shift if either the old or the new theme shows them;
            // the call after the loop settles them to the target theme.
            EnableMountainCaps(theme.MountainCaps || currentTheme.MountainCaps);
            SetWeather(theme);

            // time / ShiftDuration can pass 1 on the last frame, and Color.Lerp and Vector3.Lerp
            // clamp t, so that frame lands exactly on the target. E.g. ShiftDuration 2 and time
            // 2.01 give t 1.005, clamped to 1.
            while (time < ShiftDuration)
            {
                time += Time.deltaTime;

                // Shift materials
                for (int i = 0; i < theme.Materials.Length; i++)
                {
                    ThemeMaterialMapping currentMaterial = currentTheme.Materials[i];
                    ThemeMaterialMapping targetMaterial = theme.Materials[i];
                    ThemeMaterialMapping shared = this.SharedTheme.Materials[i];

                    // The first index of the mapping determines the shader to be used for lerping
                    for (int j = 0; j < shared.Materials.Length; j++)
                    {
                        // A null slot in either theme is read as its nearest earlier material, the
                        // same rule InitializeSharedTheme used when filling the clones.
                        Material from = this.IndexOrDefault(currentMaterial.Materials, j);
                        Material to = this.IndexOrDefault(targetMaterial.Materials, j);
                        Material sharedMat = shared.Materials[j];

                        ShaderProperties shaderProps = this.GetShaderProperties(sharedMat.shader.name);
                        
                        // Lerp the properties
                        List<string> props = shaderProps.Properties;
                        for (int k = 0; k < props.Count; k++)
                        {
                            string prop = props[k];

                            sharedMat.SetColor(prop, Color.Lerp(from.GetColor(prop), to.GetColor(prop), time / ShiftDuration));
                        }
                    }
                }

                Moon.transform.localPosition = Vector3.Lerp(moonPosition, theme.MoonPosition, time / ShiftDuration);

                Sun.transform.localPosition = Vector3.Lerp(sunPosition, theme.SunPosition, time / ShiftDuration);
                Sun.transform.localScale = Vector3.Lerp(sunScale, theme.SunScale, time / ShiftDuration);

                yield return null;
            }

            EnableMountainCaps(theme.MountainCaps);
        }

        protected IEnumerator FadeInAudio(AudioSource audio)
        {
            // Volume climbs by the frame time each frame, so a fade from 0 to 1 takes about one
            // second of scaled time. FadeOutAudio mirrors this down to 0.
            while (audio.volume < 1)
            {
                audio.volume += Time.deltaTime;
                yield return null;
            }
        }

        protected IEnumerator FadeOutAudio(AudioSource audio)
        {
            while (audio.volume > 0)
            {
                audio.volume -= Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Example: for [A, null, null] and index 2 the scan checks index 1, then index 0, and
        /// returns A; if the slot and every earlier slot are null, the result is null.
        /// </summary>
        protected Material IndexOrDefault(Material[] materials, int index)
        {
            // If material is not defined for a given index, assign the latest index assigned material
            Material value = materials[index];
            if (value == null)
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    if (materials[i] != null)
                    {
                        return materials[i];
                    }
                }
            }
            return value;
        }

        protected ShaderProperties GetShaderProperties(string name)
        {
            for (int i = 0; i < ShaderProperties.Count; i++)
            {
                if (ShaderProperties[i].Name == name)
                {
                    return ShaderProperties[i];
                }
            }
            return null;
        }

        protected void SetWeather(ThemeAsset theme)
        {
            if (theme.Rain)
            {
                // The isPlaying check keeps a running rain effect, and its sound fade, from
                // restarting when consecutive themes both have rain.
                if (!WorldManager.Instance.RainParticles.Particles.isPlaying)
                {
                    WorldManager.Instance.RainParticles.Particles.Play();
                    StartCoroutine(FadeInAudio(RainSounds));
                }
            }
            else
            {
                WorldManager.Instance.RainParticles.Particles.Stop();
                StartCoroutine(FadeOutAudio(RainSounds));
            }

            if (theme.Snow)
            {
                if (!WorldManager.Instance.SnowParticles.Particles.isPlaying)
                {
                    WorldManager.Instance.SnowParticles.Particles.Play();
                }
            }
            else
            {
                WorldManager.Instance.SnowParticles.Particles.Stop();
            }

            // Unlike rain, lightning has no running check, so each theme with lightning starts
            // another thunder fade-in.
            if (theme.Lightning)
            {
                WorldManager.Instance.Lightning.SetEnabled(true);
                StartCoroutine(FadeInAudio(ThunderSounds));
            }
            else
            {
                WorldManager.Instance.Lightning.SetEnabled(false);
                StartCoroutine(FadeOutAudio(ThunderSounds));
            }
        }
        #endregion
    }
}
