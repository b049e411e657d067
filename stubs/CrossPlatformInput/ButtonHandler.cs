// Stand-in for Unity Standard Assets' UnityStandardAssets.CrossPlatformInput.ButtonHandler:
// a named on-screen button that presses and releases its virtual button.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class ButtonHandler : MonoBehaviour
    {
        public string Name;

        public void SetDownState()
        {
            CrossPlatformInputManager.SetButtonDown(Name);
        }

        public void SetUpState()
        {
            CrossPlatformInputManager.SetButtonUp(Name);
        }
    }
}
