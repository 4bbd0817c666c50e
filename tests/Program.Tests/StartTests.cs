/*
 * Boots the app, or opens a patient, and checks the first screens. It covers the Controller object
 * that carries the data links, full-screen start and a quiet quit, the scale tweens of the
 * settings and status cards, and the login field's clear button. Each test reads the live scene
 * through EngineHost and advances frames with Run.
 */
using Control;
using Main;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Start, settings and status cards, clear input.</summary>
    public class StartTests : EngineTest
    {
        [Fact]
        public void StartBootsTheMenuAndQuitsQuietly()
        {
            // Full screen is turned off first, so the later check shows that Boot turns it back
            // on.
            Screen.fullScreen = false;
            Boot();

            var controller = EngineHost.Find("Controller");
            Assert.NotNull(controller.GetComponent<Control.Controller>());
            // Both data links live on the Controller object itself, next to the Controller and
            // MatlabCommunication components.
            Assert.Same(controller, LocationPointer.dataFromMatlab.gameObject);
            Assert.Same(controller, LocationPointer.dataToMatlab.gameObject);
            Assert.NotNull(controller.GetComponent<MatlabCommunication>());
            Assert.Same(ConnectionMonitor.Instance.gameObject, EngineHost.Find("ConnectionMonitor"));
            Assert.Equal(new[] { "MainMenu" }, EngineHost.LoadedScenes());
            Assert.True(EngineHost.Find("Canvas/Login").activeInHierarchy);
            Assert.True(Screen.fullScreen);

            // Quitting closes the UDP sockets under the blocked receive; that is not an error.
            string log = CaptureLog(() =>
            {
                EngineHost.Quit();
                // Gives the socket threads time to write any log lines before the capture ends.
                System.Threading.Thread.Sleep(200);
            });
            Assert.DoesNotContain("[Error]", log);
        }

        [Fact]
        public void SettingsAndStatusCardsGrowWithTheButtonOff()
        {
            OpenPatient();
            var settings = EngineHost.Find("Canvas/Main/Cards/SettingsButton").GetComponent<Button>();
            Do("click Canvas/Main/Cards/SettingsButton");
            var card = EngineHost.Find("Canvas/Main/SettingsCard(Clone)").transform;
            // While the card grows, the button stays off and the scale lies strictly between 0.01
            // and 0.99; after 0.4 s of frames, both are done.
            Assert.False(settings.interactable);
            Assert.InRange(card.localScale.x, 0.01f, 0.99f);
            Run(0.4f);
            Assert.True(settings.interactable);
            Assert.Equal(1f, card.localScale.x, 3);

            // The status card toggles, and its realtime tween also runs while the game is paused.
            Time.timeScale = 0f;
            var status = EngineHost.Find("Canvas/Main/Cards/StatusButton").GetComponent<Button>();
            // Even with timeScale at 0, 0.5 s of frames finishes the tween at scale 1.5 and height
            // 130.
            Do("click Canvas/Main/Cards/StatusButton");
            Assert.False(status.interactable);
            Run(0.5f);
            var statusCard = EngineHost.Find("Canvas/Main/Cards/StatusButton/StatusCard(Clone)").transform;
            Assert.True(status.interactable);
            Assert.Equal(1.5f, statusCard.localScale.x, 3);
            Assert.Equal(130f, statusCard.localPosition.y, 2);
            // A second click disables the button again, runs the tween back and removes the card.
            Do("click Canvas/Main/Cards/StatusButton");
            Assert.False(status.interactable);
            Run(0.5f);
            Assert.True(status.interactable);
            Assert.Null(EngineHost.Find("Canvas/Main/Cards/StatusButton/StatusCard(Clone)"));
        }

        [Fact]
        public void ClearButtonShowsOnlyWithTextAndEmptiesTheField()
        {
            Boot();
            var clear = EngineHost.Find("Canvas/Login/Username/Clear");
            Assert.False(clear.activeSelf);
            Do("type Canvas/Login/Username anna");
            Assert.True(clear.activeSelf);
            // Clear empties the field's text and hides itself again.
            Do("click Canvas/Login/Username/Clear");
            Assert.Equal("", EngineHost.Find("Canvas/Login/Username").GetComponent<TMPro.TMP_InputField>().text);
            Assert.False(clear.activeSelf);
        }

    }
}
