/*
 * Stand-in for the sound card driver's configuration library (conf\vista\osConfLib.dll), for running the
 * program without the device. The driver and its library cannot be had; this one answers ConfLibary
 * (APO_CPL/ConfLibary.cs) from its own state:
 *   - one USB sound device, VID_0B05&PID_17B1 (so it passes App's vendor/product filter), with five active
 *     endpoints: speakers, headphone and S/PDIF out, mic and line in;
 *   - PropertyControl keeps what the program writes, per endpoint, property and channel, and reads it back
 *     as text; a property never written answers failure, so the program's own defaults apply; the device's
 *     facts (names, versions, volume range, the line in's monitor volume range, formats, channels) are
 *     answered from the tables below, and it starts with its own format, mic boost and volume (VolumeControl
 *     is the VolumeScalarControl of the same channel in dB);
 *   - a write that changes a kept value calls the callback, so the pages follow (App.UIUpdate): volume and
 *     mute with (ComponentType 0, EventId 0) as a mixer change, the format with (7, 0x100), any other value
 *     with (7, 128); making another endpoint the default device calls it with (0, 64); writing the value
 *     already kept calls nothing;
 *   - test sounds play no audio: a WAV file "plays" for its length, then the completion callback comes;
 *     while one plays on the speakers with SpectrumControl on, the spectrum follows the speakers' master
 *     volume and mute, else it is silence;
 *   - GPIO starts for the device's own vendor and product ids only, and it has no buttons.
 * Built with Debian's i686-w64-mingw32-gcc (package gcc-mingw-w64-i686) by APO_CPL.csproj; every export is
 * __stdcall, undecorated through osConfLib.def.
 */
#include <windows.h>
#include <string.h>
#include <wchar.h>

/* DEVICEINFO.cs: one endpoint, passed by value to PropertyControl and PlayTestSound */
typedef struct
{
    WCHAR DeviceId[260];
    int   DataFlow;                 /* EDataFlow: 0 render, 1 capture */
    int   JackType;                 /* FormFactor */
    UINT  DeviceState;              /* DEVICESTATE: 1 active */
    WCHAR ExtraInfo[260];
    int   id;
} DEVICEINFO;
_Static_assert(sizeof(DEVICEINFO) == 1056, "DEVICEINFO must match DEVICEINFO.cs");

typedef void (__stdcall *REGCALLBACKROUTINE)(int Type, int Id, int ComponentType, UINT EventId);
typedef void (__stdcall *GPIOCALLBACK)(void *pHidObj, DWORD dw);

#define VENDOR_ID           L"0B05"
#define PRODUCT_ID          L"17B1"
#define DEVICE_ID           L"USB\\VID_" VENDOR_ID L"&PID_" PRODUCT_ID L"&MI_00\\7&1A2B3C&0&0000"
#define DEVICE_STATE_ACTIVE 1
#define ANY_ENDPOINT        (-1)
#define VOL_MIN_DB          (-60.0f)
#define VOL_MAX_DB          (0.0f)
#define VOL_STEP_DB         (0.5f)
#define SILENCE             (-6291456)      /* a spectrum band with no sound */
#define SPECTRUM_BANDS      10
#define CB_COMPONENTTYPE_VOLUMEANDMUTE      0
#define CB_COMPONENTTYPE_SYSTEM_MONITOR     7
#define CB_COMPONENTTYPE_PLAYWAVE_COMPLETE  8
#define CB_EVENT_DEFAULT                    0
#define CB_EVENT_DEFAULT_DEVICE             64
#define CB_EVENT_DEVICE_PROPERTY            128
#define CB_EVENT_DEVICE_FORMAT              0x100
#define MAX_VALUES          1024
#define MAX_NAME            48
#define TEXT_SIZE           512             /* WCHARs in ConfLibary's 1024-byte read buffer */

/* the device's endpoints, in the order GetDeviceById hands them out per data flow */
enum { EP_SPEAKERS, EP_HEADPHONE, EP_SPDIFOUT, EP_MIC, EP_LINEIN, EP_COUNT };

