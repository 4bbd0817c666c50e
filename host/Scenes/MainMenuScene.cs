/*
 * Builds the main menu from a camera, a canvas and a list of panels indexed by MenusList values.
 * Each panel builder is given the canvas. The list and the camera are then handed to a
 * MenuController on the canvas.
 */
using System.Collections.Generic;
using Control;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Builds the MainMenu scene: the menu camera and a canvas with MenuController and one panel per screen.
    /// </summary>
    public static class MainMenuScene
    {
        public static void Build()
        {
            var camera = Obj("MenuCamera").AddComponent<Camera>();
            var canvas = Obj("Canvas");
            canvas.AddComponent<Canvas>();

            var menus = new List<GameObject>();
            // Pads the list with nulls up to and including InitializationHandPicker so enum values
            // can be used as indexes. Every value assigned below must not exceed it, or the
            // indexer throws. Any index without a panel here stays null.
            for (int i = 0; i <= (int)MenusList.InitializationHandPicker; i++)
            {
                menus.Add(null);
            }
            menus[(int)MenusList.Login] = LoginPanel.Build(canvas);
            menus[(int)MenusList.Register] = RegisterPanel.Build(canvas);
            menus[(int)MenusList.Patients] = PatientsPanel.Build(canvas);
            menus[(int)MenusList.Main] = MainPanel.Build(canvas);
            menus[(int)MenusList.InitializationHand] = InitializationPanels.BuildHand(canvas);
            menus[(int)MenusList.InitializationMaster] = InitializationPanels.BuildMaster(canvas);
            menus[(int)MenusList.Assessments] = AssessmentsPanel.Build(canvas);
            menus[(int)MenusList.Report] = ReportPanel.Build(canvas);

            Add<MenuController>(canvas, ("menus", menus), ("menuCamera", camera));
        }
    }
}
