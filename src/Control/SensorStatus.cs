namespace Control
{
    /// <summary>
    /// One sensor's readings from the controller packet: battery in percent and signal strength.
    /// </summary>
    public class SensorStatus
    {
        public float batteryStatus;
        public float rssiStatus;

        public SensorStatus(float batteryStatus, float rssiStatus)
        {
            this.batteryStatus = batteryStatus;
            this.rssiStatus = rssiStatus;
        }
    }
}