static const struct
{
    int DataFlow;
    int JackType;
    int Channels;                   /* its most channels, and the count it starts with */
    const WCHAR *FriendlyName;
} g_endpoints[EP_COUNT] =
{
    { 0, 1, 8, L"Speakers" },
    { 0, 7, 2, L"Headphones" },
    { 0, 4, 2, L"SPDIF Out" },
    { 1, 2, 2, L"Microphone" },
    { 1, 3, 2, L"Line In" },
};

/* read-only facts of the device: Text, or else Number */
static const struct
{
    const WCHAR *Name;
    int Endpoint;
    int Channel;
    const WCHAR *Text;
    float Number;
} g_facts[] =
{
    { L"GetAudioCodecName", ANY_ENDPOINT, 0, L"USB Audio Device (osConfLib stand-in)", 0 },
    { L"GetDriverVer",      ANY_ENDPOINT, 0, L"1.0.0.0", 0 },
    { L"GetFirmwareVer",    ANY_ENDPOINT, 0, L"1.0.0.0", 0 },
    { L"GetSupportFeature", ANY_ENDPOINT, 0, L"192575,0,0,0,0,0,0,0", 0 },   /* DSP0 0x2F03F: all the effects the pages ask for */
    { L"GetMaxVol",         ANY_ENDPOINT, 0, NULL, VOL_MAX_DB },
    { L"GetMinVol",         ANY_ENDPOINT, 0, NULL, VOL_MIN_DB },
    { L"GetVolStep",        ANY_ENDPOINT, 0, NULL, VOL_STEP_DB },
    { L"GetAAMaxVol",       EP_LINEIN,    0, NULL, VOL_MAX_DB },     /* the monitor volume: the line in's only */
    { L"GetAAMinVol",       EP_LINEIN,    0, NULL, VOL_MIN_DB },
    { L"GetAAVolStep",      EP_LINEIN,    0, NULL, VOL_STEP_DB },
    { L"BoostControl",      EP_MIC,       1, NULL, 30.0f },      /* max, min, step of the mic boost */
    { L"BoostControl",      EP_MIC,       2, NULL, 0.0f },
    { L"BoostControl",      EP_MIC,       3, NULL, 10.0f },
};

static const UINT g_sampleRates[] = { 44100, 48000, 88200, 96000, 176400, 192000 };

/* what the program wrote (and the device's starting format), per endpoint, property and channel */
static struct
{
    int Endpoint;
    int Channel;
    WCHAR Name[MAX_NAME];
    union { int i; float f; } Value;
} g_values[MAX_VALUES];
static int g_valueCount;

static int g_list[2][EP_COUNT];         /* endpoints per data flow, made by CreateDeviceList */
static int g_listCount[2];
static int g_default[2];                /* default endpoint per data flow */
static REGCALLBACKROUTINE g_callBack;
static volatile LONG g_playing;         /* number of the test sound playing, 0 when none */
static LONG g_sounds;
static int g_playingEp;                 /* the endpoint it plays on */
static DWORD g_playingMs;               /* and its length */

enum { T_INT, T_SHORT, T_FLOAT };

/* the types the callers read and write; the float ones are per channel */
static int TypeOf(const WCHAR *name)
{
    if (!wcscmp(name, L"DevBitDepthControl") || !wcscmp(name, L"DevChannelNumControl"))
        return T_SHORT;
    if (!wcscmp(name, L"VolumeControl") || !wcscmp(name, L"VolumeScalarControl")
        || !wcscmp(name, L"AAVolumeControl") || !wcscmp(name, L"BoostControl"))
        return T_FLOAT;
    return T_INT;
}

static int IsFormat(const WCHAR *name)
{
    return !wcscmp(name, L"DevSampleRateControl") || !wcscmp(name, L"DevBitDepthControl")
        || !wcscmp(name, L"DevChannelNumControl");
}

