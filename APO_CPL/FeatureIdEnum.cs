/*
 * Groups uint-backed enumerations that name numeric codes: a stream direction, extra stream
 * functions, jack and topology unit types, two sets of single-bit DSP feature values, and a set of
 * message codes. The uint base lets each value be cast to and from an unsigned 32-bit field with
 * its bits unchanged.
 */
namespace APO_CPL
{
    /// <summary>
    /// OutputStream is 0, which is also default(FeatureDataFlow), so an unset field of this type
    /// reads as output.
    /// </summary>
    public enum FeatureDataFlow : uint
    {
        OutputStream = 0x0,
        InputStream = 0x1
    }

    /// <summary>
    /// Neither member is zero, so the default value 0 matches no named member here.
    /// </summary>
    public enum FeatureExtraStreamFunc : uint
    {
        XEAR_3D_EX = 0x1,
        ASIO_2_2 = 0x2
    }

    /// <summary>
    /// Codes run from 0x0 to 0x10 with no gaps; TOPOFTERMINALTYPEENUM, 0x11 or 17, is one past the
    /// last, so a code is in range when it is below it.
    /// </summary>
    public enum FeatureJack : uint
    {
        Terminal_Stream = 0x0000,
        Terminal_Speaker = 0x0001,
        Terminal_Headphone = 0x0002,
        Terminal_SPDIF = 0x0003,
        Terminal_HDMI = 0x0004,
        Terminal_DisplayPort = 0x0005,

        Terminal_Line = 0x0006,
        Terminal_Microphone = 0x0007,
        Terminal_Aux = 0x0008,
        Terminal_CD = 0x0009,
        Terminal_Video = 0x000A,
        Terminal_FrontMicrophone = 0x000B,
        Terminal_Telephone = 0x000C,
        Terminal_HandSet = 0x000D,
        Terminal_Speakerphone = 0x000E,
        Terminal_StereoMix = 0x000F,
        Terminal_FrontHeadphone = 0x0010,
        TOPOFTERMINALTYPEENUM = 0x0011
    }

    /// <summary>
    /// Each member is its own bit, so several combine with OR (FLEXBASS | SMART_VOLUME = 0x18) and
    /// are tested with AND.
    /// </summary>
    public enum FeatureSupportDSP0 : uint
    {
        VIRTUAL_SPEAKER_SHIFER = 0x1,
        ENVIRONMENT_EFFECT = 0x2,
        PLAYBACK_EQUALIZER = 0x4,

        FLEXBASS = 0x8,
        SMART_VOLUME = 0x10,
        SURROUND_HEADPHONE = 0x20,

        SURROUND_SPEAKER = 0x40, //sound 3D
        SURROUND_MAX = 0x80,
        SOUND_EXPANDER = 0x100,

        NOISE_REDUCTION_MONO = 0x200,

        BEAM_FORMING = 0x400,
        AEC = 0x800,//acoustic echo cancellation
        ENC = 0x1000, //environmental noise cancellation
        PITCH_SHIFTER = 0x2000,
        VOCAL_FADING = 0x4000,

        SINGING_ECHO = 0x8000,
        STEREO_MIX = 0x10000,
        MAGIC_VOICE = 0x20000,
        VOICE_CLARITY = 0x40000,

        VIRTUAL_BASS = 0x80000,
        ADAPTIVE_VOLUME = 0x100000,
        AUDIO_BRILLIANT = 0x200000,
    }

    /// <summary>
    /// Codes 0x0 to 0xd are contiguous, so TOPOFTOPOUNITENUM = 0xe equals the count of real units,
    /// 14.
    /// </summary>
    public enum FeatureTerminalUnit : uint
    {
        InputTerminalUnit = 0x0,
        OutputTerminalUnit = 0x1,
        MuteControlUnit = 0x2,
        VolumeUnit = 0x3,
        SelectorUnit = 0x4,
        MixerUnit = 0x5,
        AgcUnit = 0x6,
        LoundnessUnit = 0x7,
        GainPadControlUnit = 0x8,
        BassControlUnit = 0x9,
        MidControlUnit = 0xa,
        TrebleControlUnit = 0xb,
        OnOffUnit = 0xc,
        LongValueUnit = 0xd,
        TOPOFTOPOUNITENUM = 0xe
    }

    public enum FeatureThirdPartyDSP0 : uint
    {
        DOLBY_DIGITAL_LIVE = 0x1,
        DOLBY_VIRTUAL_SPEAKER = 0x2,
        DOLBY_HEADPHONE = 0x4,
        DOLBY_PROLOGIC_IIX = 0x8,
        DOLBY_DMS = 0x10,
        DOLBY_PCEEV4 = 0x20,
        DTS_CONNECT = 0x40,
        DTS_ULTRAPC = 0x80
    }

    /// <summary>
    /// The first four values are single bits, but 0x65 to 0x6C are plain codes whose bits overlap
    /// them (0x65 includes 0x40 and 0x1), so these values need equality tests rather than masks.
    /// </summary>
    public enum FunctionMsg : uint
    {
        HID_OBVETRA_VOLUMEUP = 0x1,
        HID_OBVETRA_VOLUMEDOWN = 0x2,
        HID_OBVETRA_RECORD_MUTE = 0x80,
        HID_OBVETRA_PLAYBACK_MUTE = 0x40,
        Enable_PLIIX_LFX = 0x65, //dh_speaker
        DHDVS_USEDH_1 = 0x66,
        DHDVS_USEDH_0 = 0x67,
        Enable_NEOPC_LFX = 0x68,
        Enable_CONLAB_HPSPK_LFX = 0x69,
        Enable_AEC_LFX = 0x6A,
        Enable_MICARRAY_LFX = 0x6B,
        Enable_ENC_LFX = 0x6C
    }
}
