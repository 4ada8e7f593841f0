using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;

using Eplan.EplApi.Base;

using Microsoft.Win32;

namespace Telsarel.Interface.WMC.Eplan.Utils
{
    /// <summary>
    /// Helper for creating/querying COM objects
    /// </summary>
    public static class ComHelper
    {
        /// <summary>
        /// Creates an instance of the specified COM object
        /// </summary>
        /// <param name="progId">The ProgId</param>
        /// <returns>The created instance</returns>
        public static object CreateObject(string progId)
        {
            // Type.GetTypeFromProgID returns null for an unregistered ProgId instead of throwing,
            // so an unknown ProgId yields null rather than an exception.
            var comType = Type.GetTypeFromProgID(progId);
            if (comType == null)
            {
                return null;
            }

            return Activator.CreateInstance(comType);
        }

        /// <summary>
        ///  Gets the active instance of the specified COM object
        /// </summary>
        /// <param name="progId">The ProgId</param>
        /// <returns>the active instance or null</returns>
        public static object GetRunningObject(string progId)
        {
            // An unregistered ProgId returns null without looking in the running object table.
            if (Type.GetTypeFromProgID(progId) == null)
            {
                return null;
            }

            // Marshal.GetActiveObject throws when no instance is running; this and any other
            // failure map to null.
            try
            {
                return Marshal.GetActiveObject(progId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Determines whether the specified com object (prog id) is known
        /// </summary>
        /// <param name="progId">The prog id</param>
        public static bool IsKnownProgId(string progId)
        {
            return Type.GetTypeFromProgID(progId) != null;
        }

        /// <summary>
        /// Releases the specified COM server controlling object.
        /// </summary>
        /// <param name="comObject">The COM object.</param>
        public static int ReleaseComObject(object comObject)
        {
            // Marshal.ReleaseComObject throws for non-COM objects, so those return -1. Otherwise
            // the result is the wrapper's remaining reference count.
            if (Marshal.IsComObject(comObject))
            {
                return Marshal.ReleaseComObject(comObject);
            }

            return -1;
        }

        /// <summary>
        /// Gets the COM title.
        /// </summary>
        /// <param name="comName">Name of the com.</param>
        /// <returns></returns>
        private static string GetCOMPath(string comName)
        {
            // The default value of the ProgId's CLSID subkey holds the class id. The LocalServer32
            // default value under that class id is the server executable's path.
            string clsid = (string)Registry.ClassesRoot.OpenSubKey(comName + "\\CLSID").GetValue("");
            string path = (string)Registry.ClassesRoot.OpenSubKey("CLSID\\" + clsid + "\\LocalServer32").GetValue("");
            return (path);
        }

        /// <summary>
        /// COM output to eplan message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void WmcOnOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Each line of process output is handed to EPLAN as a BaseException message.
            new BaseException(e.Data).FixMessage();
        }

        /// <summary>
        /// Testing com receive message 'start' and send some message back
        /// </summary>
        /// <param name="progId"></param>
        /// <param name="eplanCaeDexExportFile"></param>
        /// <param name="outputMessage"></param>
        private static void StartWmcCom(string progId, string eplanCaeDexExportFile, string outputMessage)
        {
            // With dynamic, ImportCAEDEX and OutputMessage are bound at run time, so a missing
            // member fails only when it is called.
            dynamic WmcCom = CreateObject(progId);
            WmcCom.ImportCAEDEX(eplanCaeDexExportFile);
            WmcCom.OutputMessage();
            // Releases the wrapper right away instead of waiting for garbage collection.
            ReleaseComObject(WmcCom);
        }
    }
}