static int FindEndpoint(const DEVICEINFO *dev)
{
    int i;
    for (i = 0; i < EP_COUNT; i++)
    {
        if (g_endpoints[i].DataFlow == dev->DataFlow && g_endpoints[i].JackType == dev->JackType
            && _wcsicmp(dev->DeviceId, DEVICE_ID) == 0)
            return i;
    }
    return -1;
}

static int FindValue(int ep, const WCHAR *name, int channel, int create)
{
    int i;
    for (i = 0; i < g_valueCount; i++)
    {
        if (g_values[i].Endpoint == ep && g_values[i].Channel == channel && !wcscmp(g_values[i].Name, name))
            return i;
    }
    if (!create || g_valueCount == MAX_VALUES || wcslen(name) >= MAX_NAME)
        return -1;
    g_values[i].Endpoint = ep;
    g_values[i].Channel = channel;
    wcscpy(g_values[i].Name, name);
    return g_valueCount++;
}

static void Notify(int componentType, UINT eventId)
{
    REGCALLBACKROUTINE callBack = g_callBack;
    if (callBack)
        callBack(0, 0, componentType, eventId);
}

static int IsSupportFormat(int ep, const BYTE *extra)
{
    USHORT channels = *(const USHORT *)extra;
    USHORT bits = *(const USHORT *)(extra + 2);
    UINT rate = *(const UINT *)(extra + 4);
    int i;
    if (channels < 1 || channels > g_endpoints[ep].Channels || (bits != 16 && bits != 24))
        return 0;
    for (i = 0; i < (int)(sizeof g_sampleRates / sizeof g_sampleRates[0]); i++)
    {
        if (g_sampleRates[i] == rate)
            return 1;
    }
    return 0;
}

/* each spectrum band: silence unless a test sound plays on the speakers with SpectrumControl on; then the
   speakers' master volume, linear from SILENCE (0.0, or muted) to 0 (1.0) */
static int SpectrumLevel(void)
{
    int on = FindValue(EP_SPEAKERS, L"SpectrumControl", 0, 0);
    int volume = FindValue(EP_SPEAKERS, L"VolumeScalarControl", -1, 0);
    int mute = FindValue(EP_SPEAKERS, L"MuteControl", 0, 0);
    if (!g_playing || g_playingEp != EP_SPEAKERS || on < 0 || !g_values[on].Value.i || volume < 0
        || (mute >= 0 && g_values[mute].Value.i))
        return SILENCE;
    return (int)(SILENCE * (1.0f - g_values[volume].Value.f));
}

/* a fact of the device as text; non-zero when it has none of that name */
static int ReadFact(int ep, const WCHAR *name, int channel, const BYTE *extra, WCHAR *text)
{
    DWORD size = TEXT_SIZE * sizeof(WCHAR);
    int i, n, level;
    if (!wcscmp(name, L"GetDeviceFriendlyName"))
        wcscpy(text, g_endpoints[ep].FriendlyName);
    else if (!wcscmp(name, L"DefaultDeviceControl"))
        swprintf(text, TEXT_SIZE, L"%d", g_default[g_endpoints[ep].DataFlow] == ep);
    else if (!wcscmp(name, L"IsSupportFormat"))
        swprintf(text, TEXT_SIZE, L"%d", IsSupportFormat(ep, extra));
    else if (!wcscmp(name, L"GetSpectrumData"))
    {
        level = SpectrumLevel();        /* the same level in every band */
        for (i = 0, n = 0; i < SPECTRUM_BANDS; i++)
            n += swprintf(text + n, TEXT_SIZE - n, i ? L",%d" : L"%d", level);
    }
    else if (!wcscmp(name, L"GetDirectXVer"))
        return RegGetValueW(HKEY_LOCAL_MACHINE, L"SOFTWARE\\Microsoft\\DirectX", L"Version", RRF_RT_REG_SZ, NULL, text, &size) != ERROR_SUCCESS;
    else
    {
        for (i = 0; i < (int)(sizeof g_facts / sizeof g_facts[0]); i++)
        {
            if (!wcscmp(g_facts[i].Name, name) && g_facts[i].Channel == channel
                && (g_facts[i].Endpoint == ANY_ENDPOINT || g_facts[i].Endpoint == ep))
                break;
        }
        if (i == (int)(sizeof g_facts / sizeof g_facts[0]))
            return 1;
        if (g_facts[i].Text)
            wcscpy(text, g_facts[i].Text);
        else
            swprintf(text, TEXT_SIZE, L"%.9g", g_facts[i].Number);
    }
    return 0;
}

