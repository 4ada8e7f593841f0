/*
 * Holds one exported property as a pair of names plus a value, and compares instances by both
 * names and the value's text, so a value of another type with equal text still counts as equal.
 */
using RailConfiguratorInterface.Model.Interfaces;

namespace Telsarel.Interface.WMC.Eplan.ProjectModel
{
    class Property : IProperty
    {
        public Property(string eplName, string name, string value)
        {
            EplName = eplName;
            Name = name;
            Value = value;
        }

        public string EplName { get; private set; }
        public string Name { get; private set; }
        public object Value { get; private set; }
        public override bool Equals(object obj)
        {
            if(obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
            Property p = (Property)obj;
            return EplName == p.EplName && Name == p.Name && Value.ToString() == p.Value.ToString();
        }
        public override int GetHashCode()
        {
            // The NUL separators keep different splits apart, so ("ab","c") and ("a","bc") hash
            // differently; the value enters by its text, matching Equals.
            return (EplName + "\0" + Name + "\0" + Value).GetHashCode();
        }

        public void UpdateValue(string newValue)
        {
            Value = newValue;
        }
    }
}
