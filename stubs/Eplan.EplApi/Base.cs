// Stand-in of EPLAN's Eplan.EplApi.Base: decisions (dialogs), exceptions and path variables.
// A decision prints its text; its answer is read from standard input, the default when there is none.
using System;
using System.Collections.Generic;
using System.IO;

namespace Eplan.EplApi.Base
{
    // The decision enums hold the names of both naming styles that the callers use.
    public enum EnumDecisionType
    {
        eOkDecision = 0,
        eYesNoDecision = 1,
        OKCancel = 3,
    }

    public enum EnumDecisionReturn
    {
        eOK = 1,
        OK = 1,
        eCANCEL = 2,
        eYES = 3,
        eNO = 4,
        EnumDecisionReturn_IgnorePaint = 5,
        EnumDecisionReturn_Ignore = 6,
    }

    public enum EnumDecisionIcon
    {
        eNONE = 0,
        eQUESTION = 1,
        EnumDecision_Question = 1,
        eINFORMATION = 2,
        EnumDecision_Info = 2,
        eEXCLAMATION = 3,
        EnumDecision_Warning = 3,
        eERROR = 4,
        EnumDecision_Error = 4,
        Error = 4,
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
                case "i": case "ignore": return EnumDecisionReturn.EnumDecisionReturn_IgnorePaint;
                default: return eDefaultDecision;
            }
        }

        /// <summary>A file-select decision prints its title and reads the file; no answer cancels.</summary>
        public EnumDecisionReturn Decide(FileSelectDecisionContext context)
        {
            Console.WriteLine($"[Decider] {context.Title}");
            var answer = ReadAnswer("file (empty: cancel)");
            if (string.IsNullOrWhiteSpace(answer)) return EnumDecisionReturn.eCANCEL;
            context.AddFile(answer.Trim());
            return EnumDecisionReturn.eOK;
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

    /// <summary>An EPLAN message: FixMessage writes it to the system messages.</summary>
    public class BaseException : Exception, IDisposable
    {
        public BaseException(string message) : this(message, MessageLevel.Message) { }

        public BaseException(string message, MessageLevel level) : base(message)
        {
            Level = level;
        }

        public MessageLevel Level { get; }

        public void FixMessage()
        {
            Console.WriteLine($"[System message] {Level}: {Message}");
        }

        public void Dispose() { }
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
