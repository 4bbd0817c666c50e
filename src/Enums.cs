/// <summary>
/// Shared enumerations and constants for the program's settings and assessments. The reaching code
/// uses several of them. SelectedArm.Left mirrors a setup image. The first four DeviceMode values
/// are set by the reaching stages. ReachingDirection values index the target placeholders.
/// Parameters selects the field that is averaged.
/// </summary>
public enum SelectedArm
{
    None = 0,
    Right = 1,
    Left = 2
}

public enum MenusList
{
    None = -1,
    Starting = 0,
    Login = 1,
    Register = 2,
    Patients = 3,
    NewPatient = 4,
    EditPatient = 5,
    Main = 6,
    InitializationHand = 7,
    InitializationMaster = 8,
    Assessments = 9,
    TherapyPrograms = 10,
    TherapyEdit = 11,
    TherapyScenarios = 12,
    Report = 13,
    Graph = 14,
	InitializationHandPicker = 15,
}

public enum SecondSettingType
{
    None = -1,
    MemoryTheme = 0,
    PictureTheme = 1,
    MovementShape = 2
}

public enum Setting2
{
    Disabled = 0,
    ImageType = 1,
    CardTheme = 2,
    Pattern = 3
}

public enum MovementDirection
{
    None = -1,
    Vertical = 0,
    Horizontal = 1,
    BothDirections = 2
}

public enum DeviceMode
{
    None = -1,
    PadBimanual = 0,
    PadUnimanual = 1,
    VerticalBimanual = 2,
    VerticalUnimanual = 3,
    SupportSphere = 4,
    JointMode = 5,
    MixedMode = 6
}

public enum Difficulty
{
    Easy = 0,
    Medium = 1,
    Hard = 2,
    Custom = 3
}

public enum JointType
{
    None = -1,
    ShoulderFlexionExtension = 0,
    ShoulderAbductionAdduction = 1,
    ShoulderInternalExternalRotation = 2,
    ElbowFlexionExtension = 3,
    WristPronationSupination = 4,
    WristUlnarRadialDeviation = 5,
    WristFlexionExtension = 6  
}

public enum LeanProp
{
    position,
    localPosition,
    x,
    y,
    z,
    localX,
    localY,
    localZ,
    scale,
    color
}

public enum Assessments
{
	Reaching = 1,
	Tracking = 2,
	Tremor = 3,
	Joint = 4,
	Force = 5,
	CrossMidline = 6,
	VolumeRom = 7,
	CompareArmsSurface = 8,
	CompareArmsVertical = 9
}

/// <summary>
/// Values 0 to 7 are used directly as array indices into the placeholders, so their order must
/// match that array.
/// </summary>
public enum ReachingDirection
{
	North = 0,
	NorthEast = 1,
	East = 2,
	SouthEast = 3,
	South = 4,
	SouthWest = 5,
	West = 6,
	NorthWest = 7
}

/// <summary>
/// Passed to ReachingEstimation.GetValue when averaging; GetReachingEstimation averages all eight
/// values.
/// </summary>
public enum Parameters
{
    Performance = 0,
    Optimality = 1,
    Velocity = 2,
    Deviation = 3,
    Smoothnes = 4,
    Support = 5,
    MovementTime = 6,
    MQI = 7
}

public static class ConstantVariables
{
    public const float verticalPlaneMultiplier = 3000;
    public const float supportPlaneMultiplier = 3000;
    public const float supportShereMultiplier = 25;
}
