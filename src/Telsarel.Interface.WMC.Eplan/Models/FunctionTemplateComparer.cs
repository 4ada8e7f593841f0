/*
 * Decides whether two arrays of function template positions hold the same content by comparing
 * chosen property values, not object identity. PositionsEqualByValues checks the lengths and the
 * type of the first elements, then walks both arrays in step and passes each pair to Compare.
 * Compare dispatches on the runtime type of the first item to a type-specific method. Each of
 * those returns false when the second item is not of the same type. Otherwise it ANDs a fixed list
 * of property comparisons that always ends with template group, function definition ID and
 * function definition group.
 */
using Eplan.EplApi.MasterData;
using System;
using System.Linq;

namespace Telsarel.Interface.WMC.Eplan.Models
{
  /// <summary>
  /// Compares lists of MDFunctionTemplatePosition items. We need our own comparision approach, after
  /// EPLAN's built-in "SequenceEqual" function seems not to work at all (e.g. "positionA == positionB")
  /// and the IEquitable implementation of the MDFunctionTemplatePosition does not work aequately for our case.
  /// </summary>
  public class FunctionTemplateComparer
  {
    /// <summary>
    /// Compares two lists of MDFunctionTemplatePosition items.
    /// </summary>
    public static bool PositionsEqualByValues(MDFunctionTemplatePosition[] items1, MDFunctionTemplatePosition[] items2)
    {
      // Different lengths can never match. Equal lengths also keep items2.First() below from
      // failing whenever items1 is not empty.
      if (items1.Length != items2.Length)
        return false;
      // Two empty arrays skip this check and the loop, so they compare equal. Only the first
      // pair's types are checked here; mismatched types later in the arrays are caught by the null
      // checks in the type-specific methods.
      if (items1.Any() && items1.First().GetType() != items2.First().GetType())
        return false;
      // Items are matched by index, so order matters. For example, two wire positions with pair
      // indexes 1 and 2 compared against 2 and 1 fail at index 0.
      for (var i = 0; i < items1.Length; i++)
        if (Compare(items1[i], items2[i]) == false)
          return false;
      // Reached only when every pair matched.
      return true;
    }

    /// <summary>
    /// Compares values of different derived types of MDFunctionTemplatePosition.
    /// </summary>
    static bool Compare(MDFunctionTemplatePosition positionA, MDFunctionTemplatePosition positionB)
    {
      // The first case whose type matches positionA is taken. positionB is cast with as, which
      // gives null when it has a different type, and each compare method treats that null as
      // unequal.
      switch (positionA)
      {
        case MDCableTemplatePosition cableTemp:
          var cableTempO = positionB as MDCableTemplatePosition;
          return CompareCableTemplatePosition(cableTemp, cableTempO);
        case MDComponentTemplatePosition compTemp:
          var compTempO = positionB as MDComponentTemplatePosition;
          return CompareComponentTemplatePosition(compTemp, compTempO);
        case MDElectricalRelayTemplatePosition elRelayTemp:
          var elRelayTempO = positionB as MDElectricalRelayTemplatePosition;
          return CompareElectricalRelayTemplatePosition(elRelayTemp, elRelayTempO);
        case MDMechanicsFunctionDefinition mechFncDef:
          var mechFncDefO = positionB as MDMechanicsFunctionDefinition;
          return CompareMechanicsFunctionDefinition(mechFncDef, mechFncDefO);
        case MDPlcTemplatePosition plcTemp:
          var plcTempO = positionB as MDPlcTemplatePosition;
          return ComparePlcTemplatePosition(plcTemp, plcTempO);
        case MDPlugTemplatePosition plugTemp:
          var plugTempO = positionB as MDPlugTemplatePosition;
          return ComparePlugTemplatePosition(plugTemp, plugTempO);
        case MDTerminalTemplatePosition terminalTemp:
          var terminalTempO = positionB as MDTerminalTemplatePosition;
          return CompareTerminalTemplatePosition(terminalTemp, terminalTempO);
        case MDWireTemplatePosition wireTemp:
          var wireTempO = positionB as MDWireTemplatePosition;
          return CompareWireTemplatePosition(wireTemp, wireTempO);
        default:
          // Any other position type throws, and so does a null item in items1, since null matches
          // no type pattern. Such input makes PositionsEqualByValues throw
          // ArgumentOutOfRangeException instead of returning false.
          throw new ArgumentOutOfRangeException(nameof(positionA));
      }
    }

