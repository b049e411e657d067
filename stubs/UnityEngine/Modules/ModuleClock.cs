// Stand-in for the engine's per-frame work of Unity's modules (physics, navigation, animation, audio):
// one handler on Engine.FrameStep that moves rigidbodies and agents, advances animators and sounds,
// then reports trigger overlaps.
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
            Animator.StepAll(deltaTime);
            AudioSource.StepAll(deltaTime);
            PhysicsWorld.StepTriggers();
        }
    }
}
