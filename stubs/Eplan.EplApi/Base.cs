// Stand-in of EPLAN's Eplan.EplApi.Base: decisions (dialogs), exceptions and path variables.
// A decision prints its text; its answer is read from standard input, the default when there is none.
using System;
using System.Collections.Generic;
using System.IO;

namespace Eplan.EplApi.Base
{
    public enum EnumDecisionType
    {
        eOkDecision = 0,
        eYesNoDecision = 1,
        eYesNoCancelDecision = 2,
        eOkCancelDecision = 3,
        eRetryCancelDecision = 4,
        eYesAllNoAllDecision = 5,
    }

    public enum EnumDecisionReturn
    {
        eCANCEL = 0,
        eOK = 1,
        eYES = 2,
        eNO = 3,
        eRETRY = 4,
        eYES_ALL = 5,
        eNO_ALL = 6,
        eIGNORE = 7,
    }

    public enum EnumDecisionIcon
    {
        eNONE = 0,
        eINFORMATION = 1,
        eQUESTION = 2,
        eEXCLAMATION = 3,
        eERROR = 4,
    }

    public class Decider
    {
        /// <summary>The host's answers: read from standard input when it is redirected.</summary>
        public static TextReader Answers { get; set; }

        public EnumDecisionReturn Decide(EnumDecisionType eType, string strText, string strTitle, EnumDecisionReturn eDefaultDecision,
            EnumDecisionReturn eQuietDecision, string strDontShowAgainKey, bool bShowDontShowAgain, EnumDecisionIcon eIcon)
        {
            Console.WriteLine($"[Decider] {strTitle}: {strText}");
            var answer = ReadAnswer($"{eType} (default {eDefaultDecision})");
            if (string.IsNullOrWhiteSpace(answer)) return eDefaultDecision;
            switch (answer.Trim().ToLowerInvariant())
            {
                case "y": case "yes": return EnumDecisionReturn.eYES;
                case "n": case "no": return EnumDecisionReturn.eNO;
                case "o": case "ok": return EnumDecisionReturn.eOK;
                case "c": case "cancel": return EnumDecisionReturn.eCANCEL;
                case "i": case "ignore": return EnumDecisionReturn.eIGNORE;
                default: return eDefaultDecision;
            }
        }

        internal static string ReadAnswer(string prompt)
        {
            Console.WriteLine($"[Decider] answer? {prompt}");
            var reader = Answers ?? (Console.IsInputRedirected ? Console.In : null);
            var answer = reader?.ReadLine();
            Console.WriteLine($"[Decider] answered: {answer ?? "(default)"}");
            return answer;
        }
    }

    public class BaseException : Exception
    {
        public BaseException(string message, MessageLevel level) : base(message)
        {
            Level = level;
        }

        public MessageLevel Level { get; }
    }

    public enum MessageLevel
    {
        Message = 0,
        Warning = 1,
        Error = 2,
    }

    /// <summary>EPLAN's path variables ($(MD_MACROS) ...), set by the host.</summary>
    public class PathMap
    {
        public static Dictionary<string, string> Variables { get; } = new Dictionary<string, string>();

        public static string SubstitutePath(string path)
        {
            foreach (var variable in Variables)
            {
                path = path.Replace($"$({variable.Key})", variable.Value);
            }
            return path;
        }
    }
}