    /// <summary>
    /// A null posB means the second item was not a wire position, so the pair counts as unequal.
    /// Otherwise nine properties must all match, including pair index, shielding, potential type,
    /// diameter and color.
    /// </summary>
    static bool CompareWireTemplatePosition(MDWireTemplatePosition posA, MDWireTemplatePosition posB)
    {
      if (posB == null)
        return false;

      return posA.PairIndex == posB.PairIndex &&
             posA.ShieldedBy == posB.ShieldedBy &&
             posA.IsIntrinsicallySafe == posB.IsIntrinsicallySafe &&
             posA.PotentialType == posB.PotentialType &&
             posA.Diameter == posB.Diameter &&
             posA.Color == posB.Color &&
             posA.TemplateGroup == posB.TemplateGroup &&
             posA.FunctionDefinitionId == posB.FunctionDefinitionId &&
             posA.FunctionDefinitionGroup == posB.FunctionDefinitionGroup;
    }

    /// <summary>
    /// Plug positions compare connection data, symbol and macro, and both safety flags. They also
    /// compare pin and connection point designations and descriptions. A non-plug second item gives
    /// false.
    /// </summary>
    static bool ComparePlugTemplatePosition(MDPlugTemplatePosition posA, MDPlugTemplatePosition posB)
    {
      if (posB == null)
        return false;

      return posA.ConnectionDimension == posB.ConnectionDimension &&
             posA.ConnectionPointCrossSection == posB.ConnectionPointCrossSection &&
             posA.SymbolMacro == posB.SymbolMacro &&
             posA.Symbol == posB.Symbol &&
             posA.IsRelevantToSafety == posB.IsRelevantToSafety &&
             posA.IsIntrinsicallySafe == posB.IsIntrinsicallySafe &&
             posA.PinDescription == posB.PinDescription &&
             posA.PinDesignation == posB.PinDesignation &&
             posA.ConnectionPointDescription == posB.ConnectionPointDescription &&
             posA.ConnectionPointDesignation == posB.ConnectionPointDesignation &&
             posA.TemplateGroup == posB.TemplateGroup &&
             posA.FunctionDefinitionId == posB.FunctionDefinitionId &&
             posA.FunctionDefinitionGroup == posB.FunctionDefinitionGroup;
    }

    /// <summary>
    /// The bus system kind comparison is always evaluated into a local first, but it joins the same
    /// &amp;&amp; chain, so the result equals an inline check. Bus interface name, channel
    /// designation and plug device tag must also match.
    /// </summary>
    static bool ComparePlcTemplatePosition(MDPlcTemplatePosition posA, MDPlcTemplatePosition posB)
    {
      if (posB == null)
        return false;

      var methodBusSystemKindsAreEqual = posA.BusSystemKind == posB.BusSystemKind;

      return posA.ConnectionDimension == posB.ConnectionDimension &&
             posA.PlcBusInterfaceName == posB.PlcBusInterfaceName &&
             methodBusSystemKindsAreEqual &&
             posA.ConnectionPointCrossSection == posB.ConnectionPointCrossSection &&
             posA.SymbolMacro == posB.SymbolMacro &&
             posA.Symbol == posB.Symbol &&
             posA.IsIntrinsicallySafe == posB.IsIntrinsicallySafe &&
             posA.IsRelevantToSafety == posB.IsRelevantToSafety &&
             posA.ChannelDesignation == posB.ChannelDesignation &&
             posA.PlugDeviceTag == posB.PlugDeviceTag &&
             posA.ConnectionPointDescription == posB.ConnectionPointDescription &&
             posA.ConnectionPointDesignation == posB.ConnectionPointDesignation &&
             posA.TemplateGroup == posB.TemplateGroup &&
             posA.FunctionDefinitionId == posB.FunctionDefinitionId &&
             posA.FunctionDefinitionGroup == posB.FunctionDefinitionGroup;
    }

    /// <summary>
    /// Mechanics definitions have the shortest list: item type plus the three shared template and
    /// function definition fields.
    /// </summary>
    static bool CompareMechanicsFunctionDefinition(MDMechanicsFunctionDefinition posA, MDMechanicsFunctionDefinition posB)
    {
      if (posB == null)
        return false;

      return posA.ItemType == posB.ItemType &&
             posA.TemplateGroup == posB.TemplateGroup &&
             posA.FunctionDefinitionId == posB.FunctionDefinitionId &&
             posA.FunctionDefinitionGroup == posB.FunctionDefinitionGroup;
    }

