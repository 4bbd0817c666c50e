/*
 * Builds the two initialization panels. The hand panel holds a video per arm and a "don't show"
 * toggle, and its Next button leads to the master panel, whose single button starts
 * initialization.
 */
using Main;
using UnityEngine;
using UnityEngine.Video;
using static Host.MenuKit;
using static Host.SceneKit;

namespace Host
{
    /// <summary>InitializationHand (video per arm, "don't show" toggle) and InitializationMaster panels.</summary>
    public static class InitializationPanels
    {
        public static GameObject BuildHand(GameObject canvas)
        {
            var panel = Panel("InitializationHand");
            var hand = panel.AddComponent<InitializationHand>();
            var dontShow = Toggle("DontShow", panel);
            // Each change of the toggle calls SaveToggle on the panel's own InitializationHand.
            dontShow.onValueChanged.AddPersistentListener(hand, nameof(InitializationHand.SaveToggle));
            Set(hand,
                ("leftArm", new VideoClip { name = "LeftArmInitialization" }),
                ("rightArm", new VideoClip { name = "RightArmInitialization" }),
                ("videoPlayer", Obj("Video", panel).AddComponent<VideoPlayer>()),
                ("dontShowToggle", dontShow));
            NavButton("Next", panel, canvas, MenusList.InitializationMaster);
            BackButton(panel);
            return panel;
        }

        public static GameObject BuildMaster(GameObject canvas)
        {
            var panel = Panel("InitializationMaster");
            var master = panel.AddComponent<InitializationMaster>();
            // The same button is wired to InitializeButtonClick and also handed to
            // InitializationMaster as initializationButton.
            Set(master, ("initializationButton", Button("Initialize", panel, master, nameof(InitializationMaster.InitializeButtonClick))));
            BackButton(panel);
            return panel;
        }
    }
}