static int ReadProperty(int ep, const WCHAR *name, const BYTE *extra, WCHAR *text)
{
    int type = TypeOf(name);
    int channel = (type == T_FLOAT) ? *(const int *)extra : 0;
    int v;
    if (ReadFact(ep, name, channel, extra, text) == 0)
        return 0;
    if (!wcscmp(name, L"VolumeControl"))
    {
        /* the same volume as VolumeScalarControl, in dB over the volume range */
        if ((v = FindValue(ep, L"VolumeScalarControl", channel, 0)) < 0)
            return 1;
        swprintf(text, TEXT_SIZE, L"%.9g", VOL_MIN_DB + g_values[v].Value.f * (VOL_MAX_DB - VOL_MIN_DB));
        return 0;
    }
    if ((v = FindValue(ep, name, channel, 0)) < 0)
        return 1;
    if (type == T_FLOAT)
        swprintf(text, TEXT_SIZE, L"%.9g", g_values[v].Value.f);
    else
        swprintf(text, TEXT_SIZE, L"%d", g_values[v].Value.i);
    return 0;
}

/* the value as CopyPropertyDataToPointer packs it: little-endian, 2 bytes for UInt16, 4 for the others */
static int WriteProperty(int ep, const WCHAR *name, const BYTE *value, const BYTE *extra)
{
    int type = TypeOf(name);
    int channel = (type == T_FLOAT) ? *(const int *)extra : 0;
    float f = *(const float *)value;
    int v, old, count = g_valueCount;
    int *def = &g_default[g_endpoints[ep].DataFlow];
    if (!wcsncmp(name, L"Get", 3))
        return 1;                       /* the facts are read-only */
    if (!wcscmp(name, L"DefaultDeviceControl"))
    {
        if (*def != ep)                 /* the value is not sent: the write means "make default" */
        {
            *def = ep;
            Notify(0, CB_EVENT_DEFAULT_DEVICE);         /* as App's winmm_devicechange message does */
        }
        return 0;
    }
    if (!wcscmp(name, L"VolumeControl"))
    {
        name = L"VolumeScalarControl";
        f = (f - VOL_MIN_DB) / (VOL_MAX_DB - VOL_MIN_DB);
    }
    if ((v = FindValue(ep, name, channel, 1)) < 0)
        return 1;
    old = g_values[v].Value.i;
    if (type == T_FLOAT)
        g_values[v].Value.f = f;
    else
        g_values[v].Value.i = (type == T_SHORT) ? *(const USHORT *)value : *(const int *)value;
    if (g_valueCount == count && g_values[v].Value.i == old)
        return 0;                       /* the value it had: nothing to tell */
    if (IsFormat(name))
        Notify(CB_COMPONENTTYPE_SYSTEM_MONITOR, CB_EVENT_DEVICE_FORMAT);
    else if (wcsstr(name, L"Volume") || wcsstr(name, L"Mute"))   /* the (AA) volume and mute controls */
        Notify(CB_COMPONENTTYPE_VOLUMEANDMUTE, CB_EVENT_DEFAULT);     /* as App's mixer control change does */
    else
        Notify(CB_COMPONENTTYPE_SYSTEM_MONITOR, CB_EVENT_DEVICE_PROPERTY);
    return 0;
}

/* the device's starting state */
static void SetValue(int ep, const WCHAR *name, int channel, int value)
{
    g_values[FindValue(ep, name, channel, 1)].Value.i = value;
}

