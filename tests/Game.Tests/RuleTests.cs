/*
 * Checks the rules beneath play directly: StreetInfo's offered ways, Gm's turn checks at chosen
 * cells, that both load paths build the same city, the unlock rule and the police's choice of way.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The rules the game rests on: street info, turn checks, map loading, unlocks, the police's way.</summary>
    public class RuleTests : GameTest
    {
        /// <summary>
        /// World point above cell (row, col), 3.815 units per cell: Above(1, 9) = (1034.335, 10.05,
        /// 996.185).
        /// </summary>
        static Vector3 Above(int row, int col) => new Vector3(1000f + col * 3.815f, 10.05f, 1000f - row * 3.815f);

        [Fact]
        public void StreetInfoNeverOffersTheWayBackAndRailsBlockOnlyUpAndDown()
        {
            var cross = new StreetInfo { Current = '+', Above = '|', Below = '|', Left = '-', Right = '-' };
            // The way back is never offered, and the ways come in this order: heading Arriba gives
            // Izquierda, Arriba, Derecha.
            Assert.Equal(new[] { Direccion.Izquierda, Direccion.Arriba, Direccion.Derecha }, cross.GetCaminosPosibles(Direccion.Arriba));
            Assert.Equal(new[] { Direccion.Abajo, Direccion.Izquierda, Direccion.Arriba }, cross.GetCaminosPosibles(Direccion.Izquierda));
            var rails = new StreetInfo { Current = '+', Above = '=', Below = '=', Left = '=', Right = ' ' };
            // With rails above and below and nothing to the right, heading up can only go left.
            Assert.Equal(new[] { Direccion.Izquierda }, rails.GetCaminosPosibles(Direccion.Arriba));
        }

        [Fact]
        public void TurnChecksAtAJunctionAndOnAStraightStreet()
        {
            StartSaved();
            Play(2);
            Vector3 t = Above(1, 9);
            // A turn check gives 0 when the turn can't be made. Otherwise it gives the coordinate
            // to turn on: x for up and down, z for left and right.
            Assert.Equal(0f, Gm.canTurnUp(t));
            Assert.Equal(t.x, Gm.canTurnDown(t), 2);
            Assert.Equal(t.z, Gm.canTurnLeft(t), 2);
            Assert.Equal(t.z, Gm.canTurnRight(t), 2);
            Vector3 straight = Above(2, 13);
            Assert.Equal(straight.x, Gm.canTurnUp(straight), 2);
            Assert.Equal(straight.x, Gm.canTurnDown(straight), 2);
            Assert.Equal(0f, Gm.canTurnLeft(straight));
            Assert.Equal(0f, Gm.canTurnRight(straight));
            Assert.Equal(0f, Gm.canTurnUp(Above(3, 5)));
        }

        [Fact]
        public void EditorAndAndroidPathsLoadTheSameMap()
        {
            // Waits past the fade and lists every city child as name plus position, so any
            // difference in layout shows.
            string City()
            {
                Player.Wait(1.1f);
                return string.Join(";", Gm.GameObjectCityParent.Cast<Transform>().Select(c => c.name + c.position));
            }
            StartSaved();
            Application.platform = RuntimePlatform.WindowsEditor;
            Gm.FadeOutAndStartGame(7);
            string editor = City();
            StartSaved();
            Gm.FadeOutAndStartGame(7);
            string android = City();
            Assert.Contains("5,1(", editor);
            Assert.Equal(editor, android);
        }

        [Fact]
        public void OnlyWinningTheHighestUnlockedLevelUnlocksAnother()
        {
            StartSaved();
            Play(1);
            Player.Key(KeyCode.RightArrow);
            Player.Wait(3f);
            Assert.True(Gm.WinGame);
            // Winning level 1 while 10 is the highest unlocked leaves maxUnlockLevel at 10.
            Assert.Equal(10, PlayerPrefs.GetInt("maxUnlockLevel"));
        }

        [Theory]
        [InlineData(1, 270f)]
        [InlineData(13, 90f)]
        public void PoliceTakeTheWayTowardThePlayer(int playerColumn, float heading)
        {
            StartSaved();
            Player.Tap("LevelButton(Clone)", 3);
            Player.Wait(2f);
            // Puts the player on row 3 at column 1 or 13. The first police car must then head 270
            // toward column 1 and 90 toward column 13.
            Car.transform.position = new Vector3(1000f + playerColumn * 3.815f, 0.05f, 1000f - 3 * 3.815f);
            Player.Wait(4.5f);
            Assert.Equal(heading, Heading(Named("police_mds(Clone)")[0]), 1);
        }
    }
}
