/*
 * Holds the player's appearance and render settings in a singleton that survives scene loads:
 * gender, a palette glow color index, and the black guard, secret color and stealth modes, which
 * exclude each other. Each setter returns whether anything changed and pushes the resulting color
 * into every player material's _GlowColor. ToMask and FromMask pack gender, color index and render
 * mode into one int using the bit layout in the header comment. QualitySettings maps the render
 * mode to a Unity quality level and notifies registered listeners.
 */
using UnityEngine;

/*
 * 10 bits
 * 
 * 0 - 0 for female, 1 for male
 * 1 - 7 for color
 * 8 - 9 for render mode
 */
public class CustomizationMgr : MonoBehaviour {

    public enum Gender {
        Male = 0x00,
        Female = 0x01
    }

    public enum RenderMode {
        Normal, Light, HD
    }

    public const string JsonKey = "cm";
    private const int GenderBitIndex = 0;
    private const int ColorPackStartIndex = 1;
    private const int ColorPackEndIndex = 7;
    private const int RenderPackStartIndex = 8;
    private const int RenderPackEndIndex = 9;

    public Color[] palette;
    public Color blackGuardColor;
    public Color secretColor;
    public Material[] playerMaterials;

    public int glowColor;
    public Gender gender;
    public bool isBlackGuard;
    public bool usingSecretColor;
    public bool stealth;
    public int trackChoice;
    public Material[] grounds;
    public int defaultGroundTiling = 50;
    public RenderMode renderMode = RenderMode.HD;

    public System.Action<RenderMode> onRenderModeChange;

    private static CustomizationMgr cInst;

    public static CustomizationMgr Inst {
        get { return cInst; }
    }

    public Color GlowColor {
        get {
            // Precedence: the black guard color first, then black for stealth, then the secret
            // color, and only then the palette entry.
            return isBlackGuard ? blackGuardColor : (stealth ? Color.black : (usingSecretColor ? secretColor : palette[glowColor]));
        }
    }

    public int SelectedColor {
        get { return glowColor; }
    }

    public int TrackChoice {
        get { return trackChoice; }
    }

    public RenderMode CurrentRenderMode {
        get { return renderMode; }
    }

    /// <summary>
    /// Bit 0 is true for Male, bits 1-7 hold the palette index and bits 8-9 the render mode, as set
    /// by the constants above.
    /// </summary>
    public int ToMask {
        get {
            BitMask32 mask = BitMask32.Empty;
            mask.SetBit(GenderBitIndex, gender == Gender.Male);
            mask.Pack(ColorPackStartIndex, ColorPackEndIndex, glowColor);
            mask.Pack(RenderPackStartIndex, RenderPackEndIndex, (int) renderMode);
            return mask.mask;
        }
    }

    /// <summary>
    /// Applies through SetGlowColor and QualitySettings rather than assigning fields, so the index
    /// is clamped, stealth and secret color are cleared, materials update and listeners fire on a
    /// mode change.
    /// </summary>
    public void FromMask(int mask) {
        BitMask32 bitMask = BitMask32.Empty;
        bitMask.mask = mask;
        gender = bitMask.GetBit(GenderBitIndex) == true ? Gender.Male : Gender.Female;
        SetGlowColor(bitMask.Unpack(ColorPackStartIndex, ColorPackEndIndex));
        QualitySettings((RenderMode) bitMask.Unpack(RenderPackStartIndex, RenderPackEndIndex));
    }

