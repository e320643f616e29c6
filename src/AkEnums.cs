/// <summary>
/// Enumerations for sound-engine settings. Several of them are bit sets, where a combined member
/// equals the OR of single bits. In a few of them, two names share one number, so a value read back
/// cannot tell those names apart.
/// </summary>
public enum AkGroupType
{
	AkGroupType_Switch,
	AkGroupType_State
}

public enum AkActionOnEventType
{
	AkActionOnEventType_Stop,
	AkActionOnEventType_Pause,
	AkActionOnEventType_Resume,
	AkActionOnEventType_Break,
	AkActionOnEventType_ReleaseEnvelope
}

public enum AkPreparationType
{
	Preparation_Load,
	Preparation_Unload,
	Preparation_LoadAndDecode
}

public enum AkBankContent
{
	AkBankContent_StructureOnly,
	AkBankContent_All
}

public enum AkDiffractionFlags
{
	DiffractionFlags_UseBuiltInParam = 1,
	DiffractionFlags_UseObstruction = 2,
	DiffractionFlags_CalcEmitterVirtualPosition = 8,
	/// <summary>
	/// The default is 11, which is 1 | 2 | 8: use the built-in parameter, use obstruction, and
	/// calculate the emitter's virtual position.
	/// </summary>
	DefaultDiffractionFlags = 11
}

public enum AkChannelConfigType
{
	AK_ChannelConfigType_Anonymous,
	AK_ChannelConfigType_Standard,
	AK_ChannelConfigType_Ambisonic
}

public enum AkConnectionType
{
	ConnectionType_Direct,
	ConnectionType_GameDefSend,
	ConnectionType_UserDefSend
}

public enum AkDynamicSequenceType
{
	DynamicSequenceType_SampleAccurate,
	DynamicSequenceType_NormalTransition
}

public enum AkMemPoolAttributes
{
	AkNoAlloc = 0,
	AkMalloc = 1,
	/// <summary>
	/// Equal to AkMalloc, so value &amp; AkAllocMask gives 1 for malloc and 0 for no allocation.
	/// </summary>
	AkAllocMask = 1,
	AkFixedSizeBlocksMode = 8,
	/// <summary>
	/// Mask for the fixed-size-block bit: value &amp; 8 is nonzero only in that mode.
	/// </summary>
	AkBlockMgmtMask = 8
}

public enum AkMonitorErrorLevel
{
	ErrorLevel_Message = 1,
	ErrorLevel_Error,
	/// <summary>
	/// All is 3, which is Message (1) | Error (2, implicitly numbered).
	/// </summary>
	ErrorLevel_All = 3
}

public enum AkMeteringFlags
{
	/// <summary>
	/// These meter flags combine. For example, Peak | RMS gives 5, and zero turns metering off.
	/// </summary>
	AK_NoMetering = 0,
	AK_EnableBusMeter_Peak = 1,
	AK_EnableBusMeter_TruePeak = 2,
	AK_EnableBusMeter_RMS = 4,
	AK_EnableBusMeter_KPower = 16,
	AK_EnableBusMeter_3DMeter = 32
}

public enum AkSpeakerPanningType
{
	AK_DirectSpeakerAssignment,
	AK_BalanceFadeHeight
}

public enum AkBusHierarchyFlags
{
	AkBusHierarchy_Primary = 1,
	AkBusHierarchy_Secondary = 2,
	AkBusHierarchy_IsMaster = 128
}

public enum AkChannelOrdering
{
	ChannelOrdering_Standard,
	ChannelOrdering_RunTime
}

public enum AkSourceChannelOrdering
{
	SourceChannelOrdering_Standard,
	SourceChannelOrdering_Film,
	SourceChannelOrdering_FuMa
}

public enum AkFloorPlane
{
	AkFloorPlane_XZ,
	AkFloorPlane_XY,
	AkFloorPlane_YZ,
	/// <summary>
	/// Default is 0, the same number as XZ, so the two are the same value.
	/// </summary>
	AkFloorPlane_Default = 0
}

public enum AkAudioDeviceState
{
	AkDeviceState_Active = 1,
	AkDeviceState_Disabled = 2,
	AkDeviceState_NotPresent = 4,
	AkDeviceState_Unplugged = 8,
	/// <summary>
	/// All is 15, which is 1 | 2 | 4 | 8. It covers every device state listed here.
	/// </summary>
	AkDeviceState_All = 15
}

public enum MultiPositionTypeLabel
{
	Simple_Mode,
	Large_Mode,
	MultiPosition_Mode
}

public enum AkMultiPositionType
{
	MultiPositionType_SingleSource,
	MultiPositionType_MultiSources,
	MultiPositionType_MultiDirections
}

public enum Ak3DSpatializationMode
{
	AK_SpatializationMode_None,
	AK_SpatializationMode_PositionOnly,
	AK_SpatializationMode_PositionAndOrientation
}

public enum AkQueryRTPCValue
{
	RTPCValue_Default,
	RTPCValue_Global,
	RTPCValue_GameObject,
	RTPCValue_PlayingID,
	RTPCValue_Unavailable
}

public enum AkPanningRule
{
	AkPanningRule_Speakers,
	AkPanningRule_Headphones
}
