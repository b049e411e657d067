// Stand-in for the Fungus storytelling plugin (namespace Fungus): Flowchart, Block, Command (Say,
// Wait, InvokeEvent), SayDialog, Writer, Localization. Plain: a flowchart runs, in order, the
// commands of each block whose "Message Received" handler matches a message sent to it; Say types
// its text into the active SayDialog's story text at the writer's speed (characters per second,
// 0 = at once), then waits; the last message and language are kept so a test can see them.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        public string LastMessage { get; private set; }

        public void SendFungusMessage(string messageName)
        {
            LastMessage = messageName;
            foreach (Block block in GetComponentsInChildren<Block>())
            {
                if (block.Message == messageName)
                {
                    StartCoroutine(block.Execute());
                }
            }
        }

        public void StopAllBlocks()
        {
            StopAllCoroutines();
        }
    }

    /// <summary>A block with a "Message Received" event handler and its command list.</summary>
    public class Block : MonoBehaviour
    {
        public string Message;
        public List<Command> CommandList = new List<Command>();

        public IEnumerator Execute()
        {
            foreach (Command command in CommandList)
            {
                yield return command.Execute();
            }
        }
    }

    public abstract class Command : MonoBehaviour
    {
        public abstract IEnumerator Execute();
    }

    public class Say : Command
    {
        public string StoryText;
        public float WaitSeconds = 1f;

        public override IEnumerator Execute()
        {
            SayDialog dialog = SayDialog.ActiveSayDialog;
            if (dialog != null)
            {
                yield return dialog.Say(StoryText);
            }
            yield return new WaitForSeconds(WaitSeconds);
        }
    }

    public class Wait : Command
    {
        public float Duration;

        public override IEnumerator Execute()
        {
            yield return new WaitForSeconds(Duration);
        }
    }

    /// <summary>Calls the event's listeners (Fungus's "Invoke Event" with a static event).</summary>
    public class InvokeEvent : Command
    {
        public UnityEvent StaticEvent = new UnityEvent();

        public override IEnumerator Execute()
        {
            StaticEvent.Invoke();
            yield break;
        }
    }

    public class SayDialog : MonoBehaviour
    {
        public static SayDialog ActiveSayDialog { get; set; }

        public Text StoryText;
        public Writer Writer;

        public IEnumerator Say(string text)
        {
            gameObject.SetActive(true);
            yield return Writer.Write(StoryText, text);
        }
    }

    public class Writer : MonoBehaviour
    {
        public float Speed { get; set; }

        public IEnumerator Write(Text target, string text)
        {
            float shown = 0f;
            while (Speed > 0f && shown < text.Length)
            {
                target.text = text.Substring(0, (int)shown);
                yield return null;
                shown += Speed * Time.deltaTime;
            }
            target.text = text;
        }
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
