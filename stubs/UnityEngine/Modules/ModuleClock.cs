// Stand-in for the engine's per-frame work of Unity's modules (physics, navigation, animation, audio):
// one handler on Engine.FrameStep that moves rigidbodies and agents, advances sounds, then reports
// trigger overlaps; the animators advance on Engine.AnimationStep, after Update.
namespace UnityEngine
{
    internal static class ModuleClock
    {
        // Called from the constructors of the module components; removing first keeps one
        // subscription and re-hooks after Engine.Reset cleared the event.
        internal static void Hook()
        {
            Engine.FrameStep -= Step;
            Engine.FrameStep += Step;
            Engine.AnimationStep -= Animator.StepAll;
            Engine.AnimationStep += Animator.StepAll;
            Engine.ResetDone -= Forget;
            Engine.ResetDone += Forget;
        }

        private static void Forget()
        {
            PhysicsWorld.Clear();
            AudioSource.Clear();
        }

        private static void Step(float deltaTime)
        {
            Rigidbody.StepAll(deltaTime);
            UnityEngine.AI.NavMeshAgent.StepAll(deltaTime);
            AudioSource.StepAll(deltaTime);
            PhysicsWorld.StepTriggers();
        }
    }
}
