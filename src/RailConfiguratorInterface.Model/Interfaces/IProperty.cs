/*
 * Exposes a read-only property with a name, an EplName and an untyped value.
 */
namespace RailConfiguratorInterface.Model.Interfaces
{
    public interface IProperty
    {
        string EplName { get; }
        string Name { get; }
        object Value { get; }

    }
}