    /// <summary>
    /// Relay positions add characteristic and contact index to the connection, symbol and safety
    /// checks. So the same contact at a different index compares unequal.
    /// </summary>
    static bool CompareElectricalRelayTemplatePosition(MDElectricalRelayTemplatePosition posA, MDElectricalRelayTemplatePosition posB)
    {
      if (posB == null)
        return false;

      return posA.ConnectionDimension == posB.ConnectionDimension &&
             posA.ConnectionPointCrossSection == posB.ConnectionPointCrossSection &&
             posA.SymbolMacro == posB.SymbolMacro &&
             posA.Symbol == posB.Symbol &&
             posA.IsRelevantToSafety == posB.IsRelevantToSafety &&
             posA.IsIntrinsicallySafe == posB.IsIntrinsicallySafe &&
             posA.Characteristic == posB.Characteristic &&
             posA.ContactIndex == posB.ContactIndex &&
             posA.ConnectionPointDescription == posB.ConnectionPointDescription &&
             posA.ConnectionPointDesignation == posB.ConnectionPointDesignation &&
             posA.TemplateGroup == posB.TemplateGroup &&
             posA.FunctionDefinitionId == posB.FunctionDefinitionId &&
             posA.FunctionDefinitionGroup == posB.FunctionDefinitionGroup;
    }

    /// <summary>
    /// Component positions check contact index, characteristic and plug device tag on top of the
    /// connection, symbol and safety fields.
    /// </summary>
    static bool CompareComponentTemplatePosition(MDComponentTemplatePosition posA, MDComponentTemplatePosition posB)
    {
      if (posB == null)
        return false;

      return posA.ContactIndex == posB.ContactIndex &&
             posA.ConnectionDimension == posB.ConnectionDimension &&
             posA.ConnectionPointCrossSection == posB.ConnectionPointCrossSection &&
             posA.SymbolMacro == posB.SymbolMacro &&
             posA.Symbol == posB.Symbol &&
             posA.IsIntrinsicallySafe == posB.IsIntrinsicallySafe &&
             posA.IsRelevantToSafety == posB.IsRelevantToSafety &&
             posA.Characteristic == posB.Characteristic &&
             posA.PlugDeviceTag == posB.PlugDeviceTag &&
             posA.ConnectionPointDescription == posB.ConnectionPointDescription &&
             posA.ConnectionPointDesignation == posB.ConnectionPointDesignation &&
             posA.TemplateGroup == posB.TemplateGroup &&
             posA.FunctionDefinitionId == posB.FunctionDefinitionId &&
             posA.FunctionDefinitionGroup == posB.FunctionDefinitionGroup;
    }

    /// <summary>
    /// Terminal positions have the longest list. They add labeling type, plug-in adapter, LED,
    /// terminal category, level, and terminal designation and description.
    /// </summary>
    static bool CompareTerminalTemplatePosition(MDTerminalTemplatePosition posA, MDTerminalTemplatePosition posB)
    {
      if (posB == null)
        return false;

      return posA.ConnectionDimension == posB.ConnectionDimension &&
             posA.LabelingType == posB.LabelingType &&
             posA.ConnectionPointCrossSection == posB.ConnectionPointCrossSection &&
             posA.HasPlugInAdapter == posB.HasPlugInAdapter &&
             posA.HasLed == posB.HasLed &&
             posA.TerminalCategory == posB.TerminalCategory &&
             posA.SymbolMacro == posB.SymbolMacro &&
             posA.Symbol == posB.Symbol &&
             posA.IsIntrinsicallySafe == posB.IsIntrinsicallySafe &&
             posA.IsRelevantToSafety == posB.IsRelevantToSafety &&
             posA.Level == posB.Level &&
             posA.TerminalDescription == posB.TerminalDescription &&
             posA.TerminalDesignation == posB.TerminalDesignation &&
             posA.ConnectionPointDescription == posB.ConnectionPointDescription &&
             posA.ConnectionPointDesignation == posB.ConnectionPointDesignation &&
             posA.TemplateGroup == posB.TemplateGroup &&
             posA.FunctionDefinitionId == posB.FunctionDefinitionId &&
             posA.FunctionDefinitionGroup == posB.FunctionDefinitionGroup;
    }

    /// <summary>
    /// Cables match on intrinsic safety and diameter plus the shared fields; a non-cable second
    /// item gives false.
    /// </summary>
    static bool CompareCableTemplatePosition(MDCableTemplatePosition posA, MDCableTemplatePosition posB)
    {
      if (posB == null)
        return false;

      return posA.IsIntrinsicallySafe == posB.IsIntrinsicallySafe &&
             posA.Diameter == posB.Diameter &&
             posA.TemplateGroup == posB.TemplateGroup &&
             posA.FunctionDefinitionId == posB.FunctionDefinitionId &&
             posA.FunctionDefinitionGroup == posB.FunctionDefinitionGroup;
    }
  }
}
