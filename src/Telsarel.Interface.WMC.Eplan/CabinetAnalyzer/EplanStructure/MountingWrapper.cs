/*
 * Wraps an EPLAN Function3D and builds the model tree beneath a mounting element. ProcessChildren
 * turns each child Plane into a mounting surface and passes each child Function3D to CreateChild.
 * RefreshChild rebuilds one existing DeviceElement from its 3D placements and puts the result in
 * that element's slot. CreateChild creates the model objects through the factory. It stores
 * accessories and non-device elements directly, then sorts the device elements by X and merges
 * neighbours into groups before adding or replacing them in the parent's Children list.
 */
using Eplan.EplApi.DataModel;
using Eplan.EplApi.DataModel.E3D;
using System.Collections.Generic;
using System.Linq;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Interfaces.Progress;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.ModelStructure;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Progress;
using Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.Utils;

namespace Telsarel.Interface.WMC.Eplan.CabinetAnalyzer.EplanStructure
{
    public class MountingWrapper<T> : Wrapper<T>, IMountingWrapper where T : Function3D
    {
        public MountingWrapper(T element) : base(element) { }

        public override string Name()
        {
            return _element.Name;
        }

        public override string IdentyfyingName()
        {
            return NameIdentyfyingProp;
        }

        /// <summary>
        /// Backs IdentyfyingName; the value is read from a FunctionBase property of the wrapped
        /// element.
        /// </summary>
        public string NameIdentyfyingProp => P8Utils.GetProperty(_element, (Properties.FunctionBase)20007);

        public override string DtIdentyfying => P8Utils.GetProperty(_element, (Properties.FunctionBase)20005);

        public override string Id()
        {
            return P8Utils.GetProperty(_element, (Properties.Placement3D)20450);
        }

        /// <summary>
        /// Does nothing unless the child is already in parent.Children. The placement is also used
        /// only if it is a Function3D; any other type of U is ignored.
        /// </summary>
        public void RefreshChild<U>(MountingElementBase parent, DeviceElement child, IObjectFactory factory, U placement)
        {
            if (parent.Children.Contains(child) == false || child == null)
            {
                return;
            }

            List<Function3D> functions = new List<Function3D>();
            functions.AddRange(child.GetAllPlacements3D<Function3D>());
            if (placement != null && placement is Function3D)
            {
                functions.Add(placement as Function3D);
            }
            // Passing the child as the element to replace makes CreateChild overwrite its slot in
            // place instead of appending.
            CreateChild(parent, factory, functions, null, child);
        }

        public void ProcessChildren(MountingElementBase parent, IObjectFactory factory)
        {
            // Only direct children of the wrapped element are visited. Surfaces are added before
            // the devices are created.
            IEnumerable<Plane> planes = _element.Children.Where(e => e is Plane).OfType<Plane>();
            IEnumerable<Function3D> functions = _element.Children.Where(e => e is Function3D).OfType<Function3D>();
            foreach (Plane p3d in planes)
            {
                parent.Add(factory.CreateMountingSurface(p3d, parent));
            }
            CreateChild(parent, factory, functions, null);
        }

        /// <summary>
        /// The progress argument is not read here.
        /// </summary>
        private static void CreateChild(MountingElementBase parent, IObjectFactory factory, IEnumerable<Function3D> devsList, IPartProgress progress, MountingElementBase deviceElementToReplace = null)
        {
            List<MountingElementBase> childeren = new List<MountingElementBase>();
            foreach (Function3D f3d in devsList)
            {
                childeren.Add(factory.CreateMountingElement(f3d, parent));
            }

            // Accessories are stored on a DeviceElement parent in addition to the filtering below.
            if (parent is DeviceElement)
            {
                (parent as DeviceElement).Accessories.AddRange(childeren.Where(e => e is Accessory).OfType<Accessory>());
            }
            // Elements that are not DeviceElement go straight into Children. Device elements that
            // are not Accessory are kept apart for sorting and grouping.
            parent.Children.AddRange(childeren.Where(e => !(e is DeviceElement)));
            List<DeviceElement> children = childeren.Where(e => e is DeviceElement && !(e is Accessory)).OfType<DeviceElement>().ToList();
            // Sorting by X lets the grouping pass compare each element only with the group that is
            // currently open. For example, elements at X 0, 10 and 50 form one group {0, 10} and a
            // separate group {50} when the 10-element is judged to follow the 0-element but the
            // 50-element is not.
            children.Sort((DeviceElement x, DeviceElement y) => { return x.X.CompareTo(y.X); });
            if (children.Count > 1)
            {
                List<DeviceElement> encapsulated = new List<DeviceElement>();
                DeviceElement currentEncapsulatedElement = null;
                foreach (DeviceElement element in children)
                {
                    // IsMyNextOject decides whether the element joins the current group through
                    // Encapsulate. Otherwise the element opens a new group, which becomes the
                    // current one.
                    if (currentEncapsulatedElement != null && currentEncapsulatedElement.IsMyNextOject(element))
                    {
                        currentEncapsulatedElement.Encapsulate(element);
                    }
                    else
                    {
                        currentEncapsulatedElement = element;
                        encapsulated.Add(currentEncapsulatedElement);
                    }
                }
                // When an element is replaced, only the first group takes its index and any
                // further groups are dropped. If the element is not found in Children, nothing is
                // added.
                if (deviceElementToReplace == null)
                {
                    parent.Children.AddRange(encapsulated);
                }
                else
                {
                    int index = parent.Children.FindIndex(a => a == deviceElementToReplace);
                    if (index != -1 && index < parent.Children.Count)
                    {
                        if (encapsulated.FirstOrDefault() != null)
                        {
                            parent.Children[index] = encapsulated.FirstOrDefault();
                        }
                    }
                }
            }
            else
            {
                // With zero or one device element no grouping is needed, but replacement follows
                // the same first-item-only rule.
                if (deviceElementToReplace == null)
                {
                    parent.Children.AddRange(children);
                }
                else
                {
                    int index = parent.Children.FindIndex(a => a == deviceElementToReplace);
                    if (index != -1 && index < parent.Children.Count)
                    {
                        if (children.FirstOrDefault() != null)
                        {
                            parent.Children[index] = children.FirstOrDefault();
                        }
                    }
                }
            }
        }
    }
}
