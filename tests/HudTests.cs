/*
 * Tests HUD panels and touch controls by driving the host. A touch command gives a finger id, a
 * phase, a position and, for moved, a delta; click calls a named method on a named object.
 * Customized button positions are checked in PlayerPrefs and again after the World scene is loaded
 * anew.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HudTests : HostTest
    {
        [Fact]
        public void PauseStopsTheControlsUntilResumed()
        {
            StartMatch();
            CalmBots();
            LandAt(0, 60);
            // The game is paused first, then two touches are held: finger 0 is dragged up by 40 on
            // the left and finger 1 right by 100 on the right.
            Run("click Manager Pause", "touch 0 began 300 300", "touch 0 moved 300 340 0 40", "touch 1 began 1500 500", "touch 1 moved 1600 500 100 0");
            Vector3 start = Me.transform.position;
            Run("run 1");
            Assert.True(Shown("Pause") && !Shown("HUD"));
            // While paused, the player neither moves along z nor turns.
            Assert.Equal(start.z, Me.transform.position.z, 2);
            Assert.Equal(0, Me.GetComponent<Look>().currentRotation.y);

            Run("click Manager Resume", "run 1");
            Assert.True(!Shown("Pause") && Shown("HUD"));
            // The touches are still held after Resume, so the player moves more than 2 units along
            // z in one second.
            Assert.True(Me.transform.position.z > start.z + 2);
        }

        [Fact]
        public void EquipmentAttachmentsAndHiddenHudPanelsOpenAndClose()
        {
            StartMatch();
            Me.GetComponent<Player>().gear = new Vector2(1, 2);
            Run("click Manager ShowEquipment", "run 0.1");
            // Gear (1, 2) shows the Chestplate and Heavy Helmet icons, checked in the engine's
            // object order.
            Assert.Equal(new[] { "Equipment", "Chestplate Icon", "Heavy Helmet Icon" },
                Engine.Objects.Where(o => o.activeInHierarchy && o.tag == Host.Scenes.PanelTag).Select(o => o.name));
            Run("click Manager HideEquipment", "click Manager ShowAttachmentsMenu");
            Assert.True(Shown("Attachments Menu") && !Shown("HUD") && Game.paused);
            Run("click Manager HideAttachmentsMenu", "click Manager HideHUD", "run 5.9");
            // HideHUD hides the HUD for more than 5.9 and less than 6.1 seconds.
            Assert.False(Shown("HUD"));
            Run("run 0.2");
            Assert.True(Shown("HUD"));
            Run("click Manager Disconnect", "run 0.02");
            // The Menu scene is built at the end of the frame, so a short run follows Disconnect.
            Assert.Equal("Menu", Engine.SceneName);
        }

        [Fact]
        public void CustomizedButtonsKeepTheirPlaceUntilReset()
        {
            StartMatch();
            CalmBots();
            Run("click Manager CustomizeHUD");
            Assert.True(Shown("Save HUD Button") && Shown("Reset HUD Button") && Shown("Customization Hint"));
            Assert.False(Named("Fire Button").GetComponent<UnityEngine.UI.Button>().interactable);
            Run("click Manager ActionPress", "click Manager JumpPress");
            Assert.False(Manager<ControlManager>().actionPressed || Manager<ControlManager>().jumpPressed);

            Run("touch 0 moved 1200 250", "click \"Fire Button\" Drag", "click Manager SaveHUD");
            // The drag moves the button to the touch point, and SaveHUD stores that point as x,y
            // text.
            Assert.Equal("1200,250", PlayerPrefs.GetString("Fire Button Position"));
            Assert.False(Shown("Save HUD Button") || Game.paused);
            Assert.True(Named("Fire Button").GetComponent<UnityEngine.UI.Button>().interactable);

            Run("scene World", "run 0.05");
            // The saved position survives loading World again.
            Assert.Equal(new Vector3(1200, 250, 0), Named("Fire Button").transform.localPosition);

            Run("click Manager ResetHUD");
            // ResetHUD writes the default 1700,300 back and moves the button there.
            Assert.Equal("1700,300", PlayerPrefs.GetString("Fire Button Position"));
            Assert.Equal(new Vector2(1700, 300), ((RectTransform)Named("Fire Button").transform).anchoredPosition);
        }

        [Fact]
        public void DraggingOutsideCustomizationMovesNothing()
        {
            StartMatch();
            Run("touch 0 moved 1200 250", "click \"Fire Button\" Drag");
            Assert.Equal(new Vector3(1700, 300, 0), Named("Fire Button").transform.localPosition);
            // Outside customization, a drag leaves the button in its default place and saves no
            // key.
            Assert.False(PlayerPrefs.HasKey("Fire Button Position"));
        }

        [Fact]
        public void MapShowsThePlayerWhereItStands()
        {
            StartMatch();
            CalmBots();
            LandAt(-120, 80);
            Run("click Manager ShowMap", "run 0.1");
            Assert.True(Game.map.activeSelf && !Game.hud.activeSelf && Game.paused);
            MapManager map = Game.GetComponent<MapManager>();
            Assert.Equal(new Vector2(-120, 80), map.playerMarker.anchoredPosition);
            // The marker takes the player's x and z, and the mini map is shifted by the opposite
            // amount.
            Assert.Equal(new Vector2(120, -80), map.miniMap.anchoredPosition);
            Run("click Manager HideMap");
            Assert.True(!Game.map.activeSelf && Game.hud.activeSelf && !Game.paused);
        }
    }
}
