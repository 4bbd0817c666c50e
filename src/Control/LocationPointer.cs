/*
 * Gathers static references to shared objects in one class so that any code can reach them through
 * LocationPointer. These include device status, the button controller, the current patient,
 * database and connection-timeout handling, menus, licensing, therapy programs, resources,
 * scenario data, Matlab data exchange, hand movement and reporting. Each field is a plain static
 * slot holding one instance at a time. It stays null until assigned, and a new assignment replaces
 * the reference for every reader.
 */
using Assessmnets.Reaching;
using Assessmnets.Tremor;
using Control;
using Games.BlockBreaker;
using Games.FruitPicker;
using Games.Garden;
using Games.Marketplace;
using Games.Memory;
using Games.Racer;
using Games.Rocket;
using Games.SlidePuzzle;
using Games.Snowball;
using Games.TicToc;
using Games.Tilt_Table;
using Games.WhackAMole;
using QuestPDF.Fluent;
using UnityEngine;
using UnityEngine.UI;

namespace Control
{
    public static class LocationPointer
    {
        public static Main.DeviceStatus deviceStatus;
        public static Main.BMButtonController bmButtonController;
        public static Main.CurrentPatient currentPatient;
        public static DatabaseConnection databaseConnection;
        public static ConnectionTimeoutHandler connectionTimeoutHandler;
        public static MenuController menuController;
        public static Main.ClinicianOverview clinicianOverview;
        public static LicenseController licenseController;
        public static Main.TherapyProgramList therapyProgramList;
        /// <summary>
        /// Holds the one current program; no code in this class links it to the entries in
        /// therapyProgramList.
        /// </summary>
        public static Main.TherapyProgram currentTherapyProgram;
        public static ResourceLoader resourceLoader;
        public static ScenarioInformation scenarioInformation;
        public static DataFromMatlab dataFromMatlab;
        public static DataToMatlab dataToMatlab;
        public static HandMovementScript handMovementScript;
        public static ScenarioLoader scenarioLoader;
        public static Main.Reporting.CurrentReport currentReport;
    }
}
