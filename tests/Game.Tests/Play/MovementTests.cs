using nl.SOLLETIX.FlippedOut.Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests.Play
{
    /// <summary>The player's mechanics, driven by the on-screen controls or the keyboard/gamepad axes.</summary>
    public class MovementTests : PlayTestBase
    {
        Rigidbody2D Body { get { return Player.GetComponent<Rigidbody2D>(); } }
        InputState State { get { return Player.GetComponent<InputState>(); } }

        [Fact]
        public void OnScreenControlsWalkTurnAndFlipWithSwappedButtonsUpsideDown()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 6);   // ground row y 3, a wall at x 8 above it

            Hold("btn_Right", true);
            Engine.Step(10);
            Assert.True(Body.velocity.x > 0);
            Hold("btn_Right", false);
            Hold("btn_Left", true);
            Engine.Step(10);
            Assert.Equal(Directions.Left, State.CurrentDirection);
            Assert.True(Player.transform.localScale.x < 0);
            Assert.True(Body.velocity.x < 0);
            Hold("btn_Left", false);

            // Walked (the solver's part) to just left of the wall; Flip swaps the player with its shadow below the ground.
            Player.transform.position = new Vector3(7.3f, 4f);
            Engine.Step(2);
            Hold("btn_Flip", true);
            Engine.Step(2);
            Hold("btn_Flip", false);
            Assert.True(Player.IsUpsideDown);
            Assert.Equal(-1f, Body.gravityScale);
            Assert.Equal(new Vector3(7.3f, 2f), Player.transform.position);

            // Upside down the Jump button flips (swap mode); the shadow lands by the wall, so x snaps to the cell.
            Engine.Step(20);
            Hold("btn_Jump", true);
            Engine.Step(2);
            Hold("btn_Jump", false);
            Assert.False(Player.IsUpsideDown);
            Assert.Equal(new Vector3(7f, 4f), Player.transform.position);
            Assert.Empty(Errors);
        }

        [Fact]
        public void KeyboardAndGamepadAxesReachTheSpawnedPlayer()
        {
            System.Environment.SetEnvironmentVariable(global::Player.Scenes.ControllerInputSetting, "1");
            try
            {
                PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 6);
                Input.SetAxis("Horizontal", -1f);
                Engine.Step(10);
                Assert.Equal(Directions.Left, State.CurrentDirection);
                Assert.True(Body.velocity.x < 0);

                Input.SetAxis("Horizontal", 0f);
                Input.SetAxis("Flip", 1f);
                Engine.Step(2);
                Assert.False(State.GetButtonValue(Buttons.Left));
                Assert.True(Player.IsUpsideDown);
                Assert.Empty(Errors);
            }
            finally { System.Environment.SetEnvironmentVariable(global::Player.Scenes.ControllerInputSetting, null); }
        }

        [Fact]
        public void WallJumpPushesAwayOncePerPressAndStickingHoldsTheClimb()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 2);   // a one-cell shaft at x 8 between walls at x 7 and 9

            // In the shaft, moving up against the right wall: the player sticks (no gravity, wall drag).
            Player.transform.position = new Vector3(8f, 4f);
            Body.velocity = new Vector2(0f, 3f);
            Engine.Step();
            Assert.Equal(0f, Body.gravityScale);
            Assert.False(Player.GetComponent<Walk>().enabled);

            Hold("btn_Jump", true);
            Engine.Step();
            Assert.Equal(Directions.Left, State.CurrentDirection);
            Assert.True(Body.velocity.x < 0 && Body.velocity.y > 0);

            // Held on, it does not fire again after the lockout.
            Engine.Step(30);
            Assert.Equal(Directions.Left, State.CurrentDirection);
            Hold("btn_Jump", false);
            Assert.Empty(Errors);
        }

        [Fact]
        public void AFastFallBlowsWindAndTheLandingSoundsFootsteps()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 1);   // ground row y 0
            Player.transform.position = new Vector3(3f, 4f);
            Body.velocity = new Vector2(0f, -8f);
            Engine.Step();
            Assert.Equal(1, Playing("Wind"));

            Player.transform.position = new Vector3(3f, 1f);
            Engine.Step();
            Assert.Equal(0, Playing("Wind"));
            Assert.Equal(1, Playing("Footstep"));
            Assert.Empty(Errors);
        }

        [Fact]
        public void ReleasingJumpAfterAFlipWithSwappedButtonsLetsGoOfIt()
        {
            PlayLevel(LevelHolder.LEVEL_TYPE.CAMPAIGN, 6);
            Hold("btn_Jump", true);
            Engine.Step();
            Hold("btn_Flip", true);
            Engine.Step(2);
            Assert.True(Player.IsUpsideDown);

            Hold("btn_Jump", false);
            Engine.Step();
            Assert.False(State.GetButtonValue(Buttons.A));
            Assert.Empty(Errors);
        }
    }
}
