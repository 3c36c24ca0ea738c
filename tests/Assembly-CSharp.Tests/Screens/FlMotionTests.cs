/*
 * Builds a FlRoot from a hand-made parameter object and a GameObject tree, then steps its motion
 * by hand to check label changes and the keyed position. The root stays inactive while its
 * children are attached, so the motion and object lists it exposes after activation reflect the
 * whole tree. PlayerLoop is reset on entry and again in the finally, so frame state from other
 * tests neither affects this one nor outlives it.
 */
using System.Collections.Generic;
using MELVEFEN.Main;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// A layout root built from its GameObjects: its motion plays a label, goes on to the next one
    /// when it ends and moves its object by the keys; a paused motion shows the time asked.
    /// </summary>
    public sealed class FlMotionTests
    {
        [Fact]
        public void AMotionPlaysItsLabelsAndMovesItsObjectByTheKeys()
        {
            PlayerLoop.Reset();
            try
            {
                var parameter = ScriptableObject.CreateInstance<FlRootParameter>();
                parameter._motionParameterGroup = new FlMotionParameterGroup
                {
                    _motionParameterList = new List<FlMotionParameter>
                    {
                        new FlMotionParameter
                        {
                            // The motion id matches the child GameObject named MOT_test, and the
                            // animation's target path OBJ_a matches that child's own child.
                            _id = "MOT_test",
                            _labelList = new List<FlLabelParameter>
                            {
                                new FlLabelParameter { _name = "In", _startTime = 0f, _endTime = 1f, _nextLabelName = "Loop" },
                                new FlLabelParameter { _name = "Loop", _startTime = 1f, _endTime = 2f, _nextLabelName = "Loop" },
                            },
                            _animationList = new List<FlAnimationParameter>
                            {
                                new FlAnimationParameter
                                {
                                    // The keys run from (0, 0) to (2, 20), so position x is 10
                                    // times the motion time: 5 at 0.5, 20 at 2.
                                    _targetPath = "OBJ_a",
                                    _transformFlag = FlTransformAnimationFlags.PositionX,
                                    _keyParameter = new FlKeyParameter { _keyList = new List<Vector2> { new Vector2(0f, 0f), new Vector2(2f, 20f) } },
                                },
                            },
                        },
                    },
                };

                var rootObject = new GameObject("Root");
                // Kept inactive until the tree is complete, so whatever the root sets up on
                // activation sees the motion object and its target.
                rootObject.SetActive(false);
                var root = rootObject.AddComponent<FlRoot>();
                root._parameter = parameter;
                var motionObject = new GameObject("MOT_test");
                motionObject.transform.SetParent(rootObject.transform, false);
                var target = new GameObject("OBJ_a");
                target.transform.SetParent(motionObject.transform, false);
                rootObject.SetActive(true);

                FlMotion motion = Assert.Single(root.MotionList);
                Assert.Equal("In", motion.CurrentLabelName);
                Assert.IsType<FlObject>(Assert.Single(root.ObjectList));

                // 0.5 into label In, which spans 0 to 1, gives x = 0.5 × 10 = 5.
                root.UpdateMotion(0.5f);
                Assert.Equal(5f, target.transform.localPosition.x, 3);

                // 0.5 + 0.75 = 1.25 passes In's end at 1, so the motion goes on to its next label
                // Loop with 0.25 of it played, and time 1.25 on the keys gives x = 12.5.
                root.UpdateMotion(0.75f);
                Assert.Equal("Loop", motion.CurrentLabelName);
                Assert.Equal(0.25f, motion.CurrentLabelTime, 3);
                Assert.Equal(12.5f, target.transform.localPosition.x, 3);

                // Paused at 0.5 into Loop, which is motion time 1 + 0.5 = 1.5, so the update's
                // full second does not move it and x = 15 comes from the time asked.
                motion.SetMotionPause(0.5f);
                root.UpdateMotion(1f);
                Assert.Equal(15f, target.transform.localPosition.x, 3);
            }
            finally
            {
                PlayerLoop.Reset();
            }
        }
    }
}