    /// <summary>
    /// Turning black guard on clears secret color and stealth; when the flag already matches, it
    /// returns false without touching materials.
    /// </summary>
    public bool EnableBlackGuard(bool flag) {
        if (isBlackGuard != flag) {
            isBlackGuard = flag;

            if (isBlackGuard) {
                usingSecretColor = false;
                stealth = false;
            }

            SetMaterialColor(GlowColor);
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Turning the secret color on first switches off black guard and stealth, and either switch
    /// counts as a change. Turning it off calls neither, so EnableStealth(false) here cannot call
    /// back into this method.
    /// </summary>
    public bool EnableSecretColor(bool flag) {
        bool stopBlackGuard = flag ? EnableBlackGuard(false) : false;
        bool stopStealth = flag ? EnableStealth(false) : false;

        if (stopBlackGuard || stopStealth || usingSecretColor != flag) {
            usingSecretColor = flag;
            stealth = false;
            SetMaterialColor(GlowColor);
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Follows the same pattern as EnableSecretColor; with flag false it calls neither method,
    /// which keeps the two from recursing.
    /// </summary>
    public bool EnableStealth(bool flag) {
        bool stopBlackGuard = flag ? EnableBlackGuard(false) : false;
        bool stopSecretColor = flag ? EnableSecretColor(false) : false;

        if (stopBlackGuard || stopSecretColor || stealth != flag) {
            stealth = flag;
            SetMaterialColor(GlowColor);
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Setting the gender also drops black guard mode, and that alone counts as a change even when
    /// the gender is the same.
    /// </summary>
    public bool SetGender(Gender gender) {
        if (EnableBlackGuard(false) || this.gender != gender) {
            this.gender = gender;
            return true;
        }
        else {
            return false;
        }
    }

    public bool SetGlowColor(int paletteIndex) {
        // Clamps the index into the palette: with 8 colors, 12 becomes 7 and -3 becomes 0.
        paletteIndex = paletteIndex < 0 ? 0 : (paletteIndex >= palette.Length ? palette.Length - 1 : paletteIndex);

        // Stealth and secret color are cleared so that the palette color is what shows.
        bool stopStealthColor = EnableStealth(false);
        bool stopSecretColor = EnableSecretColor(false);

        if (stopStealthColor || stopSecretColor || glowColor != paletteIndex) {
            glowColor = paletteIndex;
            usingSecretColor = false;
            SetMaterialColor(palette[glowColor]);
            return true;
        }
        else {
            return false;
        }
    }

    private void SetMaterialColor(Color c) {
        foreach (Material mat in playerMaterials) {
            mat.SetColor("_GlowColor", c);
        }
    }

    /// <summary>
    /// Any string other than "Male" selects Female.
    /// </summary>
    public void SetGender(string gender) {
        if (gender == "Male") {
            this.gender = Gender.Male;
        }
        else {
            this.gender = Gender.Female;
        }
    }

    /// <summary>
    /// Returns early when the mode is unchanged, so listeners hear only real changes. HD and Normal
    /// both select QualityLevel.Good, and Light selects Fastest.
    /// </summary>
    public void QualitySettings(RenderMode mode) {
        if (mode == renderMode) {
            return;
        }

        renderMode = mode;

        switch (mode) {
            case RenderMode.HD:
                UnityEngine.QualitySettings.currentLevel = QualityLevel.Good;
                break;
            case RenderMode.Normal:
                UnityEngine.QualitySettings.currentLevel = QualityLevel.Good;
                break;
            case RenderMode.Light:
                UnityEngine.QualitySettings.currentLevel = QualityLevel.Fastest;
                break;
        }

        if (onRenderModeChange != null) {
            onRenderModeChange(renderMode);
        }
    }

    public void AddRenderModeListener(System.Action<RenderMode> callback) {
        onRenderModeChange += callback;
    }

    public void RemoveRenderModeListener(System.Action<RenderMode> callback) {
        onRenderModeChange -= callback;
    }

    public void SetTrackChoice(int choice) {
        trackChoice = choice;
    }

    private void OnEnable() {
        cInst = this;
    }

    private void Start() {
        DontDestroyOnLoad(this);
        SetMaterialColor(isBlackGuard ? blackGuardColor : palette[glowColor]);

        //Default ground tiling
        foreach (Material ground in grounds) {
            ground.mainTextureScale = new Vector2(defaultGroundTiling, defaultGroundTiling);
        }
    }
}
