/*
 * Unity coroutine yield objects that each hold one tween and keep a coroutine suspended until a
 * condition on that tween is met. Unity polls keepWaiting once per frame. Every condition also
 * stops waiting once the tween is no longer active, so a killed tween never leaves a coroutine
 * stuck.
 */
using UnityEngine;

namespace DG.Tweening{
    public static class DOTweenCYInstruction{
        public class WaitForCompletion : CustomYieldInstruction{
            private readonly Tween t;

            public override bool keepWaiting{
                get{ return t.active && !t.IsComplete(); }
            }

            public WaitForCompletion(Tween tween){
                t = tween;
            }
        }

        public class WaitForRewind : CustomYieldInstruction{
            private readonly Tween t;

            public override bool keepWaiting{
                // Keeps waiting until the tween has played at least once and its scaled position
                // is zero. The loop factor cannot make a nonzero position zero, so with position
                // 0.3 and 0 completed loops, 0.3 > 0 still waits.
                get{ return t.active && (!t.playedOnce || t.position * (t.CompletedLoops() + 1) > 0); }
            }

            public WaitForRewind(Tween tween){
                t = tween;
            }
        }

        public class WaitForKill : CustomYieldInstruction{
            private readonly Tween t;

            public override bool keepWaiting{
                get{ return t.active; }
            }

            public WaitForKill(Tween tween){
                t = tween;
            }
        }

        public class WaitForElapsedLoops : CustomYieldInstruction{
            private readonly Tween t;
            private readonly int elapsedLoops;

            public override bool keepWaiting{
                // A target of zero or less ends the wait on the first check, since completed loops
                // start at zero.
                get{ return t.active && t.CompletedLoops() < elapsedLoops; }
            }

            public WaitForElapsedLoops(Tween tween, int elapsedLoops){
                t = tween;
                this.elapsedLoops = elapsedLoops;
            }
        }

        public class WaitForPosition : CustomYieldInstruction{
            private readonly Tween t;
            private readonly float position;

            public override bool keepWaiting{
                // The position is scaled by completed loops plus one. For example, position 0.5
                // after 1 completed loop gives 1.0, which is then compared with the target.
                get{ return t.active && t.position * (t.CompletedLoops() + 1) < position; }
            }

            public WaitForPosition(Tween tween, float position){
                t = tween;
                this.position = position;
            }
        }

        public class WaitForStart : CustomYieldInstruction{
            private readonly Tween t;

            public override bool keepWaiting{
                // playedOnce becomes true on first play, which ends the wait.
                get{ return t.active && !t.playedOnce; }
            }

            public WaitForStart(Tween tween){
                t = tween;
            }
        }
    }
}
