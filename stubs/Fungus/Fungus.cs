// Stand-in for the Fungus storytelling plugin (namespace Fungus): Flowchart, SayDialog, Writer,
// Localization. Inert: no blocks run; the last message and language are kept so a test can see them.
using UnityEngine;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        public string LastMessage { get; private set; }

        public void SendFungusMessage(string messageName)
        {
            LastMessage = messageName;
        }

        public void StopAllBlocks()
        {
        }
    }

    public class SayDialog : MonoBehaviour
    {
        public static SayDialog ActiveSayDialog { get; set; }
    }

    public class Writer : MonoBehaviour
    {
        public float Speed { get; set; }
    }

    public class Localization : MonoBehaviour
    {
        public string ActiveLanguage { get; private set; }

        public void SetActiveLanguage(string languageName, bool forceUpdate = false)
        {
            ActiveLanguage = languageName;
        }
    }
}
