/*
 * Groups four enum choices into one value. The constructor copies each argument into its matching
 * public field, and the fields stay writable afterwards.
 */
namespace Control.ROM
{
    /// <summary>
    /// Device mode, arm, direction and joint that DataToMatlab.SetMovement sends.
    /// </summary>
    public class MovementSettings
    {
        public DeviceMode deviceModeValue;
        public SelectedArm selectedArmValue;
        public MovementDirection movementDirectionValue;
        public JointType jointTypeValue;

        /// <summary>
        /// Arguments are stored as given, with no check that each enum value is defined.
        /// </summary>
        public MovementSettings(DeviceMode deviceMode, SelectedArm selectedArm, MovementDirection movementDirection, JointType jointType)
        {
            deviceModeValue = deviceMode;
            selectedArmValue = selectedArm;
            movementDirectionValue = movementDirection;
            jointTypeValue = jointType;
        }
    }
}
