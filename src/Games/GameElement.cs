using System.Globalization;

namespace Games
{
    /// <summary>
    /// One scenario of a therapy program, parsed from the program's column strings.
    /// </summary>
    public class GameElement
    {
        public TherapyScenarios scenario;
        /// <summary>
        /// Seconds; the column holds minutes.
        /// </summary>
        public float duration;
        public Difficulty difficulty;
        public JointType jointType;
        public int secondSetting;

        /// <summary>
        /// scenario, difficulty and joint are enum numbers, time is minutes and secondary an
        /// integer. Joint "8" stands for JointType.None.
        /// </summary>
        public GameElement(string scenario, string time, string difficulty, string joint, string secondary)
        {
            this.scenario = (TherapyScenarios)int.Parse(scenario);
            duration = float.Parse(time, CultureInfo.InvariantCulture) * 60f;
            this.difficulty = (Difficulty)int.Parse(difficulty);
            int jointNumber = int.Parse(joint);
            jointType = jointNumber == 8 ? JointType.None : (JointType)jointNumber;
            secondSetting = int.Parse(secondary);
        }
    }
}
