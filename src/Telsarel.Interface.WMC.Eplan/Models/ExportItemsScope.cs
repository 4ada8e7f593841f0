/*
 * Collects the EPLAN objects an export covers: article references, and generic devices (article
 * users with no reference that can hold article data), both taken from the current selection.
 * InitSelection fills the two arrays and the Project, SelectionKind and EcadTypeValue properties
 * from one SelectionSet. ExpandToTerminalStrip and ExpandTo3dChildren widen the arrays, and Merge
 * collapses duplicates between 2D functions and their 3D placements. RemoveZeroAmountArticles and
 * SplitMultiAmountArticleReferences reshape ArticleReferences. Every step reads and replaces the
 * same two arrays, so each one works on what the earlier calls left behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eplan.EplApi.Base;
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using Eplan.EplApi.DataModel.EObjects;
using Eplan.EplApi.HEServices;
using Telsarel.Interface.WMC.Eplan.Utils;
using Telsarel.Interface.WMC.Presentation.Resources;
using Function = Eplan.EplApi.DataModel.Function;

namespace Telsarel.Interface.WMC.Eplan.Models
{
    /// <summary>
    /// Mutable holder whose arrays are rebuilt in place by each public method, so callers choose
    /// the pipeline by the order in which they call them.
    /// </summary>
    public class ExportItemsScope
    {
        #region Properties

        /// <summary>
        /// Starts as an empty array, so the later steps can run before InitSelection without
        /// meeting null; the private steps still return early if a caller assigns null.
        /// </summary>
        public ArticleReference[] ArticleReferences { get; set; } = Array.Empty<ArticleReference>();
        /// <summary>
        /// As filled by InitSelection, holds article users without any article reference whose
        /// CanHaveArticleData is true; the terminal-strip expansion can later add terminals that do
        /// not meet that filter.
        /// </summary>
        public IArticleUser[] GenericDevices { get; set; } = Array.Empty<IArticleUser>();
        public SelectionKind SelectionKind { get; set; }
        public string EcadTypeValue { get; set; }
        public Project Project { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the current selection once and fills all five properties from it; nothing else
        /// runs implicitly.
        /// </summary>
        public void InitSelection()
        {
            // Both lock flags are false, so building the selection set does not lock the project
            // or the selected objects.
            SelectionSet selectionSet = new SelectionSet
            {
                LockProjectByDefault = false,
                LockSelectionByDefault = false
            };

            // With several projects selected, only an error decision is shown and the method
            // returns, so every property keeps its previous value.
            if (selectionSet.SelectedProjects.Length > 1)
            {
                var decider = new Decider();
                decider.Decide(EnumDecisionType.OKCancel, Presentation.Resources.Translations.Message_MultipleProjectsSelected, Var.ProductName, EnumDecisionReturn.OK, EnumDecisionReturn.OK, string.Empty, false, EnumDecisionIcon.Error);
                return;
            }

            Project = selectionSet.GetCurrentProject(true);
            SelectionKind = P8Utils.GetSelectionKind(selectionSet);
            EcadTypeValue = P8Utils.GetEcadTypeValue(selectionSet);
            // Each known kind assigns both arrays; a kind not listed here throws instead of
            // leaving stale data.
            switch (SelectionKind)
            {
                case SelectionKind.Empty:
                    ArticleReferences = Array.Empty<ArticleReference>();
                    GenericDevices = Array.Empty<IArticleUser>();
                    break;
                // Whole project: the finder is called with null filters, so every article
                // reference and every function of the project is examined.
                case SelectionKind.Project:
                    var finder = new DMObjectsFinder(Project);
                    ArticleReferences = finder.GetArticleReferences(null).ToArray();
                    // A generic device is an article user with no reference that can still carry
                    // article data; the same filter is used in the Page and Device cases.
                    GenericDevices = finder.GetFunctions(null, null).OfType<IArticleUser>().Where(obj => !obj.ArticleReferences.Any() && obj.CanHaveArticleData).ToArray();
                    break;
                // Page selection: gathers the functions placed on the selected pages, then the
                // references those functions own.
                case SelectionKind.Page:
                    Function[] functions = selectionSet.SelectionRecursive.OfType<Page>().SelectMany(p => p.Functions).ToArray();
                    ArticleReferences = functions.SelectMany(f => f.ArticleReferences).ToArray();
                    GenericDevices = functions.OfType<IArticleUser>().Where(obj => !obj.ArticleReferences.Any() && obj.CanHaveArticleData).ToArray();
                    break;
                // Device selection uses the selected article users directly instead of going
                // through pages.
                case SelectionKind.Device:
                    ArticleReferences = selectionSet.SelectionRecursive.OfType<IArticleUser>().SelectMany(obj => obj.ArticleReferences).ToArray();
                    GenericDevices = selectionSet.SelectionRecursive.OfType<IArticleUser>().Where(obj => !obj.ArticleReferences.Any() && obj.CanHaveArticleData).ToArray();
                    break;
                // Installation space: only 3D functions whose function-definition designation
                // equals the mounting-rail identifier count; the IsEmpty test runs first, so empty
                // property values never reach the string comparison.
                case SelectionKind.Installationspace:
                    ArticleReferences = selectionSet.SelectionRecursive.OfType<Function3D>().Where(p => !p.GetSafePropertyValue(Properties.Function.FUNC_DEFINITION__DESIGNATION).IsEmpty && p.GetSafePropertyValue(Properties.Function.FUNC_DEFINITION__DESIGNATION).ToString() == FDIdentifiers.MountingRail).SelectMany(iss => iss.ArticleReferences).ToArray();
                    GenericDevices = selectionSet.SelectionRecursive.OfType<Function3D>().Where(p => !p.ArticleReferences.Any() && p.CanHaveArticleData && !p.GetSafePropertyValue(Properties.Function.FUNC_DEFINITION__DESIGNATION).IsEmpty && p.GetSafePropertyValue(Properties.Function.FUNC_DEFINITION__DESIGNATION).ToString() == FDIdentifiers.MountingRail).ToArray();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// References and devices are expanded independently; neither pass reads the other array.
        /// </summary>
        public void ExpandToTerminalStrip()
        {
            this.ExpandArticleReferencesToTerminalStrip();
            this.ExpandGenericDevicesToTerminalStrip();
        }

        /// <summary>
        /// Runs the reference pass and then the device pass, and each walks the 3D child tree of
        /// its own entries.
        /// </summary>
        public void ExpandTo3dChildren()
        {
            this.ExpandArticleReferencesTo3dChildren();
            this.ExpandGenericDevicesTo3dChildren();
        }

        /// <summary>
        /// Collapses 2D/3D duplicates in both arrays; run it after the expansions so that the
        /// objects they add are merged as well.
        /// </summary>
        public void Merge()
        {
            this.MergeArticleReferences();
            this.MergeGenericDevices();
        }

        /// <summary>
        /// For each selected article we find if it belongs to a terminal and, if so, we select the whole terminal strip
        /// </summary>
        private void ExpandArticleReferencesToTerminalStrip()
        {
            if (this.ArticleReferences == null)
                return;

            // New references are collected in a separate list and appended only after the loop, so
            // the sequence being enumerated is never modified during enumeration.
            var articles = this.ArticleReferences.ToList();
            // Strips already handled; when several terminals of one strip are selected, the strip
            // is still expanded only once.
            var lookedForStripsFunctions = new List<TerminalStrip>();
            var additionalArticleReferences = new List<ArticleReference>();
            foreach (var articleReference in articles.Where(o => o.ParentObject is Terminal))
            {
                TerminalStrip terminalStrip = ((Terminal)articleReference.ParentObject).TerminalStrip;
                if (terminalStrip == null || lookedForStripsFunctions.Contains(terminalStrip))
                    continue;

                // The strip's own references come first, then those of every terminal on it.
                // Example: a selected reference on terminal X1:1 of a strip with three terminals,
                // each with one reference, adds the strip's reference and those of the two other
                // terminals.
                var terminalFunctionArticleReferences = terminalStrip.ArticleReferences.ToList();
                var terminalArticlesReferences = terminalStrip.Terminals.SelectMany(t => t.ArticleReferences);
                terminalFunctionArticleReferences.AddRange(terminalArticlesReferences);
                foreach (var o in terminalFunctionArticleReferences)
                {
                    // The check compares against the references present before expansion, not
                    // against those collected for earlier strips.
                    if (!articles.Contains(o))
                        additionalArticleReferences.Add(o);
                }

                lookedForStripsFunctions.Add(terminalStrip);
            }

            articles.AddRange(additionalArticleReferences);
            this.ArticleReferences = articles.ToArray();
        }

        /// <summary>
        /// For each selected generic device we find if it belongs to a terminal and, if so, we select the whole terminal strip
        /// </summary>
        private void ExpandGenericDevicesToTerminalStrip()
        {
            if (this.GenericDevices == null)
                return;

            var genericDevices = this.GenericDevices.ToList();
            var lookedForStripsFunctions = new List<TerminalStrip>();
            var additionalArticleReferences = new List<IArticleUser>();
            // Only terminals among the original devices seed the expansion; the terminals added
            // here do not trigger further strips.
            foreach (var articleUser in this.GenericDevices.OfType<Terminal>())
            {
                TerminalStrip terminalStrip = articleUser.TerminalStrip;
                if (terminalStrip == null || lookedForStripsFunctions.Contains(terminalStrip))
                    continue;

                // Every terminal of the strip is added, whatever its references or its
                // CanHaveArticleData value.
                foreach (var o in terminalStrip.Terminals)
                {
                    if (!genericDevices.Contains(o))
                        additionalArticleReferences.Add(o);
                }

                lookedForStripsFunctions.Add(terminalStrip);
            }

            genericDevices.AddRange(additionalArticleReferences);
            this.GenericDevices = genericDevices.ToArray();
        }

        /// <summary>
        /// Ensure the selection of the whole func def of article user generic device
        /// </summary>
        private void ExpandGenericDevicesTo3dChildren()
        {
            if (GenericDevices == null)
                return;

            var articleUsers = GenericDevices.ToList();
            // Depth-first walk over the placement tree that adds each article user without
            // references not yet listed; it recurses into children whether or not the current node
            // was added.
            void AddChildrenRecursive(Placement3D[] placement3Ds)
            {
                foreach (var placement3D in placement3Ds)
                {
                    var articleUser = placement3D as IArticleUser;
                    if (articleUser != null && !articleUser.ArticleReferences.Any() && !articleUsers.Contains(articleUser))
                        articleUsers.Add(articleUser);

                    AddChildrenRecursive(placement3D.Children);
                }
            }
            // Only 3D functions among the current devices seed the walk; the roots themselves are
            // already in the list.
            foreach (var placement3D in GenericDevices.OfType<Function3D>())
            {
                AddChildrenRecursive(placement3D.Children);
            }

            GenericDevices = articleUsers.ToArray();
        }

        /// <summary>
        /// Ensure the selection of the whole func def of article references 3d (merge and so on)
        /// </summary>
        private void ExpandArticleReferencesTo3dChildren()
        {
            if (ArticleReferences == null)
                return;

            var articleReferences = ArticleReferences.ToList();
            // For each child that has references, adds its first reference, then every reference
            // of the 2D function that owns the reference's 3D parent, so the matching 2D articles
            // travel with the 3D ones.
            void AddChildrenRecursive(Placement3D[] placement3Ds)
            {
                foreach (var placement3D in placement3Ds)
                {
                    var articleUser = placement3D as IArticleUser;
                    var func3dRef = articleUser?.ArticleReferences.FirstOrDefault();
                    if (func3dRef != null && !articleReferences.Contains(func3dRef))
                    {
                        articleReferences.Add(func3dRef);
                        var parentFunction = (func3dRef.ParentObject as Function3D)?.ParentFunction as Function;
                        var parentRefs = parentFunction?.ArticleReferences;
                        if (parentRefs != null)
                        {
                            foreach (var parentRef in parentRefs)
                            {
                                if (!articleReferences.Contains(parentRef))
                                    articleReferences.Add(parentRef);
                            }
                        }
                    }

                    // The recursion continues below nodes without references, so deeper children
                    // are still reached.
                    AddChildrenRecursive(placement3D.Children);
                }
            }
            // Seeds are read from the unchanged property array while the local list grows, so the
            // additions do not extend this loop.
            foreach (var function3D in ArticleReferences.Select(o => o.ParentObject).OfType<Function3D>())
            {
                AddChildrenRecursive(function3D.Children);
            }

            ArticleReferences = articleReferences.ToArray();
        }

        /// <summary>
        /// for the merges we need to remove all but one article reference
        /// </summary>
        private void MergeArticleReferences()
        {
            if (this.ArticleReferences == null)
                return;

            // 3D-owned references are always kept. Each one removes the reference on its parent 2D
            // function that has the same Article. Example: a 3D reference for article A whose
            // parent function holds A and B keeps the 3D A and B but drops the 2D A.
            var referencesToKeep = this.ArticleReferences.Where(o => o.ParentObject is Function3D).ToList();
            var mergedFunctionReferences = new List<ArticleReference>();
            var addedReferences = new List<ArticleReference>();

            foreach (var articleReference3D in referencesToKeep)
            {
                var function3d = articleReference3D.ParentObject as Function3D;

                var referenceFunction = function3d?.ParentFunction as Function;
                if (referenceFunction != null)
                {
                    var articleReference = referenceFunction.ArticleReferences
                        .FirstOrDefault(obj => obj.Article == articleReference3D.Article);
                    if (articleReference != null)
                        mergedFunctionReferences.Add(articleReference);
                }

                // When the 3D owner is a component whose parent is a mounting rail, the rail's
                // first reference is added once, even if the rail was not selected.
                var parentComponent = articleReference3D.ParentObject as Component;
                if (parentComponent == null)
                    continue;
                var mountingRail = (parentComponent.Parent as MountingRail);
                var mountingRailReference = mountingRail?.ArticleReferences.FirstOrDefault();
                if (mountingRailReference == null || 
                    referencesToKeep.Contains(mountingRailReference) || 
                    addedReferences.Contains(mountingRailReference))
                    continue;
                
                addedReferences.Add(mountingRailReference);
            }
            referencesToKeep.AddRange(addedReferences);

            // Only references owned by a Function3D or a Function, plus the added rail references,
            // survive this method; a 2D reference survives unless a 3D reference replaced it.
            foreach (var articleReference in this.ArticleReferences.Where(o => o.ParentObject is Function))
            {
                if (!mergedFunctionReferences.Contains(articleReference))
                    referencesToKeep.Add(articleReference);
            }

            this.ArticleReferences = referencesToKeep.ToArray();
        }

        /// <summary>
        /// for the merges we need to remove all but one generic device
        /// </summary>
        private void MergeGenericDevices()
        {
            if (this.GenericDevices == null)
                return;

            // 2D functions are grouped by MergedFunction, and each group is represented only by
            // its FirstWinner.
            var mergedFunctions = MergedFunction.CreateMergedFunctions(this.GenericDevices.OfType<Function>().ToArray()).ToList();

            // 3D functions without a parent function cannot be merged, so they are set aside and
            // appended unchanged at the end.
            var function3Ds = this.GenericDevices.OfType<Function3D>().Where(f3d => f3d.ParentFunction == null).ToList();
            foreach (var function3D in this.GenericDevices.OfType<Function3D>().Where(f3d => f3d.ParentFunction != null))
            {
                var mergedFunction = new MergedFunction(function3D);
                // A 3D function tied to a parent function is added only if no existing group
                // already has the same FirstWinner, so a 2D/3D pair yields one device.
                if (!mergedFunctions.Any(m => m.FirstWinner == mergedFunction.FirstWinner))
                    mergedFunctions.Add(mergedFunction);
            }

            this.GenericDevices = mergedFunctions.Select(mf => mf.FirstWinner).OfType<IArticleUser>().ToArray();
            this.GenericDevices = this.GenericDevices.Concat(function3Ds).ToArray();
        }

        /// <summary>
        /// for the function triples export we need to remove all the article references with count 0
        /// </summary>
        public void RemoveZeroAmountArticles()
        {
            // Keeps only references with a positive count; unlike the private steps there is no
            // null check here.
            this.ArticleReferences = this.ArticleReferences.Where(o => o.Count > 0).ToArray();
        }
        
        /// <summary>
        /// Split article references with amount > 1 into multiple single-amount references
        /// </summary>
        public void SplitMultiAmountArticleReferences()
        {
            // Rebuilds the array so that every entry has count 1. Example: a reference with count
            // 3 gets two new single references on the same parent, then the original is lowered to
            // 1, giving three entries with the new ones listed first.
            var splitReferences = new List<ArticleReference>();
            
            foreach (var articleRef in this.ArticleReferences)
            {
                if (articleRef.Count > 1)
                {
                    // The cast throws if the owner of a reference with a count above 1 is not an
                    // article user.
                    var parentObject = (IArticleUser)articleRef.ParentObject;
                    
                    for (int i = 0; i < articleRef.Count - 1; i++)
                    {
                        // Each addition runs in its own safety point; if Commit is not reached,
                        // disposing the point undoes that single change.
                        using (var safetyPoint = SafetyPoint.Create())
                        {
                            var newRef = parentObject.AddArticleReference(articleRef.PartNr, articleRef.VariantNr, 1, true);
                            splitReferences.Add(newRef);
                            safetyPoint.Commit();
                        }
                    }
                    
                    // Set original reference to count = 1
                    using (var safetyPoint = SafetyPoint.Create())
                    {
                        articleRef.Count = 1;
                        // Writes the lowered count back to the owning object, so the project data
                        // matches the three-way split as well as this array.
                        articleRef.StoreToObject();
                        splitReferences.Add(articleRef);
                        safetyPoint.Commit();
                    }
                }
                else
                {
                    splitReferences.Add(articleRef);
                }
            }
            
            this.ArticleReferences = splitReferences.ToArray();
        }

        #endregion
    }
}
