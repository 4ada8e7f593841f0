// Stand-in of EPLAN's messages (Eplan.EplApi.EServices): message classes registered by the host, and the project
// messages kept with the project.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Eplan.EplApi.DataModel;

namespace Eplan.EplApi.EServices
{
    public static class IMessage
    {
        public enum Region { _999_Telsarel = 999 }

        public enum Classification { _0_Information = 0, _1_Warning = 1, _2_Error = 2 }
    }

    public enum MessageStateType { _0_Normal = 0 }

    /// <summary>A message class: EPLAN registers it and shows its text with the message's parameter.</summary>
    public abstract class Message
    {
        public MessageStateType MessageState { get; set; }

        public abstract void OnRegister(ref string strCreator, ref IMessage.Region eRegion, ref int iMessageId,
            ref IMessage.Classification eClassification, ref int iOrdinal);

        public abstract string GetMessageText();

        public virtual void DoHelp() { }
    }

    public class ElectroMessage
    {
        internal ElectroMessage(int group, int id) { Group = group; Id = id; }

        internal int Group { get; }

        internal int Id { get; }

        public int GetGroup() => Group;

        public int GetId() => Id;
    }

    public class ProjectMessage : ElectroMessage
    {
        internal ProjectMessage(int group, int id, string text, StorableObject object1)
            : base(group, id)
        {
            Text = text;
            Object1 = object1;
        }

        public string Text { get; }

        public StorableObject Object1 { get; }
    }

    /// <summary>The message classes registered by the host.</summary>
    public class PrjMessagesRegisteredCollection
    {
        public static Dictionary<(int Group, int Id), Message> Registered { get; } = new Dictionary<(int, int), Message>();

        public IEnumerator GetRegisteredPrjMsgsEnumerator() =>
            Registered.Keys.Select(k => new ElectroMessage(k.Group, k.Id)).ToList().GetEnumerator();
    }

    /// <summary>The messages of a project.</summary>
    public class PrjMessagesCollection
    {
        private static readonly Dictionary<Project, List<ProjectMessage>> Messages = new Dictionary<Project, List<ProjectMessage>>();
        private readonly Project _project;

        public PrjMessagesCollection(Project project) { _project = project; }

        public static List<ProjectMessage> Of(Project project) =>
            Messages.TryGetValue(project, out var list) ? list : Messages[project] = new List<ProjectMessage>();

        /// <summary>
        /// This stub keeps only the region, id, text and first object of each message in memory for
        /// the project. It ignores bAsProjectMessage, object2, additionalInfo and selectionType.
        /// </summary>
        public void AddMessage(IMessage.Region region, int messageId, string text, StorableObject object1, bool bAsProjectMessage,
            StorableObject object2, string additionalInfo, short selectionType = 0)
        {
            Of(_project).Add(new ProjectMessage((int)region, messageId, text, object1));
        }

        public IEnumerator GetPrjMsgEnumerator() => Of(_project).ToList().GetEnumerator();
    }
}
