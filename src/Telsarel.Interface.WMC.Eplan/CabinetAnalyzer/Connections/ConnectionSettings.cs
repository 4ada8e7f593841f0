/*
 * Holds process-wide connection settings as a single static instance, created by Init or assigned
 * through Instance and cleared by DeInit. Instance is null before Init and after DeInit, so
 * callers must initialize first. The default wire cross-section and termination processing come
 * from project settings through lazy Property wrappers. The ConnectionAnalazer is created on first
 * access with the selections passed to Init, and a list records which connections have already
 * been bundled.
 */
using System;
using System.Collections.Generic;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.LazyLoading;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Connections
{
    public class ConnectionSettings:IPropertyUser
    {
        static private ConnectionSettings _connectionSettings;
        private Project _project;
        /// <summary>
        /// Holds the connections marked by BundleConnection; duplicates are kept, and IsBundled
        /// searches the list linearly.
        /// </summary>
        private List<Connection3D> _processedConnection = new List<Connection3D>();

        private Property<decimal> _defaultCrossSection;
        private Property<string> _defaultWireTerminationProcessing;
        private ConnectionAnalazer _connectionAnalyzer;
        private Connection3D[] _selectedConnections;
        private Placement3D[] _selectedPlacements;

        private ConnectionSettings(Project project, Connection3D[] selectedConnections, Placement3D[] selectedPlacements)
        {
            _project = project;
            _selectedConnections = selectedConnections;
            _selectedPlacements = selectedPlacements;
            // The loader methods are passed as delegates with this as owner; the constructor
            // itself reads no settings.
            _defaultCrossSection = new Property<decimal>(getDefaultCrossSection, this);
            _defaultWireTerminationProcessing = new Property<string>(getDefaultWireTerminationProcessing, this);
            RefreshPropertyDelegates = new RefreshPropertyDelegates();
        }

        private decimal getDefaultCrossSection()
        {
            // Reads the double setting at index 0 and converts it to decimal.
            return Convert.ToDecimal(new ProjectSettings(_project).GetDoubleSetting(
                @"EsConnection.Electrical.DefaultWireCrossSection", 0));
        }

        private string getDefaultWireTerminationProcessing()
        {
            return new ProjectSettings(_project).GetStringSetting(@"ConnectionSettingsGui.DefaultTypeOfStop",
                0);
        }

        /// <summary>
        /// Replaces any previous instance, discarding its bundled list and its cached analyzer.
        /// </summary>
        public static void Init(Project project, Connection3D[] selectedConnections, Placement3D[] selectedPlacements)
        {
            _connectionSettings = new ConnectionSettings(project, selectedConnections, selectedPlacements);
        }

        public static void DeInit()
        {
            if (_connectionSettings != null)
            {
                _connectionSettings = null;
            }
        }

        public bool IsBundled(Connection3D connection)
        {
            return _processedConnection.Contains(connection);
        }

        public void BundleConnection(Connection3D connection)
        {
            _processedConnection.Add(connection);
        }

        public static ConnectionSettings Instance
        {
            get { return _connectionSettings; }
            set => _connectionSettings = value;
        }

        public decimal DefaultCrossSection
        {
            get => _defaultCrossSection.Value;
            set => _defaultCrossSection.Value = value;
        }

        public string DefaultWireTerminationProcessing
        {
            get => _defaultWireTerminationProcessing.Value;
            set => _defaultWireTerminationProcessing.Value = value;
        }

        public ConnectionAnalazer ConnectionAnalyzer
        {
            get
            {
                if (_connectionAnalyzer == null)
                {
                    // Uses the selections given to Init; getting a new analyzer, and so a fresh
                    // connection scan, needs a new Init or the setter.
                    _connectionAnalyzer = new ConnectionAnalazer(_project, _selectedConnections, _selectedPlacements);
                }

                return _connectionAnalyzer;
            }
            set => _connectionAnalyzer = value;
        }
        public RefreshPropertyDelegates RefreshPropertyDelegates { get; set; }
    }

}
