/*
 * Declares a settable name and value pair for XML attribute data.
 */
namespace RailConfiguratorInterface.Model.XmlCommon
{
    public interface IAttribute
    {
        string Name { get; set; }
        string Value { get; set; }
    }
}