static void SetFloat(int ep, const WCHAR *name, int channel, float value)
{
    g_values[FindValue(ep, name, channel, 1)].Value.f = value;
}

int __stdcall Init(void)
{
    int i, ch;
    for (i = 0; i < EP_COUNT; i++)
    {
        SetValue(i, L"DevSampleRateControl", 0, 48000);
        SetValue(i, L"DevBitDepthControl", 0, 16);
        SetValue(i, L"DevChannelNumControl", 0, g_endpoints[i].Channels);
        for (ch = -1; ch < g_endpoints[i].Channels; ch++)
            SetFloat(i, L"VolumeScalarControl", ch, 1.0f);      /* master (-1) and each channel at full volume */
    }
    SetFloat(EP_MIC, L"BoostControl", 0, 0.0f);
    g_default[0] = EP_SPEAKERS;
    g_default[1] = EP_MIC;
    return 0;
}

int __stdcall CreateDeviceList(void)
{
    int i, flow;
    g_listCount[0] = g_listCount[1] = 0;
    for (i = 0; i < EP_COUNT; i++)
    {
        flow = g_endpoints[i].DataFlow;
        g_list[flow][g_listCount[flow]++] = i;
    }
    return 0;
}

int __stdcall GetDeviceCount(int type)
{
    return (type == 0 || type == 1) ? g_listCount[type] : 0;
}

int __stdcall GetDeviceListSize(int type)
{
    return GetDeviceCount(type) * (int)sizeof(DEVICEINFO);
}

/* one LocalAlloc block, freed by ConfLibary with Marshal.FreeHGlobal */
int __stdcall GetDeviceById(int type, int index, DEVICEINFO **ppDevice)
{
    DEVICEINFO *dev;
    int ep;
    if (index < 0 || index >= GetDeviceCount(type) || !(dev = (DEVICEINFO *)LocalAlloc(LPTR, sizeof(DEVICEINFO))))
        return 1;
    ep = g_list[type][index];
    wcscpy(dev->DeviceId, DEVICE_ID);
    dev->DataFlow = g_endpoints[ep].DataFlow;
    dev->JackType = g_endpoints[ep].JackType;
    dev->DeviceState = DEVICE_STATE_ACTIVE;
    dev->id = ep;
    *ppDevice = dev;
    return 0;
}

int __stdcall SetDeviceListMapping(void)
{
    return 0;                           /* the list keeps the device's own order */
}

/* rw 0: the value as text into *ppValue; rw 1: the binary value in *ppValue; *ppExtra as the name defines */
int __stdcall PropertyControl(DEVICEINFO dev, const WCHAR *name, void **ppValue, void **ppExtra, BYTE rw)
{
    int ep = FindEndpoint(&dev);
    if (ep < 0)
        return 1;
    if (rw == 0)
        return ReadProperty(ep, name, (const BYTE *)*ppExtra, (WCHAR *)*ppValue);
    if (rw == 1)
        return WriteProperty(ep, name, (const BYTE *)*ppValue, (const BYTE *)*ppExtra);
    return 1;
}

int __stdcall RegisterCallbackFunction(REGCALLBACKROUTINE callBack, HWND hWnd)
{
    g_callBack = callBack;
    return 0;
}

/* the length in ms of a WAV file's sound: its data chunk's bytes over its fmt chunk's nAvgBytesPerSec;
   non-zero when the file is not a WAV */
