/*
 * Defines a warning-class EPLAN project message whose text comes from the translated resources.
 * Its ID is relative ID 2 plus the offset from the same station setting used by the other import
 * message. Because of that, both IDs shift together when the setting changes. The value is
 * computed once and cached in a static field.
 */
using Eplan.EplApi.ApplicationFramework;
using Eplan.EplApi.Base;
using Eplan.EplApi.EServices;
using Telsarel.Interface.WMC.Eplan.Actions;
using Telsarel.Interface.WMC.Presentation.Resources;

namespace Telsarel.Interface.WMC.Eplan.Messages
{
  public class ImportUnknownPartMessage : Message
  {
    public const int RelativeId = 2;

    private const string SettingPath = "STATION.SYSTEM.GalvitecConfiguratorInterface.MessageIdOffset";

    public static int GetMessageId()
    {
      // Worked example: with offset 100 the ID becomes 102, and without the setting it is 2. The
      // setting is read only until a positive ID has been stored.
      if (_id <= 0)
        _id = RelativeId + GetMessageIdOffset();
      return _id;
    }

    private static int _id = -1;
    public const IMessage.Region Region = IMessage.Region._999_Telsarel;

    public override void OnRegister(ref string strCreator, ref IMessage.Region eRegion, ref int iMessageId,
      ref IMessage.Classification eClassification, ref int iOrdinal)
    {
      strCreator = "Telsarel";
      eRegion = Region;
      eClassification = IMessage.Classification._1_Warning;
      iMessageId = GetMessageId();
      iOrdinal = 20;
      MessageState = MessageStateType._0_Normal;
    }

    public override string GetMessageText()
    {
      return Translations.ImportUnknownPartMessage;
    }

    public override void DoHelp()
    {
      new WmcInterfaceHelp().Execute(new ActionCallingContext());
    }

    private static int GetMessageIdOffset()
    {
      var settings = new Settings();
      if (settings.ExistSetting(SettingPath))
      {
        return settings.GetNumericSetting(SettingPath, 0);
      }

      return 0;
    }
  }
}
