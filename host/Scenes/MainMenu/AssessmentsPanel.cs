/*
 * Builds the Assessments panel template and the prefabs its AssessmentsList and AssessmentButton
 * components receive by field name. The card prefab nests an info button and an info popup prefab.
 * It also carries icon textures and localized mode labels as lists for the card to pick from.
 */
using Main;
using UnityEngine;
using UnityEngine.UI;
using static Host.MenuKit;
using static Host.SceneKit;

namespace Host
{
    /// <summary>Assessments panel (AssessmentsList) with the card, column and info popup prefabs.</summary>
    public static class AssessmentsPanel
    {
        public static GameObject Build(GameObject canvas)
        {
            var panel = Panel("Assessments");
            // Field names are given as text, so renaming a field of AssessmentsList means changing
            // it here too.
            Add<AssessmentsList>(panel,
                ("Assessment", CardPrefab()),
                ("AssessmentsColumn", EngineHost.CreatePrefab("AssessmentsColumn")),
                ("verticalAsLayout", Obj("AssessmentsLayout", panel)),
                ("searchField", Field("Search", panel)));
            BackButton(panel);
            return panel;
        }

        /// <summary>A card; its own click is wired by AssessmentsList, its info button by AssessmentButton.</summary>
        private static GameObject CardPrefab()
        {
            var prefab = EngineHost.CreatePrefab("AssessmentCard");
            prefab.AddComponent<Image>();
            prefab.AddComponent<Button>();
            // The icon list holds three textures in the order Reaching, Tracking, Tremor, and the
            // mode list holds seven labels in a fixed order.
            Add<AssessmentButton>(prefab,
                ("tName", Text("Name", prefab)),
                ("bimeoMode", Text("Mode", prefab)),
                ("bimeoModeIcon", Obj("Icon", prefab).AddComponent<RawImage>()),
                ("infoButton", Button("Info", prefab)),
                ("infoPopupPrefab", InfoPopupPrefab()),
                ("assessmentIcons", new Texture[] { Icon("ReachingIcon"), Icon("TrackingIcon"), Icon("TremorIcon") }),
                ("bimeoModeText", Locs("Bimeo_Mode_Unimanual_Pad", "Bimeo_Mode_Bimanual_Pad", "Bimeo_Mode_Unimanual_Vertical",
                    "Bimeo_Mode_Bimanual_Vertical", "Bimeo_Mode_Support_Sphere", "Bimeo_Mode_Joint", "Bimeo_Mode_Mixed")));
            return prefab;
        }

        private static GameObject InfoPopupPrefab()
        {
            var prefab = EngineHost.CreatePrefab("AssessmentInfoPopup");
            Add<AssessmentInfoPopup>(prefab,
                ("backgroundDimmerButton", Button("Dimmer", prefab)),
                ("infoText", Text("Text", prefab)),
                ("closeButton", Button("Close", prefab)));
            return prefab;
        }

        private static Texture Icon(string name)
        {
            // A 1×1 texture that carries only its name.
            return new Texture2D(1, 1) { name = name };
        }
    }
}