static int ReadWave(const WCHAR *fileName, DWORD *ms)
{
    HANDLE file = CreateFileW(fileName, GENERIC_READ, FILE_SHARE_READ, NULL, OPEN_EXISTING, 0, NULL);
    DWORD head[3], got, bytesPerSec = 0, dataSize = 0, hasData = 0;
    LARGE_INTEGER skip;
    if (file == INVALID_HANDLE_VALUE)
        return 1;
    if (ReadFile(file, head, 12, &got, NULL) && got == 12 && !memcmp(head, "RIFF", 4) && !memcmp(head + 2, "WAVE", 4))
    {
        /* walk the chunks, each an id and a size, its data padded to an even size */
        while (!(bytesPerSec && hasData) && ReadFile(file, head, 8, &got, NULL) && got == 8)
        {
            skip.QuadPart = head[1] + (head[1] & 1);
            if (!memcmp(head, "fmt ", 4) && head[1] >= 12 && ReadFile(file, head, 12, &got, NULL) && got == 12)
            {
                bytesPerSec = head[2];  /* after wFormatTag, nChannels and nSamplesPerSec */
                skip.QuadPart -= 12;
            }
            else if (!memcmp(head, "data", 4))
            {
                dataSize = head[1];
                hasData = 1;
            }
            if (!SetFilePointerEx(file, skip, NULL, FILE_CURRENT))
                break;
        }
    }
    CloseHandle(file);
    if (!bytesPerSec || !hasData)
        return 1;
    *ms = (DWORD)((ULONGLONG)dataSize * 1000 / bytesPerSec);
    return 0;
}

static DWORD WINAPI TestSoundEnd(LPVOID sound)
{
    Sleep(g_playingMs);                 /* if another sound has started since, this one is over anyway */
    if (InterlockedCompareExchange(&g_playing, 0, (LONG)(INT_PTR)sound) == (LONG)(INT_PTR)sound)
        Notify(CB_COMPONENTTYPE_PLAYWAVE_COMPLETE, 0);
    return 0;
}

/* no audio: the WAV file "plays" for its length, then the completion callback comes from another thread */
int __stdcall PlayTestSound(const WCHAR *fileName, UINT channelMask, DEVICEINFO dev)
{
    LONG sound;
    HANDLE thread;
    DWORD ms;
    int ep = FindEndpoint(&dev);
    if (ep < 0 || !fileName || ReadWave(fileName, &ms))
        return 1;
    sound = InterlockedIncrement(&g_sounds);
    g_playingEp = ep;
    g_playingMs = ms;
    InterlockedExchange(&g_playing, sound);
    if (!(thread = CreateThread(NULL, 0, TestSoundEnd, (LPVOID)(INT_PTR)sound, 0, NULL)))
        return 1;
    CloseHandle(thread);
    return 0;
}

/* a stopped sound ends with one completion, given before this returns */
int __stdcall StopTestSound(void)
{
    if (InterlockedExchange(&g_playing, 0) != 0)
        Notify(CB_COMPONENTTYPE_PLAYWAVE_COMPLETE, 0);
    return 0;
}

int __stdcall CloseTestSound(void)
{
    InterlockedExchange(&g_playing, 0);
    return 0;
}

int __stdcall ShowAsioPanel(void)
{
    return 1;                           /* the device has no ASIO driver */
}

static void __stdcall SetLed(void *pHidObj, DWORD dw)
{
    /* the device has no buttons, so no LEDs */
}

/* GPIO: the device has no HID buttons; registering its own ids succeeds with none, so App does not retry */
int __stdcall StartDevice(GPIOCALLBACK callBack, const WCHAR *vendorId, const WCHAR *productId)
{
    return !vendorId || !productId || _wcsicmp(vendorId, VENDOR_ID) || _wcsicmp(productId, PRODUCT_ID);
}

int __stdcall GetCallBack(void **ppSetLed)
{
    *ppSetLed = (void *)SetLed;
    return 0;
}

int __stdcall GetButtonDescription(void *setLed, UINT deviceId, void ***ppButtonList, int *pButtonCount)
{
    *ppButtonList = NULL;
    *pButtonCount = 0;
    return 0;
}

int __stdcall CloseGPIO(void)
{
    return 0;
}

int __stdcall DirectShowNotifyProc(void)
{
    return 0;                           /* no DirectShow graph to tell about */
}

/* "listen to this device": the endpoint's sound played on the default output; no audio here */
int __stdcall RunListen2Device(DEVICEINFO dev)
{
    return FindEndpoint(&dev) < 0;
}

int __stdcall StopListen2Device(DEVICEINFO dev)
{
    return FindEndpoint(&dev) < 0;
}
