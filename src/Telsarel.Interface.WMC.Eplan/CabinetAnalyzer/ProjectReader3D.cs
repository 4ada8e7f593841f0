using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using Eplan.EplApi.DataModel.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Factory;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer
{
    /// <summary>
    /// Provides the means for customizing the way the Eplan 3D project can be processed/analyzed
    ///  in order to adapt it to be used by mounting plate software tools.
    /// </summary>
    public sealed class ProjectReader3D : IDisposable
    {
        #region fields

        /// <summary>
        /// Created lazily by Instance, so every caller shares one reader and one analysed element
        /// list.
        /// </summary>
        private static ProjectReader3D _projectReader3D;
        private List<MountingElementBase> _mountingElements;

        #endregion

        #region ctor

        private ProjectReader3D()
        {
            _mountingElements = new List<MountingElementBase>();
        }

        /// <summary>
        /// Gets the only existing instance of the project reader
        /// </summary> 
        public static ProjectReader3D Instance
        {
            get
            {
                // Created on first access. Dispose does not reset this field, so afterwards
                // Instance still returns the same reader, now with an emptied list.
                if (_projectReader3D == null)
                {
                    _projectReader3D = new ProjectReader3D();
                }
                return _projectReader3D;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Provides a list containing all installation spaces/cabinets in the given project
        /// </summary>
        /// <param name="project">The project for which to return cabinets</param>
        public List<InstallationSpace> GetInstalationSpaces(Project project)
        {
            List<InstallationSpace> installSpaces = new List<InstallationSpace>();
            var dmFinder = new DMObjectsFinder(project);

            // A null filter searches all 3D placements of the project; only InstallationSpace
            // instances are kept, in the order the finder returns them.
            foreach (var placement in dmFinder.GetPlacements3D(null))
            {
                var cabinet = placement as InstallationSpace;

                if (cabinet != null)
                {
                    installSpaces.Add(cabinet);
                }
            }
            return installSpaces;
        }

        /// <summary>
        /// Analyzes given project cabinets (list of placements in report format)
        /// </summary>
        /// <param name="listOfCabinets">List containing placements to process/analyze</param>
        public List<MountingElementBase> AnalyzeCabinets(List<Placement3D> listOfCabinets)
        {
            // Each analysis first discards the previous result, including RemoveWithChildren on
            // its elements, so a list returned by an earlier call must not be used after the next
            // analysis.
            if (_mountingElements != null)
            {
                ClearAnalysedCabinets();
            }
            try
            {
                ProcessInstalationSpaces(listOfCabinets);
            }
            catch (Exception)
            {
                throw;
            }
            // The internal list itself is returned; the next clear replaces it rather than
            // refilling it.
            return _mountingElements;
        }

        /// <summary>
        /// Entry point for analyzing the structure of the underlying installation space 
        /// components in order to fit into the interface model
        /// </summary>
        /// <param name="installSpaces"> the installation space (cabinets) to analyze</param>
        public List<MountingElementBase> AnalyzeInstallationSpaceCabinets(List<InstallationSpace> installSpaces)
        {

            // Null or empty input returns a fresh empty list and leaves the previous analysis in
            // place.
            if (installSpaces == null || installSpaces.Count == 0)
            {
                return new List<MountingElementBase>();
            }
            if (_mountingElements != null)
            {
                ClearAnalysedCabinets();
            }
            try
            {
                ProcessInstalationSpaces(installSpaces.OfType<Placement3D>().ToList());
            }
            catch (Exception)
            {
                throw;
            }
            return _mountingElements;
        }

        /// <summary>
        /// Entry point for analyzing the structure of the underlying installation space 
        /// components in order to fit into the interface model
        /// </summary>
        /// <param name="project"> the project to process/analyze</param>
        public List<MountingElementBase> AnalyzeProjectCabinets(Project project)
        {
            return AnalyzeProjectCabinets(new List<Project> { project });
        }

        public List<MountingElementBase> AnalyzeProjectCabinets(List<Project> projects)
        {
            if (_mountingElements != null)
            {
                ClearAnalysedCabinets();
            }
            // Spaces from all projects are collected before processing, so the result holds them
            // in project order.
            List<Placement3D> mountingElement = new List<Placement3D>();

            foreach (var project in projects)
            {
                mountingElement.AddRange(GetInstalationSpaces(project));
            }
            try
            {
                ProcessInstalationSpaces(mountingElement);
            }
            catch (Exception)
            {
                throw;
            }
            return _mountingElements;
        }

        public List<MountingRail> GetAllRailsFromSelection()
        {
            var allRails = new List<MountingRail>();

            //use analysed components
            foreach (var item in _mountingElements)
            {
                // A top-level rail is taken as is; any other element contributes its own rails
                // plus the rails directly under each of its mounting surfaces.
                if (item is MountingRail)
                {
                    allRails.Add(item as MountingRail);
                    continue;
                }
                allRails.AddRange(item.GetAllRails());

                foreach (MountingSurfaceBase mountingSurface in item)
                {
                    allRails.AddRange(mountingSurface.GetChildren<MountingRail>());
                }
            }
            return allRails;
        }

        /// <summary>
        /// Collects the rails of all analysed mounting elements.
        /// </summary>
        /// <returns>A dictionary containing all enclosures and all rails</returns>
        public Dictionary<MountingElementBase, List<MountingRail>> GetAllCabinetsAndRails()
        {
            var cabinetRailDictionary = new Dictionary<MountingElementBase, List<MountingRail>>();

            foreach (var item in _mountingElements)
            {
                // Guards against the same element instance occurring twice in the list.
                if (!cabinetRailDictionary.ContainsKey(item))
                {
                    var rails = item.GetAllRails();
                    cabinetRailDictionary[item] = rails;
                }
            }
            return cabinetRailDictionary;
        }

        public void ClearAnalysedCabinets()
        {
            // remove the analysed elements with their children
            if (_mountingElements != null)
            {
                foreach (var placement in _mountingElements)
                {
                    placement.RemoveWithChildren();
                }
            }
            _mountingElements = new List<MountingElementBase>();
            // Forcing a collection and waiting for finalizers makes objects no longer referenced
            // after the clear get finalized here rather than at some later point.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        #endregion

        #region Private methods

        private void ProcessInstalationSpaces(List<Placement3D> placementToProcess)
        {
            // Appends one element per placement in input order; if the factory throws, the list
            // keeps the elements created so far.
            if (_mountingElements == null) _mountingElements = new List<MountingElementBase>();

            foreach (var placement in placementToProcess)
            {
                _mountingElements.Add(MountingStructureFactory.Instance.CreateMountingElement(placement));
            }
        }

        #endregion

        public void Dispose()
        {
            ClearAnalysedCabinets();
        }
    }
}
